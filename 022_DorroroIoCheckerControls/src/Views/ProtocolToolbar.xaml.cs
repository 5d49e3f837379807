/*
 * Loads the protocol toolbar markup, then binds it to the view model passed in.
 */
namespace Dorroro.IoCheckerControls.Views;

using System.Windows.Controls;
using ViewModels;

public partial class ProtocolToolbar
{
    public ProtocolToolbar(ProtocolToolbarViewModel protocolToolbarViewModel)
    {
        this.InitializeComponent();
        this.DataContext = protocolToolbarViewModel;
    }
}
