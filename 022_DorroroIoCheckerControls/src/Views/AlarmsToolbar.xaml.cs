using System.Windows.Controls;

namespace Dorroro.IoCheckerControls.Views
{
    /// <summary>
    /// The alarms toolbar control.
    /// </summary>
    public partial class AlarmsToolbar : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the AlarmsToolbar class.
        /// </summary>
        public AlarmsToolbar()
        {
            // Loads the toolbar's XAML; the control has no content until this runs, and it must
            // precede any access to its elements.
            InitializeComponent();
        }
    }
}
