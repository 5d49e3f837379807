/*
 * WPF user control for the head module view; its constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
namespace Hcs4X00Modules
{
    using ModulesInterop;
    using System.Windows.Controls;

    /// <summary>
    /// Interaktionslogik für HeadModuleView.xaml
    /// </summary>
    public partial class HeadModuleView : UserControl, IModuleView
    {
        public HeadModuleView()
        {
            InitializeComponent();
        }
    }
}
