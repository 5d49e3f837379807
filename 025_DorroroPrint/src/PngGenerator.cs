/*
 * Renders a WPF control to a PNG file. SaveToPng lays the control out at its current size and
 * builds the target path. SaveImage works out a pixel size and matching DPI that keep large
 * controls within fixed limits. SaveUsingEncoder renders the visual into a bitmap and writes it
 * through the given encoder.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Dorroro.Print
{
    public class PngGenerator
    {
        private const double maxResolution = 9000000.0;
        private const double maxSideResolution = 3000.0;
        private const int maxDimension = 65535;

        public string SaveToPng(string path, string name, PrintableWpf printedVisual)
        {
            // Measure and Arrange at the current actual size, truncated to whole units, so the
            // layout is up to date before rendering.
            printedVisual.Measure(new Size((int) printedVisual.ActualWidth, (int) printedVisual.ActualHeight));
            printedVisual.Arrange(new Rect(new Size((int) printedVisual.ActualWidth, (int) printedVisual.ActualHeight)));

            var filePath = Path.Combine(path, name + ".png");
            var encorder = new PngBitmapEncoder();

            var actualWidth = printedVisual.ActualWidth;
            var actualHeight = printedVisual.ActualHeight;

            var size = new Size(actualWidth, actualHeight);

            SaveImage(printedVisual, size, filePath, encorder);
            return filePath;
        }

        private void SaveImage(Visual visual, Size size, string fileName, BitmapEncoder encoder)
        {
            var scaleWidth = size.Width;
            var scaleHeight = size.Height;
            // Example: 4000 x 3000 is 12,000,000 pixels, over the limit; the ratio is 1.333 and
            // width is larger, so the size becomes 3000 x 2250.
            if (scaleWidth * scaleHeight > maxResolution)
            {
                var ratio = scaleWidth / scaleHeight;
                if (scaleWidth > scaleHeight)
                {
                    scaleWidth = maxSideResolution;
                    scaleHeight = maxSideResolution / ratio;                     
                }
                else
                {                    
                    scaleWidth = maxSideResolution * ratio;
                    scaleHeight = maxSideResolution;
                }
            }
            double scale = 1;
            // A side of 65535 or more is scaled down to fit; for example, a width of 100000 gives
            // a scale of 0.65535.
            if (scaleWidth >= maxDimension)
            {
                scale = maxDimension / scaleWidth;
            }
            if (scaleHeight >= maxDimension)
            {
                scale = maxDimension / scaleHeight;
            }
            scaleWidth *= scale;
            scaleHeight *= scale;
            var pixelSize = new Size(scaleWidth, scaleHeight);
            var scaleX = scaleWidth / size.Width;
            var scaleY = scaleHeight / size.Height;
            // A DPI below 96 shrinks the render into the pixel size: in the 4000 x 3000 example
            // scaleX is 0.75, so 72 DPI draws 4000 units into 3000 pixels.
            var dpiX = 96.0 * scaleX;
            var dpiY = 96.0 * scaleY;
            var dpiSize = new Size(dpiX, dpiY);

            SaveUsingEncoder(visual, fileName, encoder, pixelSize, dpiSize);
        }

        private void SaveUsingEncoder(Visual visual, string fileName, BitmapEncoder encoder, Size pixelSize, Size dpiSize)
        {
            // Pixel sizes are truncated to integers, and File.Create overwrites any existing file.
            var bitmap = new RenderTargetBitmap((int) pixelSize.Width, (int) pixelSize.Height, dpiSize.Width, dpiSize.Height,
                PixelFormats.Pbgra32);
            bitmap.Render(visual);
            var frame = BitmapFrame.Create(bitmap);
            encoder.Frames.Add(frame);

            using (var stream = File.Create(fileName))
            {
                encoder.Save(stream);
            }
        }
    }
}
