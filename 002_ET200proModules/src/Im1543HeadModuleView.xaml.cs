using System.Windows.Controls;
using ModulesInterop;

namespace ET200proModules
{
    /// <summary>A head module view</summary>
    public partial class Im1543HeadModuleView : IModuleView
    {
        /// <summary>Minimal constructor which only connects the GUI elements.</summary>
        public Im1543HeadModuleView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Explicit implementation so callers holding only an IModuleView can set the binding
        /// source; it reads and writes the WPF DataContext.
        /// </summary>
        object IModuleView.DataContext
        {
            get
            {
                return this.DataContext;
            }
            set
            {
                // Assigning here rebinds every element in the view, including the Address label.
                this.DataContext = value;
            }
        }
    }
}
