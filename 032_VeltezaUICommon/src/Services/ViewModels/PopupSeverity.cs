namespace Velteza.UI.Common.Services.ViewModels
{
    /// <summary>
    /// How a short popup notice is marked.
    /// </summary>
    public enum PopupSeverity
    {
        Info,
        Warning,
        Error
    }
}
