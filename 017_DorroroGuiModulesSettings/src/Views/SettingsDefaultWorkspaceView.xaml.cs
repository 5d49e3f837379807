namespace Dorroro.Gui.Modules.Settings.Views;

/// <summary>
/// Interaction logic for SettingsDefaultWorkspaceView.xaml
/// </summary>
public partial class SettingsDefaultWorkspaceView
{
    #region Construction

    public SettingsDefaultWorkspaceView()
    {
        // InitializeComponent loads the paired XAML; the workspace view currently declares no
        // content to load.
        this.InitializeComponent();
    }
    
    #endregion
}
