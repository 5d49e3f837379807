/*
 * Code-behind for the GSDML manager section: it uses its injected view model as DataContext and
 * opens hyperlinks clicked in the XAML with the system's default handler.
 */
using Dorroro.Gui.Modules.Settings.ViewModels;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Dorroro.Gui.Modules.Settings.Views
{
    /// <summary>
    /// Interaction logic for SettingsGsdmlManagerSectionView.xaml
    /// </summary>
    public partial class SettingsGsdmlManagerSectionView : UserControl
    {
        public SettingsGsdmlManagerSectionView(SettingsGsdmlManagerSectionViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute lets the shell choose the registered handler for the URI; marking
            // the event handled stops it from routing further.
            Process.Start(new ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
