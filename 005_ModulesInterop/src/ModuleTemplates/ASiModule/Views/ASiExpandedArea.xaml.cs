/*
 * Code-behind for a WPF user control whose constructor only loads the content defined in its XAML.
 */
using System.Windows.Controls;

namespace ModulesInterop.ModuleTemplates.ASiModule.Views
{
    /// <summary>
    /// Interaction logic for ASiExpandedArea.xaml
    /// </summary>
    public partial class ASiExpandedArea : UserControl
    {
        public ASiExpandedArea()
        {
            InitializeComponent();
        }
    }
}
