/*
 * Code-behind for the general settings section: the view model comes from the container and
 * becomes the DataContext before the XAML is loaded.
 */
using Dorroro.Gui.Modules.Settings.ViewModels;
using System.Windows.Controls;

namespace Dorroro.Gui.Modules.Settings.Views
{
    /// <summary>
    /// Interaction logic for SettingsGeneralSectionView.xaml
    /// </summary>
    public partial class SettingsGeneralSectionView : UserControl
    {
        public SettingsGeneralSectionView(SettingsGeneralSectionViewModel viewModel)
        {
            this.DataContext = viewModel;
            InitializeComponent();
        }
    }
}
