namespace Dorroro.Gui.Modules.Settings.Views;

/// <summary>
/// Interaction logic for SubnetScanControl.xaml
/// </summary>
public partial class SubnetScanControl
{
    #region Construction

    public SubnetScanControl()
    {
        // The XAML declares no content, so this control renders as an empty UserControl until
        // markup is added.
        this.InitializeComponent();
    }
    
    #endregion
}
