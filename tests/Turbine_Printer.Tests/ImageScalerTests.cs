using System.Drawing;
using System.Reflection;
using IxnoVan;
using Xunit;

namespace Turbine_Printer.Tests
{
    public class ImageScalerTests
    {
        [Fact]
        public void ResizedImageHasTheAskedSizeAndTheSourceDpi()
        {
            using (var source = new Bitmap(300, 200))
            {
                source.SetResolution(150, 75);
                using (var resized = ImageScaler.ResizeImage(source, 120, 80))
                {
                    Assert.Equal(new Size(120, 80), resized.Size);
                    Assert.Equal(150, resized.HorizontalResolution);
                    Assert.Equal(75, resized.VerticalResolution);
                }
            }
        }

        [Fact]
        public void ArtworkTooLargeBothWaysIsScaledByTheAxisThatOverflowsMost()
        {
            // CalculateArtworkScale itself needs WPF, so its scale rule is called directly: 28 x 31
            // inches on the adult pallet's 14 x 16 must come down to 14 x 15.5, not 14.45 x 16.
            var scale = typeof(ImageScaler).GetMethod("GetScaleMultiplier", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new ImageScaler(), new object[] { 28.0, 31.0 });

            Assert.Equal(0.5, scale);
        }
    }
}
