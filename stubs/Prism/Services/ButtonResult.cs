// Small stand-in replacement of the Prism library, written for this project.
namespace Prism.Services.Dialogs
{
    /// <summary>
    /// The button a dialog was closed with.
    /// </summary>
    public enum ButtonResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }
}
