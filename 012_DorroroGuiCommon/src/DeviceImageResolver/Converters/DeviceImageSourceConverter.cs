/*
 * Turns a multi-binding's device value into an image: the first call loads the device image
 * resource dictionary and builds a resolver from it, then each call hands a set device from
 * values[0] to that resolver.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Dorroro.Domain;
using Dorroro.Gui.Common.DeviceImageResolver.Domain;
using Dorroro.Gui.Common.DeviceImageResolver.Factories;

using Velteza.UI.Common.Extensions;

namespace Dorroro.Gui.Common.DeviceImageResolver.Converters
{
    public class DeviceImageSourceConverter : IMultiValueConverter
    {
        private ResourceDictionary imageResourceDictionary;
        private IImageResolver imageResolver;

        #region Implementation of IMultiValueConverter

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The dictionary and resolver are created on the first Convert and reused by later
            // calls on the same converter instance.
            if (imageResourceDictionary == null)
            {
                imageResourceDictionary = new ResourceDictionary
                {
                    Source = new Uri("/Dorroro.Gui.Common;component/Resources/Devices/DeviceImages.xaml", UriKind.RelativeOrAbsolute)
                };
                imageResolver = new ImageResolverFactory().Create(imageResourceDictionary);
            }

            // Only values[0] is read; when HasSetValue rejects it, or it gives no device, the
            // converter returns null.
            var resolveDevice = values[0].HasSetValue() ? (IDevice)values[0] : null;
            if (resolveDevice != null)
            {
                return imageResolver.Resolve(resolveDevice);
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
