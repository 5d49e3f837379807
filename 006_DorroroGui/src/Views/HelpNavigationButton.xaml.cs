namespace Dorroro.Gui.Views
{
    using System.Windows.Controls;

    using Dorroro.Gui.ViewModels;

    using Prism.Regions;

    /// <summary>
    /// Class Help navigation button. This class cannot be inherited.
    /// </summary>
    [ViewSortHint("01")]
    public partial class HelpNavigationButton : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HelpNavigationButton"/> class.
        /// </summary>
        /// <param name="viewModel"> The view model. </param>
        public HelpNavigationButton(HelpNavigationButtonViewModel viewModel)
        {
            // This shares sort hint "01" with the home button, so their relative order does not
            // come from the hint alone.
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
