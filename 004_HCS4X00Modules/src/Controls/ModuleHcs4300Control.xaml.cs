/*
 * Code-behind for the HCS4300 module control; its constructor only loads the layout defined in
 * XAML.
 */
namespace Hcs4X00Modules.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaktionslogik für ModuleHcs4300Control.xaml
    /// </summary>
    public partial class ModuleHcs4300Control : UserControl
    {
        public ModuleHcs4300Control()
        {
            InitializeComponent();
        }
    }
}
