/*
 * Exports a WPF visual either as an XPS document or as a BMP or PNG bitmap. The XPS path deletes
 * any existing file, opens a new document held in a field, writes the visual through that
 * document's writer and closes it. The bitmap paths take the element's measured DesiredSize and
 * pass it to SaveImage. SaveImage asks the user before saving images above the pixel limit,
 * shrinks the size, and computes a DPI so that rendering at that DPI fits the whole visual into
 * the smaller bitmap. SaveUsingEncoder then renders and encodes the bitmap.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Documents.Serialization;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using Dorroro.TopologyControl.Properties;
using Velteza.UI.Common.Services;

namespace Dorroro.TopologyControl.Helpers
{
    public class TopologyPrinting : IDisposable
    {
        /// <summary>
        /// Set by each XPS save and disposed again in Dispose.
        /// </summary>
        private XpsDocument xpsDocument;
        /// <summary>
        /// Pixel-count limit; above it the user is asked and the longer side is reduced to
        /// maxSideResolution.
        /// </summary>
        private const double maxResolution = 25000000;
        private const double maxSideResolution = 5000;
        private const int maxDimension = 65535;

        private readonly IMessageBoxService messageBoxService;

        public TopologyPrinting(IMessageBoxService messageBoxService)
        {
            this.messageBoxService = messageBoxService;
        }

        public void SaveToXps(Visual printedVisual, string filePath)
        {
            var writer = GetSaveXpsDocumentWriter(filePath);

            SaveVisual(writer, printedVisual);

            xpsDocument.Close();
        }

        private void SaveVisual(SerializerWriter xpsdw, Visual v)
        {
            xpsdw.Write(v);
        }

        private XpsDocumentWriter GetSaveXpsDocumentWriter(string filePath)
        {
            // File.Delete does not throw for a missing file, so each XPS save starts from a new
            // package.
            File.Delete(filePath);
            xpsDocument = new XpsDocument(filePath, FileAccess.ReadWrite);
            return XpsDocument.CreateXpsDocumentWriter(xpsDocument);
        }

        public void SaveToBmp(FrameworkElement printedVisual, string fileName)
        {
            var encoder = new BmpBitmapEncoder();
            // DesiredSize is filled in only by a layout measure pass, so an unmeasured element
            // gives a zero size.
            var width = printedVisual.DesiredSize.Width;
            var height = printedVisual.DesiredSize.Height;
            var size = new Size(width, height);

            SaveImage(printedVisual, size, fileName, encoder);
        }

        public void SaveToPng(FrameworkElement printedVisual, string fileName)
        {
            var encoder = new PngBitmapEncoder();
            
            var width = printedVisual.DesiredSize.Width;
            var height = printedVisual.DesiredSize.Height;
            var size = new Size(width, height);

            SaveImage(printedVisual, size, fileName, encoder);
        }

        private void SaveImage(Visual visual, Size size, string fileName, BitmapEncoder encoder)
        {
            bool confirmed = true;

            var width = size.Width;
            var height = size.Height;

            var resolution = size.Width * size.Height;
            if (resolution > maxResolution)
            {
                var caption = Resources.Msg_TopologyControl_Helpers_TopolgyPrinting_ScreenshotResolutionTitle;
                var message = Resources.Msg_TopologyControl_Helpers_TopolgyPrinting_ScreenshotResolutionMsg;
                // Any answer other than Yes cancels the save, and no file is written.
                if (messageBoxService.ShowWarningQuestion(caption, message, false).Result != MessageBoxResult.Yes)
                {
                    confirmed = false;
                }
            }

            if (confirmed)
            {
                if (resolution > maxResolution)
                {
                    // Example: 10000x4000 is 40,000,000 pixels; the aspect ratio is 2.5, so the
                    // size becomes 5000x2000, and the DPI computed below is 48 on both axes.
                    var aspectRatio = width / height;
                    if (width > height)
                    {
                        width = maxSideResolution;
                        height = maxSideResolution / aspectRatio;
                    }
                    else
                    {
                        width = maxSideResolution * aspectRatio;
                        height = maxSideResolution;
                    }
                }

                var downscaleRatio = 1.0; //factor
                // Only reachable below the pixel limit, because a clamped size has no side above
                // 5000. Example: 70000x300 gives a ratio of 65535/70000, about 0.936.
                if (width >= maxDimension)
                {
                    downscaleRatio = (double)maxDimension / width;
                }

                if (height >= maxDimension)
                {
                    downscaleRatio = (double)maxDimension / height;
                }

                width *= downscaleRatio;
                height *= downscaleRatio;
                
                var sizeToSave = new Size(width, height);

                // The ratio of new to original size times WPF's 96 DPI makes the full visual
                // render into the smaller bitmap.
                var dpiSize = new Size(
                    sizeToSave.Width / size.Width * 96,
                    sizeToSave.Height / size.Height * 96);

                dpiSize = new Size(
                    sizeToSave.Width / size.Width * 96,
                    sizeToSave.Height / size.Height * 96);

                SaveUsingEncoder(visual, fileName, encoder, sizeToSave, dpiSize);
            }
        }

        private void SaveUsingEncoder(Visual visual, string fileName, BitmapEncoder encoder, Size pixelSize,
            Size dpiSize)
        {
            // The integer casts truncate fractional pixel sizes.
            var bitmap = new RenderTargetBitmap(
                (int)pixelSize.Width,
                (int)pixelSize.Height,
                (double)dpiSize.Width,
                (double)dpiSize.Height,
                PixelFormats.Pbgra32);
            bitmap.Render(visual);

            var frame = BitmapFrame.Create(bitmap);
            encoder.Frames.Add(frame);

            using (var stream = File.Create(fileName))
            {
                encoder.Save(stream);

                // Clears any cursor override once the file has been written.
                Mouse.OverrideCursor = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // dispose any managed resources
                ((IDisposable)xpsDocument)?.Dispose();
            }
        }
    }
}
