/*
 * A content control that builds its automation peer without passing a class name.
 */
using System.Windows.Controls;

namespace Dorroro.TopologyControl.Controls
{
    public class UiContentControl : ContentControl
    {
       protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
       {
            return new GenericAutomationPeer(this);
       }
    }
}
