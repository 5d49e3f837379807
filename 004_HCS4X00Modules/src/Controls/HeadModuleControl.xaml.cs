/*
 * Code-behind for the head module control; its constructor only loads the layout declared in XAML.
 */
namespace Hcs4X00Modules.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaktionslogik für HeadModuleControl.xaml
    /// </summary>
    public partial class HeadModuleControl : UserControl
    {
        public HeadModuleControl()
        {
            InitializeComponent();
        }
    }
}
