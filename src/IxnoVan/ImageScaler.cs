using Models;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace IxnoVan
{
    class ImageScaler
    {
        private static readonly log4net.ILog log = 
            log4net.LogManager.GetLogger
            (System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// These are reassigned on every call, so an instance should not serve two calls at once.
        /// </summary>
        private Image artwork_image { get; set; }
        private Job printJob { get; set; }

        /// <summary>
        /// Calculates the correct scale of an artwork image based on its dimensions and our printable area.
        /// </summary>
        /// <param name="networkPathToFile"></param>
        /// <param name="print_job"></param>
        /// <returns></returns>
        public Array CalculateArtworkScale(string networkPathToFile, Job print_job) 
        {
            // Holds scaled width in inches, scaled height in inches, then the multiplier, in that
            // order.
            double[] printData = new double[3];
            printJob = print_job;

            //Load the image
            artwork_image = GetImageFromNetworkPath(networkPathToFile);

            // Pixels divided by DPI gives printed inches, so 4200 px at 300 DPI is 14 inches.
            double artwork_width_inches = artwork_image.Width / 
                artwork_image.HorizontalResolution;

            double artwork_height_inches = artwork_image.Height / 
                artwork_image.VerticalResolution;

           log.DebugFormat
                ("Image dimensions are: {0} x {1}", 
                artwork_width_inches, 
                artwork_height_inches);

            //Check the scale of the image against our maximum printable area
            double scaleMultiplier = 
                GetScaleMultiplier(artwork_width_inches, artwork_height_inches);

            double scale_width = scaleMultiplier * artwork_width_inches;
            double scale_height = scaleMultiplier * artwork_height_inches;

            printData.SetValue(scale_width, 0);
            printData.SetValue(scale_height, 1);
            printData.SetValue(scaleMultiplier, 2);
            //Convert back to bmp dimensions
            int scale_width_converted_to_bmp = 
                (int)(scale_width * artwork_image.HorizontalResolution);

            int scale_height_converted_to_bmp = 
                (int)(scale_height * artwork_image.VerticalResolution);

            log.DebugFormat("Resized image will be: {0} x {1}",
                scale_width_converted_to_bmp, 
                scale_height_converted_to_bmp);

            log.DebugFormat("Resized image in inches will be: {0} x {1}",
                (scale_width_converted_to_bmp / 
                artwork_image.HorizontalResolution),
                (scale_height_converted_to_bmp / 
                artwork_image.VerticalResolution));

            //Resize by DPI of image to the scale we'll be using to print with
            Bitmap resizedImage = ResizeImage(
                artwork_image, 
                scale_width_converted_to_bmp, 
                scale_height_converted_to_bmp);

            // Overwrites the file at the given path with the resized image; a web address has no
            // file to overwrite.
            try
            {
                if (!Uri.IsWellFormedUriString(networkPathToFile, UriKind.Absolute))
                {
                    resizedImage.Save(networkPathToFile);
                }
            }
            finally
            {
                artwork_image.Dispose();
                resizedImage.Dispose();
            }

            return printData;
        }

        public static Bitmap ResizeImage(Image image, int width, int height)
        {
            var destRect = new Rectangle(0, 0, width, height);
            var destImage = new Bitmap(width, height);

            // Keeps the source DPI so that pixels over DPI still gives the intended printed size.
            destImage.SetResolution(image.HorizontalResolution,
                                    image.VerticalResolution);

            using (var graphics = Graphics.FromImage(destImage))
            {
                // SourceCopy writes source pixels as they are instead of blending them with the
                // empty destination.
                graphics.CompositingMode = CompositingMode.SourceCopy;
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

                using (var wrapMode = new System.Drawing.Imaging.ImageAttributes())
                {
                    // Mirroring the edges gives bicubic sampling real pixels past the border, so
                    // no faint halo forms around the image.
                    wrapMode.SetWrapMode(WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, 
                        image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }

            return destImage;
        }

        /// <summary>
        /// What to do when the file to be sent to printer is an image on the network drive
        /// We have to convert it to a Bitmap
        /// </summary>
        /// <param name="network_path_to_image"></param>
        /// <returns></returns>
        private Image GetImageFromNetworkPath(string network_path_to_image)
        {
            Stream artwork_stream;

            // Only an absolute URI is downloaded; anything else is opened as a file path.
            if (Uri.IsWellFormedUriString(network_path_to_image, UriKind.Absolute))
            {
                byte[] image;

                /* Load image from the Web or File Drive */
                using (var webClient = new WebClient())
                {
                    image = webClient.DownloadData(network_path_to_image);
                }

                artwork_stream = new MemoryStream(image);
            }
            else
            {
                /* Load image from a Network Drive File */
                // Read whole, so the file is not left open and can be overwritten with the resized image.
                artwork_stream = new MemoryStream(File.ReadAllBytes(network_path_to_image));
            }

            /* 
             * Convert TIFF images to a bitmap, since proceeding with
             * the image format set to TIFF causes an error
             */
            // The image reads from its stream for as long as it lives, so that stream is left open.
            artwork_image = Image.FromStream(artwork_stream);

            // Only the first TIFF frame is kept, re-encoded as BMP.
            if (artwork_image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Tiff))
            {
                BitmapSource tempImage = new TiffBitmapDecoder(artwork_stream, 
                    BitmapCreateOptions.PreservePixelFormat, 
                    BitmapCacheOption.Default).Frames[0];

                var encoder = new BmpBitmapEncoder();

                encoder.Frames.Add(BitmapFrame.Create(tempImage));
                //Convert the image and put into MemoryStream, left open for the new image
                var memoryStream = new MemoryStream();
                encoder.Save(memoryStream);
                artwork_image.Dispose();
                artwork_image = Image.FromStream(memoryStream);
            }

            return artwork_image;
        }

        /// <summary>
        /// Gets the scale that the image in inches will need to be in order to pass the maximum printable area on the pallet
        /// </summary>
        /// <param name="image_width"></param>
        /// <param name="image_height"></param>
        /// <returns></returns>
        private double GetScaleMultiplier(double image_width, double image_height)
        {
            Array pallet_data = GetMaxPrintAreaForPallet();
            double max_printable_width_inches = Convert.ToDouble(pallet_data.GetValue(0));
            double max_printable_height_inches = Convert.ToDouble(pallet_data.GetValue(1));

            log.DebugFormat("Maximum printable area is: {0} x {1}",
                max_printable_width_inches, max_printable_height_inches);

            // Stays 1 when the image already fits, so artwork is shrunk but never enlarged.
            double scaleMultiplier = 1f;

            var width_ratio = max_printable_width_inches / image_width;
            var height_ratio = max_printable_height_inches / image_height;

            //If the width has to shrink at least as much as the height...
            if (width_ratio <= height_ratio)
            {
                if (image_width > max_printable_width_inches)
                {
                    scaleMultiplier =
                        max_printable_width_inches / image_width;
                }
            }
            else
            {
                if (image_height > max_printable_height_inches)
                {
                    scaleMultiplier =
                        max_printable_height_inches / image_height;
                }
            }

            log.DebugFormat("Scale multiplier is: {0}", scaleMultiplier);

            return scaleMultiplier;
        }

        /// <summary>
        /// Returns the max size in inch for a certain pallet. Needed since we'll never need to print larger than that.
        /// </summary>
        /// <returns></returns>
        private Array GetMaxPrintAreaForPallet()
        {
            // Width x height in inches for an adult pallet.
            double[] maxPrintData = new double[2] {
                14,
                16};

            //Youth shirt
            if (printJob != null && printJob.pallet.Contains("YOUTH"))
            {
                maxPrintData = new double[2] {
                    10,
                    12};
            }

            return maxPrintData;
        }
    }
}
