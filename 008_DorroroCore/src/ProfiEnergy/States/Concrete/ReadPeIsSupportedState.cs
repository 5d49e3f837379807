/*
 * Tests whether a device supports PROFIenergy with an implicit read. On a good status it marks the
 * device as supported, stores the slot from the response and moves to UpdateArDataState. Otherwise
 * it looks for a later module that has an IM record and re-enters this same state, with GetApi and
 * GetSlotIndex now returning that module's api and slot in place of the base defaults. If no such
 * module exists, or an exception occurs, the read goes to EndState.
 */
using PcapDotNet.Packets.PnioCm;
using Dorroro.Common;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Core.ProfiEnergy.Domain;
using Dorroro.Core.ProfiEnergy.States.Abstract;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain.Interfaces;
using System;
using System.Linq;
using Dorroro.Common.Logging;

namespace Dorroro.Core.ProfiEnergy.States.Concrete
{
    internal class ReadPeIsSupportedState : ImplicidReadServiceRequestStateBase
    {
        /// <summary>
        /// api and slot only apply once useNonDefaultValues is true, and it stays true for the rest
        /// of this instance's life.
        /// </summary>
        private uint api;
        private ushort slot;
        private bool useNonDefaultValues;

        public ReadPeIsSupportedState(ICommunicationManager communicationManager) : base(communicationManager)
        {

        }

        /// <inheritdoc/>
        public override void CommunicationFinished(CommunicationFinishedEventArgs e)
        {
            try
            {
                // Set first, so every path, including a failed or rejected read, marks the device
                // as checked and TestIsPeSupportedState won't ask again.
                this.Context.Device.ProfiEnergy.IsProfiEnergyChecked = true;

                PnioImplicitReadResponse packet = e.Response.ResponsePacket.PnioCmImplicitRead();
                // Either status byte counts as support: ErrorCode equal to zero, or ErrorCode1
                // equal to 0xB5.
                if (packet.Status.ErrorCode == 0x00 || packet.Status.ErrorCode1 == 0xB5)
                {
                    // PE is supported => continue process by asking for AR
                    this.Context.Device.ProfiEnergy.IsProfiEnergySupported = true;
                    this.Context.Device.ProfiEnergy.ProfiEnergySlot = packet.ReadResHeader.SlotNumber;
                    this.TransitionToNextState();
                }
                else
                {
                    // PE is not supported, so we try to check the next Module which has IM0-Record
                    IScannerModule firstModuleWithRecord = null;
                    // The search starts after the slot that just answered. Example: the response
                    // is for slot 2, modules sit at slots 0, 1, 4 (with IM) and 6, so moduleIndex
                    // is 3, lastSlot is 6 and slot 4 is picked.
                    ushort moduleIndex = packet.ReadResHeader.SlotNumber;
                    moduleIndex++;

                    var sortedModules = this.Context.Device.ScannerModules.OrderBy(p => p.SlotNumber).ToList();
                    ushort lastSlot = 0;
                    // With no modules, lastSlot stays 0 and the search loop doesn't run, so the
                    // read ends.
                    var lastModule = sortedModules.LastOrDefault();
                    if (lastModule != null)
                    {
                        lastSlot = lastModule.SlotNumber;
                    }

                    // Because the lookup uses >=, the first pass already finds any later module
                    // with an IM record; later passes only repeat the search with a higher index
                    // until moduleIndex passes lastSlot.
                    while (firstModuleWithRecord == null && moduleIndex <= lastSlot)
                    {
                        firstModuleWithRecord = sortedModules.FirstOrDefault(p => p.SlotNumber >= moduleIndex && p.IsImRecordAvailable);
                        moduleIndex++;
                    }

                    if (firstModuleWithRecord != null)
                    {
                        this.api = firstModuleWithRecord.Api;
                        this.slot = firstModuleWithRecord.SlotNumber;
                        this.useNonDefaultValues = true;

                        // Re-entering sends a new implicit read, addressed through the overridden
                        // GetApi and GetSlotIndex.
                        this.EnterState(this.Context);
                    }
                    else
                    {
                        // PE is not supported
                        this.TransitionToState<EndState>();
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure while parsing or searching is logged and ends the read.
                DorroroLogger.Error("Processing of data whether is supported failed.");
                DorroroLogger.LogException(exception);
                this.TransitionToState<EndState>();
            }
        }

        protected override void TransitionToNextState()
        {
            this.TransitionToState<UpdateArDataState>();
        }

        protected override uint GetApi()
        {
            if (!this.useNonDefaultValues)
            {
                return base.GetApi();
            }
            return this.api;
        }

        protected override ushort GetSlotIndex()
        {
            if (!this.useNonDefaultValues)
            {
                return base.GetSlotIndex();
            }
            return this.slot;
        }
    }
}
