/*
 * Base writer for the chain. Process writes the current Command bytes as a record to the device's
 * ProfiEnergy slot and keeps the connection open. A finished write continues the chain with
 * success, and a failed write continues it with a failure. Subclasses decide in Progress whether
 * to write or skip, and may set Command before the write.
 */
using System;
using System.Linq;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Logging;
using Dorroro.Core.ProfiEnergy.Domain;
using Dorroro.Domain;
using Velteza.Common.Base;

namespace Dorroro.Core.ProfiEnergy.Phases
{
    internal class WriteServiceRequestPhase : PePhaseBase
    {
        protected IDevice Device;
        protected byte[] Command;

        /// <summary>
        /// A single static Random is shared by every instance of this class and its subclasses.
        /// </summary>
        private static readonly Random Random = new Random();

        public WriteServiceRequestPhase(ICommunicationManager communicationManager, byte[] command) :
            base(communicationManager)
        {
            Command = command;
        }

        public override void Process(IDevice peDevice)
        {
            DorroroLogger.Debug("WriteServiceRequestPhase");
            Device = peDevice;
            var module = Device.Modules.FirstOrDefault(m => m.SlotNumber == peDevice.ProfiEnergyData.ProfiEnergySlot);
            var api = (uint)(module?.Api ?? 0);
            // Next's upper bound is exclusive, so the byte at index 7 becomes a value from 1 to
            // 253, and it is changed in place on each write.
            Command[7] = (byte)Random.Next(1, 254);
            CommunicationManager.SetGenericRecord(Ticket,
                Device,
                (int)api,
                (int)peDevice.ProfiEnergyData.ProfiEnergySlot,
                subSlotNumber: 1, 0x80A0,
                Command, string.Empty, true);
        }

        /// <summary>
        /// The response content is not checked here; any finished write counts as success.
        /// </summary>
        public override void CommunicationFinished(CommunicationFinishedEventArgs e)
        {
            NextPhase.Progress(Result.Ok(), Device);
        }

        public override void CommunicationFailed(CommunicationFailureEventArgs e)
        {
            NextPhase.Progress(Result.Fail("Write DR Fail -> PE Not supported"), Device);
        }
    }
}
