namespace Dorroro.Gui.Common.Services.ViewModels
{
    /// <summary>
    /// DorroRo message box button enum
    /// </summary>
    public enum DorroroMessageButton
    {
        /// <summary>
        /// OK button
        /// </summary>
        OK,

        /// <summary>
        /// OK and Cancel buttons
        /// </summary>
        OKCancel,

        /// <summary>
        /// Yes, No and Cancel buttons
        /// </summary>
        YesNoCancel = 3,

        /// <summary>
        /// Yes and No buttons
        /// </summary>
        YesNo,

        /// <summary>
        /// Retry and cancel button
        /// </summary>
        RetryCancel,

        /// <summary>
        /// Continue and cancel button
        /// </summary>
        ContinueCancel,

        /// <summary>
        /// Custom Yes and No buttons
        /// </summary>
        CustomYesNo,

        /// <summary>
        /// Custom Yes and No buttons with additional cancel button
        /// </summary>
        CustomYesNoCancel
    }
}
