namespace Dorroro.Gui.Modules.Settings.Views;

/// <summary>
/// Interaction logic for IpRangeScanControl.xaml
/// </summary>
public partial class IpRangeScanControl
{
    #region Construction

    /// <summary>
    /// The XAML declares no content, so this control renders as an empty UserControl until markup
    /// is added.
    /// </summary>
    public IpRangeScanControl()
    {
        this.InitializeComponent();
    }
    
    #endregion
}
