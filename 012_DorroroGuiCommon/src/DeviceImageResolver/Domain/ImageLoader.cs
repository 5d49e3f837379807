/*
 * Looks for an image file first under the name as given and then appended to the application path,
 * and loads it as a small bitmap; IsBitmapImageAvailable does the same two lookups without loading
 * anything.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using Dorroro.Utilities;
using Velteza.UI.Common.Extensions;

namespace Dorroro.Gui.Common.DeviceImageResolver.Domain
{
    public static class ImageLoader
    {
        public static BitmapImage LoadBitmapImage(string imageName)
        {
            var baseDir = DorroroPath.DorroroAppPath;
            var rawImageName = imageName;
            var imageFilePath = string.Empty;

            if (File.Exists(rawImageName))
            {
                imageFilePath = rawImageName;
            }
            else
            {
                // The base path and name are joined by plain string concatenation, with no
                // separator added between them.
                var tryImageFilePath = baseDir + rawImageName;
                if (File.Exists(tryImageFilePath))
                {
                    imageFilePath = tryImageFilePath;
                }
            }

            var img = new BitmapImage();
            // When neither lookup finds a file, a BitmapImage with no source is returned rather
            // than null.
            if (!string.IsNullOrEmpty(imageFilePath))
            {
                try
                {
                    img.BeginInit();
                    img.UriSource = new Uri(imageFilePath, UriKind.RelativeOrAbsolute);
                    // OnLoad reads the whole image during EndInit, so the file is not kept open
                    // afterwards.
                    img.CacheOption = BitmapCacheOption.OnLoad;
                    // Only the width is set, so the aspect ratio is kept: a 400x200 file decodes
                    // to 100x50.
                    img.DecodePixelWidth = 100;
                    img.EndInit();
                }
                catch (Exception)
                {
                }
            }

            return img;
        }

        public static bool IsBitmapImageAvailable(string imageName)
        {
            var rawImageName = imageName;

            if (!string.IsNullOrEmpty(rawImageName))
            {
                if (File.Exists(rawImageName))
                {
                    return true;
                }
                else
                {
                    var tryImageFilePath = DorroroPath.DorroroAppPath + rawImageName;
                    if (File.Exists(tryImageFilePath))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
