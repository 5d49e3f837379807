/*
 * WPF user control for the analog module view; its constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
namespace Hcs4X00Modules
{
    using ModulesInterop;
    using System.Windows.Controls;

    /// <summary>
    /// Interaktionslogik für AnalogModuleView.xaml
    /// </summary>
    public partial class AnalogModuleView : UserControl, IModuleView
    {
        public AnalogModuleView()
        {
            this.InitializeComponent();
        }
    }
}
