namespace ET200proModules
{
    using System.Diagnostics.CodeAnalysis;

    using ModulesInterop;

    /// <summary>
    /// Interaction logic for PowerModuleView.xaml.
    /// </summary>
    [SuppressMessage("ReSharper", "StyleCop.SA1650", Justification = "Standard comment")]
    public partial class PowerModuleView : IModuleView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PowerModuleView"/> class.
        /// </summary>
        public PowerModuleView()
        {
            // Builds the empty markup so the factory can hand this view to any module classed as a
            // power module.
            this.InitializeComponent();
        }
    }
}
