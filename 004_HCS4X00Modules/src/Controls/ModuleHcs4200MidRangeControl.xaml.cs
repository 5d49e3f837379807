/*
 * Code-behind for the HCS4200 mid-range module control; the constructor just loads its
 * XAML-declared layout and nothing more.
 */
namespace Hcs4X00Modules.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaktionslogik für ModuleHcs4200MidRangeControl.xaml
    /// </summary>
    public partial class ModuleHcs4200MidRangeControl : UserControl
    {
        public ModuleHcs4200MidRangeControl()
        {
            InitializeComponent();
        }
    }
}
