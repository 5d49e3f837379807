namespace Dorroro.Gui.Dialogs.Messages
{
    using Dorroro.Common.Events;
    using Dorroro.Gui.Dialogs.Messages.Domain;

    /// <summary>
    /// Reads the state of an F-address reset from the message type: preparing and processing run,
    /// consistent F-addresses end it successfully, everything else of error severity ends it as
    /// failed. A missing configuration offers the device setup, unknown modules offer the device
    /// description manager.
    /// </summary>
    public class IoTestMessageProcessor : IIoTestMessageProcessor
    {
        public IoTestMessage Handle(IoCheckEventArgs args)
        {
            var message = new IoTestMessage { Message = args.Message };
            switch (args.MessageType)
            {
                case IoTestMessageType.FAddressesPreparation:
                    message.IsPreparing = true;
                    break;
                case IoTestMessageType.FAddressesProcessing:
                    message.IsProcessing = true;
                    break;
                case IoTestMessageType.FAddressesConsistant:
                    message.IsSuccessful = true;
                    break;
                case IoTestMessageType.FAddressesPreparationFailed:
                case IoTestMessageType.FAddressesProcessingFailed:
                    message.IsFailed = true;
                    break;
                case IoTestMessageType.IsNotConfiguredCorrectly:
                    message.IsFailed = true;
                    message.ShowConfiguration = true;
                    break;
                case IoTestMessageType.UnknownModules:
                    message.IsFailed = true;
                    message.ShowGsdml = true;
                    break;
                default:
                    message.IsFailed = args.Severity == EventSeverity.Error;
                    break;
            }

            return message;
        }
    }
}
