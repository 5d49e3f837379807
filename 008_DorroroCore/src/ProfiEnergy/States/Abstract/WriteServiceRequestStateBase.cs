/*
 * Base for states that write a ProfiEnergy command to record 0x80A0 of the device's ProfiEnergy
 * slot. DispatchRecord sends under the current Ticket, so callers run PrepareCommunicationManager
 * first.
 */
using System;
using System.Linq;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Logging;
using Dorroro.Core.ProfiEnergy.Domain;

namespace Dorroro.Core.ProfiEnergy.States.Abstract
{
    internal abstract class WriteServiceRequestStateBase : PeStateBase
    {
        private static readonly Random random = new Random();
        protected byte[] Command;

        protected WriteServiceRequestStateBase(ICommunicationManager communicationManager, byte[] command)
            : base(communicationManager)
        {
            this.Command = command;
        }

        public void DispatchRecord(PeContext context)
        {
            DorroroLogger.Debug("WriteServiceRequestPhase");

            uint api = context.Device.Modules.FirstOrDefault(m => m.SlotNumber == context.Device.ProfiEnergyData.ProfiEnergySlot)?.Api ?? 0;
            // Stamps byte 7 with a random value from 1 to 253, writing into the array given to the
            // constructor, which therefore needs at least eight bytes.
            Command[7] = (byte)random.Next(1, 254);

            CommunicationManager.SetGenericRecord(Ticket, context.Device, (int)api, context.Device.ProfiEnergyData.ProfiEnergySlot, 1, 0x80A0, Command, string.Empty);
        }
    }
}
