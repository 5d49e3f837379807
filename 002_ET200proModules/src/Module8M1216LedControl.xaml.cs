using System.Windows.Controls;
using Dorroro.Gsdml;

namespace ET200proModules
{
    /// <summary>
    /// Provides a Module8M1216Led
    /// </summary>
    public partial class Module8M1216LedControl : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Module8M1216LedControl()
        {
            // Loads the eight-port LED layout from XAML; without it nothing is drawn and named
            // elements stay null.
            InitializeComponent();
        }
    }
}
