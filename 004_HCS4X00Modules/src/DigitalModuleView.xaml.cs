/*
 * WPF user control for the digital module view; its constructor only loads the XAML-defined
 * content through InitializeComponent.
 */
namespace Hcs4X00Modules
{
    using ModulesInterop;
    using System.Windows.Controls;

    /// <summary>
    /// Interaktionslogik für DigitalModuleView.xaml
    /// </summary>
    public partial class DigitalModuleView : UserControl, IModuleView
    {
        public DigitalModuleView()
        {
            InitializeComponent();
        }
    }
}
