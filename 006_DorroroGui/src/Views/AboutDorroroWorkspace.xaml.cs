namespace Dorroro.Gui.Views
{
    using System.Windows.Controls;

    using Dorroro.Gui.ViewModels;

    /// <summary>
    /// The about page of the workspace.
    /// </summary>
    public partial class AboutDorroroWorkspace : UserControl
    {
        public AboutDorroroWorkspace(AboutDorroroViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
