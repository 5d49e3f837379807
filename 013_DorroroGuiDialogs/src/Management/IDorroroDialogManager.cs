namespace Dorroro.Gui.Dialogs.Management
{
    /// <summary>
    /// Opens the program's dialogs when their events are published; the start resolves it once so
    /// it listens from then on.
    /// </summary>
    public interface IDorroroDialogManager
    {
    }
}
