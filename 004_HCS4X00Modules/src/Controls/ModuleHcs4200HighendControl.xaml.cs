/*
 * Code-behind for the HCS4200 high-end module control; its constructor only loads the layout
 * defined in XAML.
 */
namespace Hcs4X00Modules.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaktionslogik für ModuleHcs4200HighendControl.xaml
    /// </summary>
    public partial class ModuleHcs4200HighendControl : UserControl
    {

        public ModuleHcs4200HighendControl()
        {
            InitializeComponent();
        }
    }
}
