namespace Velteza.UI.Common.Interfaces
{
    /// <summary>
    /// The splash screen module that the bootstrapper starts before the main window.
    /// </summary>
    public interface ISplash
    {
    }
}
