using System;
using System.ComponentModel;
using System.Globalization;
using Velteza.Common.Extensions;

namespace Velteza.Common.Localization
{
    /// <summary>
    /// Shows enum values by their (localized) description.
    /// </summary>
    public class EnumDescriptionTypeConverter : EnumConverter
    {
        /// <summary>
        /// Creates the converter for the enum type <paramref name="type"/>.
        /// </summary>
        public EnumDescriptionTypeConverter(Type type)
            : base(type)
        {
        }

        /// <inheritdoc />
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Enum enumValue)
                return enumValue.GetDescription();

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
