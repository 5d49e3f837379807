using System.Windows.Controls;
using ModulesInterop;

namespace ET200proModules
{
    /// <summary>A view which denotes a given module as unsupported.</summary>
    /// <see cref="ModulesInterop.UnSupportedModule"/>
    public partial class UnsupportedModuleView : IModuleView
    {
        /// <summary>Minimal constructor which connects the GUI elements.</summary>
        public UnsupportedModuleView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Forwards the IModuleView DataContext to the WPF property, letting the host hand this
        /// view the module it reports as unsupported.
        /// </summary>
        object IModuleView.DataContext
        {
            get
            {
                return this.DataContext;
            }
            set
            {
                // Setting the value propagates through WPF property inheritance to child elements
                // of the view.
                this.DataContext = value;
            }
        }
    }
}
