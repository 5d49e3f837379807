using System.Collections.Generic;
using Dorroro.Common.Events;
using Dorroro.Domain;
using Dorroro.Gui.Common.Events;
using Dorroro.IoCheckerApplication.Events;
using Dorroro.IoCheckerApplication.FAddressAssignment;
using Prism.Events;
using Xunit;

namespace Dorroro.Tests.IoCheck
{
    public class FAddressAssignmentTests
    {
        private readonly EventAggregator eventAggregator = new EventAggregator();
        private readonly List<IoCheckEventArgs> messages = new List<IoCheckEventArgs>();
        private readonly FAddressAssignmentManager manager;

        public FAddressAssignmentTests()
        {
            // The stations below are refused before any IO test starts, so no check manager is needed.
            // The event holds its subscriber weakly, as the container's singleton is held in the program.
            manager = new FAddressAssignmentManager(null, null, eventAggregator);
            eventAggregator.GetEvent<FAddressMessageEvent>().Subscribe(messages.Add);
        }

        [Fact]
        public void StationWithoutFailSafeModulesIsRefused()
        {
            var device = new Device { NameOfStation = "et200sp" };
            device.Modules.Add(new Module { ModuleIndex = 1 });

            eventAggregator.GetEvent<ResetFAddressesEvent>().Publish(device);

            var message = Assert.Single(messages);
            Assert.Equal(IoTestMessageType.NotUsable, message.MessageType);
            Assert.Equal(EventSeverity.Error, message.Severity);
        }

        [Fact]
        public void StationBehindARouterIsRefused()
        {
            var device = new Device { NameOfStation = "et200sp", RoutingGatewayName = "router-1" };
            device.Modules.Add(new Module { ModuleIndex = 1, IsFailSafe = true });

            eventAggregator.GetEvent<ResetFAddressesEvent>().Publish(device);

            Assert.Equal(IoTestMessageType.IsIpForwarded, Assert.Single(messages).MessageType);
        }

        [Fact]
        public void FailedPreparationIsReportedAsAnError()
        {
            var message = new Device { NameOfStation = "et200sp" }.GetFAddressesPreparationFailedArgs();

            Assert.Equal(IoTestMessageType.FAddressesPreparationFailed, message.MessageType);
            Assert.Equal(EventSeverity.Error, message.Severity);
        }
    }
}
