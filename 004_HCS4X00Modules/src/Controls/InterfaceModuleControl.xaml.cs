/*
 * WPF user control that loads its XAML layout and exposes an integer SubmoduleIdentNumber
 * dependency property that markup can set or bind.
 */
namespace Hcs4X00Modules.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaktionslogik für InterfaceModuleControl.xaml
    /// </summary>
    public partial class InterfaceModuleControl : UserControl
    {
        /// <summary>
        /// Registered with a default of 0, so the property reads 0 until something sets or binds
        /// it.
        /// </summary>
        public static readonly DependencyProperty SubmoduleIdentNumberProperty = DependencyProperty.Register(nameof(InterfaceModuleControl.SubmoduleIdentNumber), typeof(int), typeof(InterfaceModuleControl), new FrameworkPropertyMetadata(default(int)));

        public InterfaceModuleControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Plain CLR wrapper; bindings and styles call SetValue directly, so logic added here would
        /// be skipped.
        /// </summary>
        public int SubmoduleIdentNumber
        {
            get
            {
                return (int)GetValue(InterfaceModuleControl.SubmoduleIdentNumberProperty);
            }

            set
            {
                SetValue(InterfaceModuleControl.SubmoduleIdentNumberProperty, value);
            }
        }
    }
}
