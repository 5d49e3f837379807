namespace Dorroro.IoCheckerApplication.IoTestManagers
{
    /// <summary>
    /// Shows the IO test's error, warning and information messages (the IoTestShow...MessageEvents).
    /// </summary>
    public interface IIoTestMessagesManager
    {
        void ShowMessage(IoTestMessageKind kind, Events.IoTestMessageEventArgs args);
    }

    public enum IoTestMessageKind
    {
        Information,
        Warning,
        Error
    }
}
