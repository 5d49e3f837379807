namespace Dorroro.Gui.Modules.Settings.Views;

/// <summary>
/// Interaction logic for SettingsTopNavigationBarView.xaml
/// </summary>
public partial class SettingsTopNavigationBarView
{
    #region Construction

    public SettingsTopNavigationBarView()
    {
        // InitializeComponent creates SettingsTopToolbarRegion; the ItemsControl does not exist
        // before this call returns.
        this.InitializeComponent();
    }
    
    #endregion
}
