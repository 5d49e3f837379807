namespace Dorroro.Gui.Common.DeviceImageResolver.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;

    using Dorroro.Domain;
    using Dorroro.Gui.Common.DeviceImageResolver.Domain;
    using Dorroro.Gui.Common.DeviceImageResolver.Factories;

    using Velteza.Common.Extensions;

    /// <summary>
    /// Converters the field values into an <see cref="IDevice"/> image. If the <see cref="IDevice"/> value is
    /// invalid, the DORRORO default image will be used.
    /// </summary>
    public class DeviceImageSourceConverter : System.Windows.Data.IMultiValueConverter
    {
        /// <summary>
        /// The image ResourceDictionary.
        /// </summary>
        private ResourceDictionary imageResourceDictionary;

        /// <summary>
        /// The image resolver.
        /// </summary>
        private IImageResolver imageResolver;

        /// <summary>
        /// Converts the specified <see cref="IDevice"/> into an <see cref="IDevice"/> image.
        /// </summary>
        /// <param name="values">values[0] includes the <see cref="IDevice"/> value that should be converted.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The <see cref="IDevice"/> image. Will only return null when the device is null.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The dictionary and resolver chain are built once per converter instance, on the
            // first Convert, and reused afterwards. Both are assigned together, so checking the
            // dictionary alone is enough.
            if (this.imageResourceDictionary == null)
            {
                // Pack URI into this assembly's resources. Loading happens here, so a bad path
                // surfaces on the first conversion, not at construction.
                this.imageResourceDictionary = new ResourceDictionary { Source = new Uri("/Dorroro.Gui.Common;component/Resources/Devices/DeviceImages.xaml", UriKind.RelativeOrAbsolute) };
                this.imageResolver = new ImageResolverFactory().Create(this.imageResourceDictionary);
            }

            // The cast runs only when HasSetValue holds. A set value that is not an IDevice throws
            // InvalidCastException.
            var device = values[0].HasSetValue() ? (IDevice)values[0] : null;

            if (device != null)
            {
                // Whatever the chain returns is passed through, which may be null when a resource
                // key was missing.
                return this.imageResolver.Resolve(device);
            }

            // Return transparent image to do not show several image yellow triangles with '!'.
            return null;
        }

        /// <summary>
        /// Converters the back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetTypes">The target types.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>Returns <see langword="null" /></returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way conversion: the device cannot be rebuilt from an image.
            return null;
        }
    }
}
