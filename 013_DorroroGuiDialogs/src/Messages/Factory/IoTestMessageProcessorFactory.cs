namespace Dorroro.Gui.Dialogs.Messages.Factory
{
    using Dorroro.Gui.Dialogs.Messages.Domain;

    /// <summary>
    /// Creates the processor that a dialog reads the IO test's messages with.
    /// </summary>
    public class IoTestMessageProcessorFactory
    {
        public IIoTestMessageProcessor Create()
        {
            return new IoTestMessageProcessor();
        }
    }
}
