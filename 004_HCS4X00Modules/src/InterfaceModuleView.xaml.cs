/*
 * WPF user control for the interface module view; its constructor only loads the XAML-defined
 * content through InitializeComponent.
 */
namespace Hcs4X00Modules
{
    using ModulesInterop;
    using System.Windows.Controls;

    /// <summary>
    /// Interaktionslogik für InterfaceModuleView.xaml
    /// </summary>
    public partial class InterfaceModuleView : UserControl, IModuleView
    {
        public InterfaceModuleView()
        {
            InitializeComponent();
        }
    }
}
