/*
 * WPF user control for the empty module view; its constructor only loads the XAML-defined content
 * through InitializeComponent.
 */
namespace Hcs4X00Modules
{
    using ModulesInterop;
    using System.Windows.Controls;

    /// <summary>
    /// Interaktionslogik für EmptyModuleView.xaml
    /// </summary>
    public partial class EmptyModuleView : UserControl, IModuleView
    {
        public EmptyModuleView()
        {
            InitializeComponent();
        }
    }
}
