/*
 * Code-behind for the HCS4200 low-range module control; the constructor just loads its
 * XAML-declared layout and nothing more.
 */
namespace Hcs4X00Modules.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ModuleHcs4200LowRangeControl.xaml
    /// </summary>
    public partial class ModuleHcs4200LowRangeControl : UserControl
    {
        public ModuleHcs4200LowRangeControl()
        {
            InitializeComponent();
        }
    }
}
