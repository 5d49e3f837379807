using System.Windows.Controls;

namespace Dorroro.IoCheckerControls.Views
{
    /// <summary>
    /// The diagnostics control
    /// </summary>
    public partial class DiagnosticsControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiagnosticsControl" /> class.
        /// </summary>
        public DiagnosticsControl()
        {
            // Builds the name text block and diagnostics grid from XAML, so both named fields stay
            // null before this call.
            InitializeComponent();
        }
    }
}
