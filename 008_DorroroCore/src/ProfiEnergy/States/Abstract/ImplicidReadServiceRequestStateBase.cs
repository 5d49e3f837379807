/*
 * Base for states that read the ProfiEnergy response record through an implicit record request.
 * Entering the state takes a fresh ticket with handlers, builds read parameters for record 0x80A0
 * at the device's ProfiEnergy slot, and sends them. A communication failure ends in EndState,
 * while handling a completed read is left to subclasses.
 */
using System.Linq;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Logging;
using Dorroro.Domain;
using Dorroro.Core.ProfiEnergy.Domain;
using Dorroro.Core.ProfiEnergy.States.Concrete;

namespace Dorroro.Core.ProfiEnergy.States.Abstract
{
    internal abstract class ImplicidReadServiceRequestStateBase : PeStateBase
    {
        private readonly bool keepConnection;

        protected ImplicidReadServiceRequestStateBase(ICommunicationManager communicationManager)
            : base(communicationManager)
        {
            keepConnection = true;
        }

        public override void EnterState(PeContext peContext)
        {
            Context = peContext;
            // Must run before the request is built, because it creates the Ticket that the request
            // carries and that the handlers filter on.
            PrepareCommunicationManager();

            RecordParameters recordParameters = new RecordParameters
            {
                Device = peContext.Device,
                Api = GetApi(),
                Slot = GetSlotIndex(),
                Subslot = GetSubslotIndex(peContext.Device),
                Index = 0x80A0,
                TracePath = string.Empty,
                FrameCallback = null,
                Operation = Velteza.Scanner.Domain.RecordOperation.Read,
                DataLength = 32768,
                KeepConnection = keepConnection,
                KeepTrace = false,
                WaitForFack = true
            };

            CommunicationManager.GetGenericImplicitRecord(Ticket, peContext.Device, recordParameters, 2000);
        }

        public override void CommunicationFailed(CommunicationFailureEventArgs e)
        {
            DorroroLogger.Debug("Read DR Fail!");
            TransitionToState<EndState>();
        }

        protected abstract void TransitionToNextState();

        protected virtual uint GetApi()
        {
            // Api of the module in the ProfiEnergy slot, or 0 if no module matches.
            return Context.Device.Modules.FirstOrDefault(m => m.SlotNumber == Context.Device.ProfiEnergyData.ProfiEnergySlot)?.Api ?? 0;
        }

        protected virtual ushort GetSlotIndex()
        {
            return (ushort)Context.Device.ProfiEnergyData.ProfiEnergySlot;
        }

        protected virtual ushort GetSubslotIndex(Velteza.Scanner.Domain.Interfaces.IScannerDevice device)
        {
            // Uses subslot 1 when the device's scanner record configuration is null.
            return device.ScannerImRecordConfiguration?.SubslotNumber ?? 1;
        }
    }
}
