namespace Dorroro.Gui.Dialogs.Messages.Domain
{
    using Dorroro.Common.Events;

    /// <summary>
    /// Turns the IO test's event arguments into what a dialog shows.
    /// </summary>
    public interface IIoTestMessageProcessor
    {
        IoTestMessage Handle(IoCheckEventArgs args);
    }
}
