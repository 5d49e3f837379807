namespace Velteza.UI.Common.Interfaces
{
    /// <summary>
    /// The program's main window, which the bootstrapper creates and shows.
    /// </summary>
    public interface IShell
    {
        void Show();
    }
}
