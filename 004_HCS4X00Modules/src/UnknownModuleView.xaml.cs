/*
 * WPF user control for the unknown module view; its constructor only loads the XAML-defined
 * content through InitializeComponent.
 */
namespace Hcs4X00Modules
{
    using ModulesInterop;
    using System.Windows.Controls;

    /// <summary>
    /// Interaktionslogik für UnknownModuleView.xaml
    /// </summary>
    public partial class UnknownModuleView : UserControl, IModuleView
    {
        public UnknownModuleView()
        {
            InitializeComponent();
        }
    }
}
