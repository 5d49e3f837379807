/*
 * Holds a module parameter data type as a dependency property so it can take a XAML binding, with
 * Integer8 as the default. ParameterValueValidationRule reads it to choose the type that a value
 * is checked against.
 */
using Velteza.Gsdml.Domain;
using System.Windows;

namespace Dorroro.IoCheckerControls.ValidationRules
{
    public class DataTypeWrapper : DependencyObject
    {
        public static readonly DependencyProperty DataTypeProperty
            = DependencyProperty.Register(nameof(DataType), typeof(ModuleParameterDataType), typeof(DataTypeWrapper),
                new FrameworkPropertyMetadata(ModuleParameterDataType.Integer8));

        public ModuleParameterDataType DataType
        {
            get { return (ModuleParameterDataType)GetValue(DataTypeProperty); }
            set { SetValue(DataTypeProperty, value); }
        }
    }
}
