namespace ET200proModules
{
    using System.Diagnostics.CodeAnalysis;

    using ModulesInterop;

    /// <summary>
    /// Interaction logic for HeadModuleView.xaml.
    /// </summary>
    [SuppressMessage("ReSharper", "StyleCop.SA1650", Justification = "Standard comment")]
    public partial class HeadModuleView : IModuleView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HeadModuleView"/> class.
        /// </summary>
        public HeadModuleView()
        {
            // Builds the markup, including the Address label, for head modules not caught by the
            // order-number creator.
            this.InitializeComponent();
        }
    }
}
