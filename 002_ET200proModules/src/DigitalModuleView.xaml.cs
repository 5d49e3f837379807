namespace ET200proModules
{
    using System.Diagnostics.CodeAnalysis;

    using ModulesInterop;

    /// <summary>
    /// Interaction logic for DigitalModuleView.xaml.
    /// </summary>
    [SuppressMessage("ReSharper", "StyleCop.SA1650", Justification = "Standard comment")]
    public partial class DigitalModuleView : IModuleView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalModuleView"/> class.
        /// </summary>
        public DigitalModuleView()
        {
            // Builds the empty markup so the factory can hand this view to any module classed as a
            // digital I/O module.
            this.InitializeComponent();
        }
    }
}
