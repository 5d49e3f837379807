namespace ET200proModules
{
    using System.Windows.Controls;

    using ModulesInterop;

    /// <summary>
    /// Interaction logic for UnknownModuleView.xaml.
    /// </summary>
    public partial class UnknownModuleView : IModuleView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnknownModuleView" /> class.
        /// </summary>
        public UnknownModuleView()
        {
            // Builds the empty markup shown for modules whose category is Unknown, the final link
            // of the chain.
            this.InitializeComponent();
        }
    }
}
