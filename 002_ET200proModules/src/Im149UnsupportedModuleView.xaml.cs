using System.Windows.Controls;
using ModulesInterop;

namespace ET200proModules
{
    /// <summary>An IO-Link Master view</summary>
    public partial class IoLinkMasterModuleView : IModuleView
    {
        /// <summary>Minimal constructor which only connects the GUI elements.</summary>
        public IoLinkMasterModuleView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Explicit IModuleView member forwarding to the element's own DataContext, so the host can
        /// bind any view through the interface.
        /// </summary>
        object IModuleView.DataContext
        {
            get
            {
                return this.DataContext;
            }
            set
            {
                // A null value clears the binding source for the whole view.
                this.DataContext = value;
            }
        }
    }
}
