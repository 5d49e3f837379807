namespace Dorroro.IoCheckerApplication.IoTestManagers
{
    using Dorroro.IoCheckerApplication.Events;
    using ModulesInterop;
    using Prism.Events;
    using Velteza.UI.Common.Services;

    /// <summary>
    /// Shows the messages of the IoTestShowErrorMessageEvent, IoTestShowWarningMessageEvent and
    /// IoTestShowInfoMessageEvent in a message box. While another program drives the IO test through
    /// the API, a message that asks for the API check is not shown: no one sits at the screen.
    /// </summary>
    public class IoTestMessagesManager : IIoTestMessagesManager
    {
        private readonly IIoCheckerStateManager stateManager;
        private readonly IMessageBoxService messageBoxService;

        public IoTestMessagesManager(IIoCheckerStateManager stateManager, IMessageBoxService messageBoxService, IEventAggregator eventAggregator)
        {
            this.stateManager = stateManager;
            this.messageBoxService = messageBoxService;
            eventAggregator.GetEvent<IoTestShowErrorMessageEvent>().Subscribe(p => this.ShowMessage(IoTestMessageKind.Error, p));
            eventAggregator.GetEvent<IoTestShowWarningMessageEvent>().Subscribe(p => this.ShowMessage(IoTestMessageKind.Warning, p));
            eventAggregator.GetEvent<IoTestShowInfoMessageEvent>().Subscribe(p => this.ShowMessage(IoTestMessageKind.Information, p));
        }

        public void ShowMessage(IoTestMessageKind kind, IoTestMessageEventArgs args)
        {
            if (args.CheckApi && this.stateManager.IsApi)
            {
                return;
            }

            switch (kind)
            {
                case IoTestMessageKind.Error:
                    this.messageBoxService.ShowError(args.Title, args.Message);
                    break;
                case IoTestMessageKind.Warning:
                    this.messageBoxService.ShowWarning(args.Title, args.Message);
                    break;
                default:
                    this.messageBoxService.ShowInformation(args.Title, args.Message);
                    break;
            }
        }
    }
}
