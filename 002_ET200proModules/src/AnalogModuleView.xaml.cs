namespace ET200proModules
{
    using System.Diagnostics.CodeAnalysis;

    using ModulesInterop;

    /// <summary>
    /// Interaction logic for AnalogModuleView.xaml.
    /// </summary>
    [SuppressMessage("ReSharper", "StyleCop.SA1650", Justification = "Standard comment")]
    public partial class AnalogModuleView : IModuleView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AnalogModuleView"/> class.
        /// </summary>
        public AnalogModuleView()
        {
            // Builds the empty markup so the factory can hand this view to any module classed as
            // an analog I/O module.
            this.InitializeComponent();
        }
    }
}
