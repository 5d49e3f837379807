namespace Velteza.UI.Common.Services.ViewModels
{
    /// <summary>
    /// The buttons of a message box.
    /// </summary>
    public enum DorroroMessageButton
    {
        OK,
        OKCancel,
        YesNoCancel = 3,
        YesNo,
        RetryCancel,
        ContinueCancel,
        CustomYesNo,
        CustomYesNoCancel
    }
}
