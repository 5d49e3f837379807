using Dorroro.Common.Events;
using Dorroro.Gui.Common.Events.IOCheck;
using ModulesInterop.Properties;

namespace ModulesInterop.ModuleTemplates.ASiModule.Utilities
{
    /// <summary>
    /// Reports the outcome of an ASi slave address change as an IO check message.
    /// </summary>
    public class AsiMessages
    {
        private readonly IoCheckerModule module;

        public AsiMessages(IoCheckerModule module)
        {
            this.module = module;
        }

        /// <summary>
        /// The text comes from the resource named after the status code in hex (E83A1 for
        /// 0x83A1); a code without text gives the general address error followed by the code.
        /// </summary>
        public void ShowAsiModuleAddressError(ushort result)
        {
            var message = Resources.ResourceManager.GetString("Msg_IoCheckerApplication_IoDataReader_E" + result.ToString("X4"), Resources.Culture)
                ?? Resources.Msg_IoCheckerApplication_IoDataReader_AddressError + " 0x" + result.ToString("X4");
            Publish(message, EventSeverity.Error, IoTestMessageType.AsiAddressError);
        }

        public void ShowAsiModuleAddressSuccess()
        {
            Publish(Resources.Msg_IoCheckerApplication_IoDataReader_SetAddress + module.ModuleName, EventSeverity.Information, IoTestMessageType.AsiAddressAssigned);
        }

        private void Publish(string message, EventSeverity severity, IoTestMessageType type)
        {
            var args = new IoCheckEventArgs(module.Device, module.ModuleName, message, severity, type);
            module.EventAggregator.GetEvent<IoCheckMessageEvent>().Publish(args);
        }
    }
}
