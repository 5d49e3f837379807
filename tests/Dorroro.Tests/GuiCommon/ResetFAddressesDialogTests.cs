using Dorroro.Common.Events;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Dialogs.ViewModels;
using Prism.Events;
using Xunit;

namespace Dorroro.Tests.GuiCommon
{
    public class ResetFAddressesDialogTests
    {
        [Fact]
        public void DialogFollowsTheResetMessagesAndOffersTheSetupWhenTheDeviceIsNotConfigured()
        {
            var events = new EventAggregator();
            var requests = 0;
            events.GetEvent<ResetFAddressesEvent>().Subscribe(d => requests++);
            // The second argument is null because the view model is driven only through the event
            // aggregator here.
            var viewModel = new ResetFAddressesViewModel(events, null);

            // The command publishes exactly one reset request and keeps the dialog in preparing
            // until the first message arrives.
            viewModel.ResetFAddressesCommand.Execute(null);
            Assert.Equal(1, requests);
            Assert.True(viewModel.IsPreparing);

            var messages = events.GetEvent<FAddressMessageEvent>();
            // The first processing message ends preparing.
            messages.Publish(new IoCheckEventArgs("F", "processing", EventSeverity.Information, IoTestMessageType.FAddressesProcessing));
            Assert.True(viewModel.IsProcessing && viewModel.IsPreparingOrProcessing);
            Assert.False(viewModel.IsPreparing);

            // An IsNotConfiguredCorrectly error offers the configuration, not the GSDML, ends the
            // busy state and shows the message text.
            messages.Publish(new IoCheckEventArgs("F", "not configured", EventSeverity.Error, IoTestMessageType.IsNotConfiguredCorrectly));
            Assert.True(viewModel.IsFailed && viewModel.ShowConfiguration);
            Assert.False(viewModel.ShowGsdml || viewModel.IsPreparingOrProcessing);
            Assert.Equal("not configured", viewModel.Message);

            // A later success clears both the failure and the configuration offer.
            messages.Publish(new IoCheckEventArgs("F", "done", EventSeverity.Information, IoTestMessageType.FAddressesConsistant));
            Assert.True(viewModel.IsSuccessful);
            Assert.False(viewModel.IsFailed || viewModel.ShowConfiguration);

            // Once closed, the dialog no longer follows the messages.
            viewModel.CloseCommand.Execute(null);
            messages.Publish(new IoCheckEventArgs("F", "late", EventSeverity.Error, IoTestMessageType.FAddressesProcessingFailed));
            Assert.Equal("done", viewModel.Message);
        }
    }
}
