using System.Drawing;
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
    }
}
