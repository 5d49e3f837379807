/*
 * Device list colors follow the device state or one of two snapshots.
 */
namespace Dorroro.Gui.Common.WpfControls.ViewModels
{
    public enum DeviceListColorType {
        DeviceState,
        Snapshot1,
        Snapshot2,
    };
}
