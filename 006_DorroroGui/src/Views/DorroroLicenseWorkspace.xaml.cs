namespace Dorroro.Gui.Views
{
    using System.Diagnostics;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;

    using Dorroro.Gui.ViewModels;
    using Dorroro.Utilities;

    /// <summary>
    /// Interaction logic for DorroroLicenseWorkspace.xaml.
    /// </summary>
    public partial class DorroroLicenseWorkspace : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DorroroLicenseWorkspace"/> class.
        /// </summary>
        /// <param name="dorroroLicenseViewModel">Dorroro License TAB viewmodel.</param>
        public DorroroLicenseWorkspace(DorroroLicenseViewModel dorroroLicenseViewModel)
        {
            this.InitializeComponent();
            this.DataContext = dorroroLicenseViewModel;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The link's URI text is used as a suffix after "License.", so a link "txt" opens
            // "License.txt" in the application folder.
            var path = Path.Combine(DorroroPath.DorroroAppPath, "License." + e.Uri.OriginalString);
            // A missing file is ignored, and the navigation is still marked handled so WPF does
            // not try to open the raw link.
            if (File.Exists(path))
            {
                // Opens the file with the program Windows has registered for its type.
                Process.Start(new ProcessStartInfo(path));
            }

            e.Handled = true;
        }
    }
}
