using System.Windows.Controls;
using Dorroro.Gsdml;

namespace ET200proModules
{
    /// <summary>
    /// Provides a Module4M12IoLinkMaster
    /// </summary>
    public partial class Module4M12IoLinkMasterControl : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public Module4M12IoLinkMasterControl()
        {
            // Loads the four-port layout from XAML; without this call the control renders empty
            // and named elements stay null.
            InitializeComponent();
        }
    }
}
