namespace ET200proModules
{
    using System.Diagnostics.CodeAnalysis;

    using ModulesInterop;

    /// <summary>
    /// Interaction logic for EmptySlot.xaml.
    /// </summary>
    [SuppressMessage("ReSharper", "StyleCop.SA1650", Justification = "Standard comment")]
    public partial class EmptySlotView : IModuleView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmptySlotView"/> class.
        /// </summary>
        public EmptySlotView()
        {
            // Builds the empty markup so the factory can hand this view to a slot classed as an
            // empty slot.
            this.InitializeComponent();
        }
    }
}
