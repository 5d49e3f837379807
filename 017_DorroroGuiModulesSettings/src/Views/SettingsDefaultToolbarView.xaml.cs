namespace Dorroro.Gui.Modules.Settings.Views;

/// <summary>
/// Interaction logic for SettingsDefaultToolbarView.xaml
/// </summary>
public partial class SettingsDefaultToolbarView
{
    #region Construction

    public SettingsDefaultToolbarView()
    {
        // InitializeComponent loads the paired XAML; removing it leaves the toolbar view without
        // its declared markup.
        this.InitializeComponent();
    }
    
    #endregion
}
