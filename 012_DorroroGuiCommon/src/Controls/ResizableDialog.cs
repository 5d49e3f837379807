namespace Dorroro.Gui.Common.Controls
{
    /// <summary>
    /// The program's resizable dialog under the name this assembly's views use in XAML.
    /// </summary>
    public class ResizableDialog : Velteza.UI.Common.Controls.ResizableDialog
    {
    }
}
