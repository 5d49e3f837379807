namespace Dorroro.Gui.Views
{
    using System.Windows.Controls;

    using Dorroro.Gui.ViewModels;

    /// <summary>
    /// Shows the scanner state with the commands to start and stop it.
    /// </summary>
    public partial class ConnectionIndicatorView : UserControl
    {
        public ConnectionIndicatorView(ConnectionIndicatorViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
