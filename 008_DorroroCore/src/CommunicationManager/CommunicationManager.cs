/*
 * Turns requests about PROFINET devices and modules (identification, diagnostics, AR data, PD port
 * data, generic record reads and writes, connect and release) into request parameter objects,
 * hands them to the scanner's processing manager, and reports the outcome through four events.
 * Every request builder wires the same four callbacks and registers a table entry under the
 * caller's ticket before the request is sent. When a callback arrives, the matching entry drops
 * that request. Once the entry reports IsProcessed, a finished or failure event is raised with the
 * ticket, module and operation, and the entry is removed. Grouped reads share one entry per
 * ticket, and PD port answers are written into the device's ports before any event is raised.
 */
using Dorroro.Common;
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Core.CommunicationManager.Domain;
using Dorroro.Core.CommunicationManager.Utilities;
using Dorroro.Utilities.Extensions;
using Velteza.Common;
using Velteza.Common.Extensions;
using Velteza.Gsdml.Domain.Base.Attributes;
using Velteza.Gsdml.Parsing;
using Velteza.Network.Communication.PacketCommunication.Domain;
using Velteza.Network.Profinet.Domain.Parameters;
using Velteza.Network.Profinet.Domain.Parameters.WakeOnLan;
using Velteza.Network.Profinet.Managers;
using Velteza.Network.Profinet.Utilities;
using Velteza.Scanner.Common.Interfaces;
using Velteza.Scanner.Processing.Domain;
using Velteza.Scanner.Processing.Managers;
using Velteza.Scanner.Processing.Parameters.Pnio;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using ICommunicationRequestParameters = Velteza.Scanner.Processing.Domain.ICommunicationRequestParameters;
using IScannerDevice = Velteza.Scanner.Domain.Interfaces.IScannerDevice;
using IScannerModule = Velteza.Scanner.Domain.Interfaces.IScannerModule;
using IScannerSubmodule = Velteza.Scanner.Domain.Interfaces.IScannerSubmodule;
using IScannerPnInterfaceBase = Velteza.Scanner.Domain.Interfaces.IScannerPnInterfaceBase;
using Velteza.Scanner.Domain;
using Dorroro.Utilities;
using Dorroro.Domain;
using Dorroro.Domain.Utils;
using Velteza.S7;
using Velteza.Scanner.Processing.Parameters;
using IPort = Dorroro.Domain.IPort;
using PcapDotNet.Packets;
using Velteza.Utilities;
using Velteza.Scanner.Processing.Parameters.Dcp;
using Velteza.Utilities.Extensions;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Network.Profinet.Domain;
using Enumerable = System.Linq.Enumerable;

namespace Dorroro.Core.CommunicationManager
{
    /// <summary>
    /// Implements ICommunicationManager on top of the core manager's scanner services. Its only
    /// state is the request table, which links each outstanding request parameter object to the
    /// ticket, operation and module the caller supplied.
    /// </summary>
    public class CommunicationManager : ICommunicationManager
    {
        #region Construction

        /// <summary>
        /// The core manager must also implement IScannerNetworkCoreManager. Otherwise the casts
        /// below throw InvalidCastException and no instance is created.
        /// </summary>
        public CommunicationManager(INetworkCoreManager networkCoreManager)
        {
            this.networkCoreManager = networkCoreManager;

            // The processing manager carries every record request. The Profinet manager is used
            // only by the wake-on-LAN sends.
            this.processingManager = ((IScannerNetworkCoreManager)networkCoreManager).ProcessingManager;
            this.profinetManager = ((IScannerNetworkCoreManager)networkCoreManager).ProfinetManager;

            // Starts empty. AddRequest adds entries, and the four callbacks remove an entry once
            // it reports IsProcessed.
            this.requestTable = new CommunicationManagerRequestTable();
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) runs any override in a subclass, and SuppressFinalize then keeps a
            // finalizer from running for this object.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Casts the core manager again on each call, so the same IScannerNetworkCoreManager
        /// requirement as the constructor applies here.
        /// </summary>
        public void CloseCaptureFile(string tracePath)
        {
            ((IScannerNetworkCoreManager)networkCoreManager).NetworkCaptureManager.CloseCapture(tracePath);
        }

        /// <summary>
        /// Reads the API data of the device's own slot and subslot in API 0. The caller learns the
        /// result only through the events, matched by the ticket.
        /// </summary>
        public void GetDeviceApiRecord(CommunicationTicket ticket, IDevice device)
        {
            var parameters = new ReadApiDataRequestParameters
            {
                ProfinetInterface = (IScannerPnInterfaceBase)device,
                Api = 0,
                Slot = device.GetSlotIndex(),
                Subslot = device.GetSubslotIndex(),
                Priority = PacketPriority.PriorityTwo,
                CommunicationFinished = this.RequestFinished,
                CommunicationFailure = this.RequestFailure,
                CommunicationTimedOut = this.RequestTimedout,
                CommunicationException = this.RequestException
            };

            // Not grouped, so this request gets a table entry of its own even if the ticket is
            // already in the table.
            this.AddRequest(ticket, parameters, Operation.ReadApiData);
        }

        /// <summary>
        /// Same shape as GetDeviceApiRecord but reads AR data. It takes any PN interface, which
        /// must still be castable to IScannerPnInterfaceBase or the initializer throws.
        /// </summary>
        public void GetDeviceArDataRecord(CommunicationTicket ticket, IPnInterfaceBase device)
        {
            var parameters = new ReadArDataRequestParameters
            {
                ProfinetInterface = (IScannerPnInterfaceBase)device,
                Api = 0,
                Slot = device.GetSlotIndex(),
                Subslot = device.GetSubslotIndex(),
                Priority = PacketPriority.PriorityTwo,
                CommunicationFinished = this.RequestFinished,
                CommunicationFailure = this.RequestFailure,
                CommunicationTimedOut = this.RequestTimedout,
                CommunicationException = this.RequestException
            };

            this.AddRequest(ticket, parameters, Operation.ReadArData);
        }

        /// <summary>
        /// Sends one AR data read per interface, all under one ticket, so the batch is tracked by a
        /// single table entry.
        /// </summary>
        public void GetDeviceArDataRecords(CommunicationTicket ticket, IList<IPnInterfaceBase> devices)
        {
            if (devices.Any())
            {
                foreach (var device in devices)
                {
                    var parameters = new ReadArDataRequestParameters
                    {
                        ProfinetInterface = (IScannerPnInterfaceBase)device,
                        Api = 0,
                        Slot = device.GetSlotIndex(),
                        Subslot = device.GetSubslotIndex(),
                        Priority = PacketPriority.PriorityTwo,
                        CommunicationFinished = this.RequestFinished,
                        CommunicationFailure = this.RequestFailure,
                        CommunicationTimedOut = this.RequestTimedout,
                        CommunicationException = this.RequestException
                    };

                    // Grouped: the first device creates the ticket's entry and each later one is
                    // appended to it, so events wait until the entry reports IsProcessed instead
                    // of firing per device.
                    this.AddRequest(ticket, parameters, Operation.ReadArDataMultiple, null, true);
                }
            }
            else
            {
                // With no devices nothing is sent, so completion is signalled at once. The args
                // carry only the operation type, leaving Ticket, Device and Response unset, and
                // only ParallelCommunicationFinished is raised.
                var eventArgs = new CommunicationFinishedEventArgs
                {
                    OperationType = Operation.ReadArDataMultiple
                };

                this.NotifyParallelCommunicationFinished(eventArgs);
            }
        }

        /// <summary>
        /// Reads the diagnostic buffer of the device's own slot and subslot in API 0, as its own
        /// ungrouped entry.
        /// </summary>
        public void GetDeviceDiagnosticBuffer(CommunicationTicket ticket, IDevice device)
        {
            var parameters = new ReadDiagnosticBufferRequestParameters
            {
                ProfinetInterface = (IScannerPnInterfaceBase)device,
                Api = 0,
                Slot = device.GetSlotIndex(),
                Subslot = device.GetSubslotIndex(),
                Priority = PacketPriority.PriorityTwo,
                CommunicationFinished = this.RequestFinished,
                CommunicationFailure = this.RequestFailure,
                CommunicationTimedOut = this.RequestTimedout,
                CommunicationException = this.RequestException
            };

            this.AddRequest(ticket, parameters, Operation.ReadDiagnosticData);
        }

        /// <summary>
        /// Reads real identification data for one module. The API, slot and subslot come from the
        /// module and the device supplies the interface.
        /// </summary>
        public void GetDeviceModulesRecord(CommunicationTicket ticket, IDevice device, IModule module)
        {
            var parameters = new ReadRealIdentificationDataRequestParameters
            {
                ProfinetInterface = (IScannerPnInterfaceBase)device,
                Api = module.GetApi(),
                Slot = module.GetSlotIndex(),
                Subslot = module.GetSubslotIndex(),
                Priority = PacketPriority.PriorityTwo,
                CommunicationFinished = this.RequestFinished,
                CommunicationFailure = this.RequestFailure,
                CommunicationTimedOut = this.RequestTimedout,
                CommunicationException = this.RequestException
            };

            // The module is stored in the entry so that the finished or failure event can hand it
            // back to the listener.
            this.AddRequest(ticket, parameters, Operation.ReadRealIdentificationData, module);
        }

        /// <summary>
        /// Issues one grouped read for each port whose MAU type counts as fibre optic. A device
        /// without such ports gets no request, and nothing is ever raised for the ticket.
        /// </summary>
        public void GetDevicePdPortFoDataRealRecord(CommunicationTicket ticket, IDevice device)
        {
            foreach (var port in device.PortList)
            {
                if (MauTypeConverter.IsMauTypeFiberOptic(port.MauType))
                {
                    // A port slot number of 0 falls back to the device's slot index. Any nonzero
                    // number is used as is.
                    var slotIndex = (ushort)(port.SlotNumber == 0 ? device.GetSlotIndex() : port.SlotNumber);
                    // A subslot number of 0 is derived from the port index, so PortIfIndex 2 gives
                    // 0x8002. Both values are narrowed to ushort, so anything above 0xFFFF wraps.
                    var subslotIndex = (ushort)(port.SubslotNumber == 0 ? port.PortIfIndex + 0x8000 : (int)port.SubslotNumber);
                    var parameters = new ReadPdPortFoDataRequestParameters
                    {
                        ProfinetInterface = (IScannerPnInterfaceBase)device,
                        Api = 0,
                        Slot = slotIndex,
                        Subslot = subslotIndex,
                        Priority = PacketPriority.PriorityTwo,
                        CommunicationFinished = this.RequestFinished,
                        CommunicationFailure = this.RequestFailure,
                        CommunicationTimedOut = this.RequestTimedout,
                        CommunicationException = this.RequestException
                    };

                    // Grouped under the ticket. RequestFinished passes each successful answer to
                    // ReadPdRecord, which stores it in the device's ports.
                    this.AddRequest(ticket, parameters, Operation.ReadPdPortFoData, null, true);
                }
            }
        }

        /// <summary>
        /// Reads PD real data of the device's own slot and subslot in API 0. A successful answer is
        /// also stored into the ports by ReadPdRecord.
        /// </summary>
        public void GetDevicePdRealDataRecord(CommunicationTicket ticket, IDevice device)
        {
            var parameters = new ReadPdPortRealDataRequestParameters
            {
                ProfinetInterface = (IScannerPnInterfaceBase)device,
                Api = 0,
                Slot = device.GetSlotIndex(),
                Subslot = device.GetSubslotIndex(),
                Priority = PacketPriority.PriorityTwo,
                CommunicationFinished = this.RequestFinished,
                CommunicationFailure = this.RequestFailure,
                CommunicationTimedOut = this.RequestTimedout,
                CommunicationException = this.RequestException
            };

            this.AddRequest(ticket, parameters, Operation.PdRealData);
        }

        /// <summary>
        /// Generic read with UseSupervisorAr off and no AR UUID set. The int arguments are narrowed
        /// to the field types, so in an unchecked context slot 70000 becomes 4464.
        /// </summary>
        public void GetGenericImplicitRecord(CommunicationTicket ticket, IPnInterfaceBase device, int api, int slot, int subslot, int index, string tracePath, int length = 0, double timerInterval = 2000.0)
        {
            // A length of 0 is replaced by 0x8000. Any other value is cast straight to uint, so -1
            // becomes 4294967295.
            var lengthUint = (uint)(length == 0 ? 0x8000 : length);

            // The timer interval is truncated toward zero when stored as Timeout, so 2500.9
            // becomes 2500.
            var parameters = new ReadGenericRecordRequestParameters
            {
                ProfinetInterface = (IScannerPnInterfaceBase)device,
                Api = (uint)api,
                Slot = (ushort)slot,
                Subslot = (ushort)subslot,
                Index = (ushort)index,
                DataLength = lengthUint,
                CapturePath = tracePath,
                IsLimitedCapture = true,
                Timeout = (int)timerInterval,
                UseSupervisorAr = false,
                Priority = PacketPriority.PriorityTwo,
                CommunicationFinished = this.RequestFinished,
                CommunicationFailure = this.RequestFailure,
                CommunicationTimedOut = this.RequestTimedout,
                CommunicationException = this.RequestException
            };

            this.AddRequest(ticket, parameters, Operation.ReadGenericImplicitRecord);
        }

        /// <summary>
        /// Record-parameters form of the implicit read. Unlike the int overload, DataLength is
        /// passed through as given, so a value of 0 is not replaced by 0x8000.
        /// </summary>
        public void GetGenericImplicitRecord(CommunicationTicket ticket, IPnInterfaceBase device, IRecordParameters recordParameters, double timerInterval = 2000.0)
        {
            var parameters = new ReadGenericRecordRequestParameters
            {
                ProfinetInterface = (IScannerPnInterfaceBase)device,
                Api = recordParameters.Api,
                Slot = recordParameters.Slot,
                Subslot = recordParameters.Subslot,
                Index = recordParameters.Index,
                DataLength = (uint)recordParameters.DataLength,
                CapturePath = recordParameters.TracePath,
                IsLimitedCapture = true,
                Timeout = (int)timerInterval,
                UseSupervisorAr = false,
                Priority = PacketPriority.PriorityTwo,
                CommunicationFinished = this.RequestFinished,
                CommunicationFailure = this.RequestFailure,
                CommunicationTimedOut = this.RequestTimedout,
                CommunicationException = this.RequestException
            };

            this.AddRequest(ticket, parameters, Operation.ReadGenericImplicitRecord);
        }

        /// <summary>
        /// Generic read with UseSupervisorAr on, under the given AR UUID. keepConnection is
        /// forwarded, and length and timer are handled as in GetGenericImplicitRecord.
        /// </summary>
        public void GetGenericRecord(CommunicationTicket ticket, IPnInterfaceBase device, int api, int slot, int subslot, int index, string tracePath, bool keepConnection, 
            int length = 0, double timerInterval = 2000.0, string arUuid = "")
        {
            var lengthUint = (uint)(length == 0 ? 0x8000 : length);
            // A null or empty arUuid selects one fixed default string, so every call that omits it
            // passes the same AR UUID. The Uuid constructor then builds the value from that
            // string.
            var myArUuid = (string.IsNullOrEmpty(arUuid)) ? "ffddee11-b010-c020-e010-116655443322" : arUuid;

            var parameters = new ReadGenericRecordRequestParameters
            {
                ProfinetInterface = (IScannerPnInterfaceBase)device,
                Api = (uint)api,
                Slot = (ushort)slot,
                Subslot = (ushort)subslot,
                Index = (ushort)index,
                DataLength = lengthUint,
                CapturePath = tracePath,
                IsLimitedCapture = true,
                KeepConnection = keepConnection,
                Timeout = (int)timerInterval,
                UseSupervisorAr = true,
                ArUuid = new Uuid(myArUuid),
                Priority = PacketPriority.PriorityTwo,
                CommunicationFinished = this.RequestFinished,
                CommunicationFailure = this.RequestFailure,
                CommunicationTimedOut = this.RequestTimedout,
                CommunicationException = this.RequestException
            };

            this.AddRequest(ticket, parameters, Operation.ReadGenericRecord);
        }

        /// <summary>
        /// Record-parameters form of GetGenericRecord. A DataLength of 0 becomes 0x8000 and an
        /// empty ArUuid becomes the same fixed default. KeepConnection is not set here and stays at
        /// the parameters type's default.
        /// </summary>
        public void GetGenericRecord(CommunicationTicket ticket, IPnInterfaceBase device, IRecordParameters recordParameters, double timerInterval = 2000.0)
        {
            var data_length = (uint)(recordParameters.DataLength == 0 ? 0x8000 : recordParameters.DataLength);
            var ar_uuid = (string.IsNullOrEmpty(recordParameters.ArUuid)) ? "ffddee11-b010-c020-e010-116655443322" : recordParameters.ArUuid;

            var parameters = new ReadGenericRecordRequestParameters
            {
                ProfinetInterface = (IScannerPnInterfaceBase)device,
                Api = recordParameters.Api,
                Slot = recordParameters.Slot,
                Subslot = recordParameters.Subslot,
                Index = recordParameters.Index,
                DataLength = data_length,
                CapturePath = recordParameters.TracePath,
                IsLimitedCapture = true,
                Timeout = (int)timerInterval,
                UseSupervisorAr = true,
                ArUuid = new Uuid(ar_uuid),
                Priority = PacketPriority.PriorityTwo,
                CommunicationFinished = this.RequestFinished,
                CommunicationFailure = this.RequestFailure,
                CommunicationTimedOut = this.RequestTimedout,
                CommunicationException = this.RequestException
            };

            this.AddRequest(ticket, parameters, Operation.ReadGenericRecord);
        }

        /// <summary>
        /// Requests the port configuration from each IO-Link master module of the device. Each
        /// request is its own ungrouped entry under the same ticket.
        /// </summary>
        public void GetIoLinkMasterPortConfigurationRecords(CommunicationTicket ticket, IDevice device)
        {
            var ioLinkMasters = device.Modules.Where(p => p.Category == ModuleCategory.IOLinkMaster).ToList();
            // When the device has exactly two modules and both are IO-Link masters, the first is
            // dropped and only one request is sent. With three modules, two of them masters, both
            // masters are queried.
            if (device.Modules.Count == 2 && ioLinkMasters.Count == 2)
                ioLinkMasters.RemoveAt(0);
            foreach (var ioLinkMaster in ioLinkMasters)
            {
                var parameters = new ReadIoLinkPortConfigurationRequestParameters
                {
                    ProfinetInterface = (IScannerPnInterfaceBase)device,
                    Api = ioLinkMaster.GetApi(),
                    Slot = ioLinkMaster.GetSlotIndex(),
                    Subslot = ioLinkMaster.GetSubslotIndex(),
                    Priority = PacketPriority.PriorityTwo,
                    CommunicationFinished = this.RequestFinished,
                    CommunicationFailure = this.RequestFailure,
                    CommunicationTimedOut = this.RequestTimedout,
                    CommunicationException = this.RequestException
                };

                this.AddRequest(ticket, parameters, Operation.ReadIoLinkMasterPortConfiguration);
            }
        }

        /// <summary>
        /// Reads the base unit record at the module's API, slot and subslot, keeping the module in
        /// the entry for the events.
        /// </summary>
        public void GetModuleBaseUnitRecord(CommunicationTicket ticket, IDevice device, IModule module)
        {
            var parameters = new ReadModuleBaseUnitRequestParameters
            {
                ProfinetInterface = (IScannerPnInterfaceBase)device,
                Api = module.GetApi(),
                Slot = module.GetSlotIndex(),
                Subslot = module.GetSubslotIndex(),
                Priority = PacketPriority.PriorityTwo,
                CommunicationFinished = this.RequestFinished,
                CommunicationFailure = this.RequestFailure,
                CommunicationTimedOut = this.RequestTimedout,
                CommunicationException = this.RequestException
            };

            this.AddRequest(ticket, parameters, Operation.ReadModuleBaseUnit, module);
        }

        /// <summary>
        /// Reads IM0 for one module. forceRefresh is passed on as RefreshEpm and defaults to false.
        /// </summary>
        public void GetModuleImRecord(CommunicationTicket ticket, IDevice device, IModule module, bool forceRefresh = false)
        {
#pragma warning disable 612
            var parameters = new ReadIm0RequestParameters
            {
                ProfinetInterface = (IScannerPnInterfaceBase)device,
                Api = module.GetApi(),
                Slot = module.GetSlotIndex(),
                Subslot = module.GetSubslotIndex(),
                RefreshEpm = forceRefresh,
                Priority = PacketPriority.PriorityTwo,
                CommunicationFinished = this.RequestFinished,
                CommunicationFailure = this.RequestFailure,
                CommunicationTimedOut = this.RequestTimedout,
                CommunicationException = this.RequestException
            };
#pragma warning restore 612

            this.AddRequest(ticket, parameters, Operation.ReadIdentification, module);
        }

        /// <summary>
        /// Walks every module of every device and requests IM0 only where no IM record is stored
        /// yet and the module reports support for one. An empty list, or modules that all have
        /// records, sends nothing and raises no event.
        /// </summary>
        public void GetModuleImRecords(CommunicationTicket ticket, IList<IDevice> devices)
        {
            foreach (var device in devices)
            {
                foreach (var module in device.Modules)
                {
                    if ((module.IMRecord == null) && module.IsImRecordSupported)
                    {
                        var parameters = new ReadIm0RequestParameters
                        {
                            ProfinetInterface = (IScannerPnInterfaceBase)device,
                            Api = module.GetApi(),
                            Slot = module.GetSlotIndex(),
                            Subslot = module.GetSubslotIndex(),
                            Priority = PacketPriority.PriorityTwo,
                            CommunicationFinished = this.RequestFinished,
                            CommunicationFailure = this.RequestFailure,
                            CommunicationTimedOut = this.RequestTimedout,
                            CommunicationException = this.RequestException
                        };

                        // Not grouped, so each module's answer raises its own event under the
                        // shared ticket, with that module attached.
                        this.AddRequest(ticket, parameters, Operation.ReadIdentification, module);
                    }
                }
            }
        }

        /// <summary>
        /// Private helper called only by the four-record GetModuleImRecords overload. It differs
        /// from the IM0 read only in the parameters type, as do the IM2 and IM3 helpers below.
        /// </summary>
        private void GetModuleIm1Record(CommunicationTicket ticket, IDevice device, IModule module)
        {
            var parameters = new ReadIm1RequestParameters
            {
                ProfinetInterface = (IScannerPnInterfaceBase)device,
                Api = module.GetApi(),
                Slot = module.GetSlotIndex(),
                Subslot = module.GetSubslotIndex(),
                Priority = PacketPriority.PriorityTwo,
                CommunicationFinished = this.RequestFinished,
                CommunicationFailure = this.RequestFailure,
                CommunicationTimedOut = this.RequestTimedout,
                CommunicationException = this.RequestException
            };

            this.AddRequest(ticket, parameters, Operation.ReadIdentification, module);
        }

        private void GetModuleIm2Record(CommunicationTicket ticket, IDevice device, IModule module)
        {
            var parameters = new ReadIm2RequestParameters
            {
                ProfinetInterface = (IScannerPnInterfaceBase)device,
                Api = module.GetApi(),
                Slot = module.GetSlotIndex(),
                Subslot = module.GetSubslotIndex(),
                Priority = PacketPriority.PriorityTwo,
                CommunicationFinished = this.RequestFinished,
                CommunicationFailure = this.RequestFailure,
                CommunicationTimedOut = this.RequestTimedout,
                CommunicationException = this.RequestException
            };

            this.AddRequest(ticket, parameters, Operation.ReadIdentification, module);
        }

        private void GetModuleIm3Record(CommunicationTicket ticket, IDevice device, IModule module)
        {
            var parameters = new ReadIm3RequestParameters
            {
                ProfinetInterface = (IScannerPnInterfaceBase)device,
                Api = module.GetApi(),
                Slot = module.GetSlotIndex(),
                Subslot = module.GetSubslotIndex(),
                Priority = PacketPriority.PriorityTwo,
                CommunicationFinished = this.RequestFinished,
                CommunicationFailure = this.RequestFailure,
                CommunicationTimedOut = this.RequestTimedout,
                CommunicationException = this.RequestException
            };

            this.AddRequest(ticket, parameters, Operation.ReadIdentification, module);
        }

        /// <summary>
        /// Send read IM record request (not needed to use anymore because of ReadRealIdentificationDataRequest operation)
        /// </summary>
        /// <param name="ticket"></param>
        /// <param name="device"></param>
        /// <param name="module"></param>
        public void GetModuleImRecords(CommunicationTicket ticket, IDevice device, IModule module)
        {
            // Four independent requests under one ticket, each with its own entry, so one finished
            // or failure event arrives per record, all carrying the same module.
            GetModuleImRecord(ticket, device, module);
            GetModuleIm1Record(ticket, device, module);
            GetModuleIm2Record(ticket, device, module);
            GetModuleIm3Record(ticket, device, module);
        }

        /// <summary>
        /// Opens a generic connection under the given AR UUID, or under the fixed default when it
        /// is null or empty. SendGenericRelease takes the same UUID argument with the same default.
        /// </summary>
        public void SendGenericConnect(CommunicationTicket ticket, IPnInterfaceBase device, string tracePath, double timerInterval = 2000.0, string arUuid = "")
        {
            var myArUuid = (string.IsNullOrEmpty(arUuid)) ? "ffddee11-b010-c020-e010-116655443322" : arUuid;

            var parameters = new ConnectGenericRequestParameters
            {
                ProfinetInterface = (IScannerPnInterfaceBase)device,
                CapturePath = tracePath,
                IsLimitedCapture = true,
                Timeout = (int)timerInterval,
                ArUuid = new Uuid(myArUuid),
                Priority = PacketPriority.PriorityTwo,
                CommunicationFinished = this.RequestFinished,
                CommunicationFailure = this.RequestFailure,
                CommunicationTimedOut = this.RequestTimedout,
                CommunicationException = this.RequestException
            };

            this.AddRequest(ticket, parameters, Operation.ConnectGeneric);
        }

        /// <summary>
        /// Releases under the given AR UUID, falling back to the same fixed default as
        /// SendGenericConnect when it is null or empty.
        /// </summary>
        public void SendGenericRelease(CommunicationTicket ticket, IPnInterfaceBase device, string tracePath, double timerInterval = 2000.0, bool keepTrace = false, string arUuid = "")
        {
            var myArUuid = (string.IsNullOrEmpty(arUuid)) ? "ffddee11-b010-c020-e010-116655443322" : arUuid;

            var parameters = new ReleaseGenericRequestParameters
            {
                ProfinetInterface = (IScannerPnInterfaceBase)device,
                CapturePath = tracePath,
                IsLimitedCapture = true,
                Timeout = (int)timerInterval,
                ArUuid = new Uuid(myArUuid),
                Priority = PacketPriority.PriorityTwo,
                CommunicationFinished = this.RequestFinished,
                CommunicationFailure = this.RequestFailure,
                CommunicationTimedOut = this.RequestTimedout,
                CommunicationException = this.RequestException
            };

            this.AddRequest(ticket, parameters, Operation.ReleaseGeneric);
        }

        public void SetBaseClockTimer(int ms)
        {
        }

        /// <summary>
        /// Generic write to one record index. There is no length argument here, unlike the reads.
        /// keepConnection and waitForFack are forwarded as given, and the same AR UUID default
        /// applies.
        /// </summary>
        public void SetGenericRecord(CommunicationTicket ticket, IPnInterfaceBase device, int api, int slot, int subslot, int index, byte[] recordData, string tracePath,
                bool keepConnection, double timerInterval = 2000.0, bool waitForFack = true, string arUuid = "")
        {
            var myArUuid = (string.IsNullOrEmpty(arUuid)) ? "ffddee11-b010-c020-e010-116655443322" : arUuid;

            var parameters = new WriteGenericRecordRequestParameters
            {
                ProfinetInterface = (IScannerPnInterfaceBase)device,
                Api = (uint)api,
                Slot = (ushort)slot,
                Subslot = (ushort)subslot,
                Index = (ushort)index,
                Data = recordData,
                CapturePath = tracePath,
                IsLimitedCapture = true,
                KeepConnection = keepConnection,
                Timeout = (int)timerInterval,
                WaitForFack = waitForFack,
                ArUuid = new Uuid(myArUuid),
                Priority = PacketPriority.PriorityTwo,
                CommunicationFinished = this.RequestFinished,
                CommunicationFailure = this.RequestFailure,
                CommunicationTimedOut = this.RequestTimedout,
                CommunicationException = this.RequestException
            };

            this.AddRequest(ticket, parameters, Operation.WriteGenericRecord);
        }

        /// <summary>
        /// Record-parameters form of the write. RecordData, KeepConnection and WaitForFack all come
        /// from recordParameters, and only the AR UUID gets a default.
        /// </summary>
        public void SetGenericRecord(CommunicationTicket ticket, IPnInterfaceBase device, IRecordParameters recordParameters, double timerInterval = 2000.0)
        {
            var ar_uuid = (string.IsNullOrEmpty(recordParameters.ArUuid)) ? "ffddee11-b010-c020-e010-116655443322" : recordParameters.ArUuid;

            var parameters = new WriteGenericRecordRequestParameters
            {
                ProfinetInterface = (IScannerPnInterfaceBase)device,
                Api = recordParameters.Api,
                Slot = recordParameters.Slot,
                Subslot = recordParameters.Subslot,
                Index = recordParameters.Index,
                Data = recordParameters.RecordData,
                CapturePath = recordParameters.TracePath,
                IsLimitedCapture = true,
                KeepConnection = recordParameters.KeepConnection,
                Timeout = (int)timerInterval,
                WaitForFack = recordParameters.WaitForFack,
                ArUuid = new Uuid(ar_uuid),
                Priority = PacketPriority.PriorityTwo,
                CommunicationFinished = this.RequestFinished,
                CommunicationFailure = this.RequestFailure,
                CommunicationTimedOut = this.RequestTimedout,
                CommunicationException = this.RequestException
            };

            this.AddRequest(ticket, parameters, Operation.WriteGenericRecord);
        }

        #endregion

        #region Send API Packets

        /// <summary>
        /// Wake-on-LAN goes straight to the Profinet manager: there is no ticket, no table entry
        /// and no callbacks, so none of the four events is raised for it.
        /// </summary>
        public void SendWakeOnLan(string mac)
        {
            this.profinetManager.ProcessRequest(new WakeOnLanRequestParameters
            {
                MacAddress = mac
            });
        }

        /// <summary>
        /// Like the overload above, but it uses a separate parameters type that also carries
        /// customMagicBytes along with the MAC.
        /// </summary>
        public void SendWakeOnLan(string mac, byte[] customMagicBytes)
        {
            this.profinetManager.ProcessRequest(new CustomWakeOnLanRequestParameters
            {
                MacAddress = mac,
                CustomMagicBytes = customMagicBytes
            });
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Registers the request before handing it to the processing manager, so a callback that
        /// arrives during or right after ProcessRequest can find its entry. Reversing the order
        /// would leave such an answer unmatched and the ticket without an event.
        /// </summary>
        private void AddRequest(CommunicationTicket ticket, ICommunicationRequestParameters parameters, Operation operationType = Operation.Unknown, IModule module = null, bool isGrouped = false)
        {
            CommunicationManagerRequestTableEntry entry;

            // Only a grouped request joins an existing entry for its ticket. An ungrouped request,
            // or the first of a group, always creates a new entry, even when the ticket is already
            // in the table.
            if (requestTable.TryGetEntryByTicket(ticket, out entry) && isGrouped)
            {
                entry.AddRequestParameters(parameters);
            }
            else
            {
                entry = new CommunicationManagerRequestTableEntry(ticket, parameters, operationType, module, isGrouped);
                requestTable.Add(entry);
            }

            this.processingManager.ProcessRequest(parameters);
        }

        private void RemoveRequest(CommunicationManagerRequestTableEntry entry)
        {
            // The Contains check turns a second removal of the same entry into a no-op.
            if (requestTable.Contains(entry))
            {
                requestTable.Remove(entry);
            }
        }

        /// <summary>
        /// Success callback from the processing manager. A response whose parameters match no entry
        /// is ignored.
        /// </summary>
        private void RequestFinished(ICommunicationResponse communicationResponse)
        {
            CommunicationManagerRequestTableEntry entry;

            if (requestTable.TryGetEntryByParameters(communicationResponse.Parameters, out entry))
            {
                // Called before RemoveRequestParameters, so handlers of the events raised below
                // already see the updated ports.
                this.ReadPdRecord(communicationResponse, entry.Ticket);
                entry.RemoveRequestParameters(communicationResponse.Parameters);

                // An event is raised only once the entry reports IsProcessed, and it is built from
                // this response alone. Earlier responses of a grouped entry are not reported
                // individually.
                if (entry.IsProcessed == true)
                {
                    var failureType = communicationResponse.GetFailureType();

                    // A completed exchange can still carry a failure. That case goes through the
                    // failure path with the response attached, not through the finished events.
                    if (failureType != FailureType.None)
                    {
                        this.NotifyFailureWithResponse(communicationResponse, entry, failureType);
                    }
                    else
                    {
                        this.NotifyFinished(communicationResponse, entry);
                    }

                    // Dropping the entry here means any later callback with the same parameters
                    // finds nothing and is ignored.
                    this.RemoveRequest(entry);
                }
            }
        }

        /// <summary>
        /// The PD readers fill each PD real data or fibre-optic port answer (every one of a grouped
        /// read) into the device's ports before the ticket's event is raised; an answer with an
        /// error changes nothing.
        /// </summary>
        private void ReadPdRecord(ICommunicationResponse communicationResponse, CommunicationTicket ticket)
        {
            // The as casts turn a non-record request or a non-device interface into null, so such
            // responses return here untouched.
            var parameters = communicationResponse.Parameters as PnioRecordRequestParameters;
            var device = parameters?.ProfinetInterface as IDevice;
            if (device == null || communicationResponse.GetFailureType() != FailureType.None)
            {
                return;
            }

            // Only the PD real data and fibre-optic port reads have readers. Every other request
            // type leaves reader null, and the call below is skipped.
            DeviceRecordReader reader = null;
            if (parameters is ReadPdPortRealDataRequestParameters)
            {
                reader = new DevicePdRealDataReader(device, (int)parameters.Api, parameters.Slot, parameters.Subslot, parameters.Index, ticket);
            }
            else if (parameters is ReadPdPortFoDataRequestParameters)
            {
                reader = new DevicePdPortFoDataRealReader(device, (int)parameters.Api, parameters.Slot, parameters.Subslot, parameters.Index, ticket);
            }

            // The reader gets its own ScannerResponse, separate from the one NotifyFinished builds
            // for the event.
            reader?.Callback(this.CreateScannerResponse(communicationResponse));
        }

        /// <summary>
        /// Same steps as RequestFinished but without a response: the request is removed from its
        /// entry and, once the entry reports IsProcessed, a failure event with FailureType.Protocol
        /// and no Response is raised.
        /// </summary>
        private void RequestFailure(ICommunicationRequestParameters communicationParameters)
        {
            CommunicationManagerRequestTableEntry entry;

            if (requestTable.TryGetEntryByParameters(communicationParameters, out entry))
            {
                entry.RemoveRequestParameters(communicationParameters);

                if (entry.IsProcessed == true)
                {
                    this.NotifyFailure(communicationParameters, entry, FailureType.Protocol);

                    this.RemoveRequest(entry);
                }
            }
        }

        /// <summary>
        /// A timeout is reported with the same FailureType.Protocol as a protocol failure,
        /// following the steps of RequestFailure.
        /// </summary>
        private void RequestTimedout(ICommunicationRequestParameters communicationParameters)
        {
            CommunicationManagerRequestTableEntry entry;

            if (requestTable.TryGetEntryByParameters(communicationParameters, out entry))
            {
                entry.RemoveRequestParameters(communicationParameters);

                if (entry.IsProcessed == true)
                {
                    this.NotifyFailure(communicationParameters, entry, FailureType.Protocol);

                    this.RemoveRequest(entry);
                }
            }
        }

        /// <summary>
        /// The exception object itself is not forwarded. Only its request parameters are used to
        /// find the entry and build the event.
        /// </summary>
        private void RequestException(ICommunicationException communicationException)
        {
            CommunicationManagerRequestTableEntry entry;

            if (requestTable.TryGetEntryByParameters(communicationException.Parameters, out entry))
            {
                entry.RemoveRequestParameters(communicationException.Parameters);

                if (entry.IsProcessed == true)
                {
                    this.NotifyFailure(communicationException.Parameters, entry, FailureType.Protocol);

                    this.RemoveRequest(entry);
                }
            }
        }

        /// <summary>
        /// A success raises ParallelCommunicationFinished and then CommunicationFinished regardless
        /// of the entry's IsParallel flag, so a handler attached to both sees each success twice.
        /// </summary>
        private void NotifyFinished(ICommunicationResponse communicationResponse, CommunicationManagerRequestTableEntry entry)
        {
            var eventArgs = new CommunicationFinishedEventArgs
            {
                Device = (IPnInterfaceBase)communicationResponse.Parameters.ProfinetInterface,
                Module = entry.Module,
                OperationType = entry.Operation,
                Response = this.CreateScannerResponse(communicationResponse),
                Ticket = entry.Ticket
            };

            this.NotifyParallelCommunicationFinished(eventArgs);
            this.NotifyCommunicationFinished(eventArgs);
        }

        /// <summary>
        /// Used when a response exists, so the failure args also carry the exchanged packets and
        /// the capture location.
        /// </summary>
        private void NotifyFailureWithResponse(ICommunicationResponse communicationResponse, CommunicationManagerRequestTableEntry entry, FailureType failureType)
        {
            var eventArgs = new CommunicationFailureEventArgs
            {
                Device = (IPnInterfaceBase)communicationResponse.Parameters.ProfinetInterface,
                Module = entry.Module,
                OperationType = entry.Operation,
                TypeOfFailure = failureType,
                Ticket = entry.Ticket,
                Response = this.CreateScannerResponse(communicationResponse)
            };

            // Failures, unlike successes, go to exactly one event, chosen by the entry's
            // IsParallel flag.
            if (entry.IsParallel == true)
            {
                this.NotifyParallelCommunicationFailure(eventArgs);
            }
            else
            {
                this.NotifyCommunicationFailure(eventArgs);
            }
        }

        /// <summary>
        /// Builds failure args from the request parameters alone. Response stays unset because no
        /// answer is available.
        /// </summary>
        private void NotifyFailure(ICommunicationRequestParameters communicationParameters, CommunicationManagerRequestTableEntry entry, FailureType failureType)
        {
            var eventArgs = new CommunicationFailureEventArgs
            {
                Device = (IPnInterfaceBase)communicationParameters.ProfinetInterface,
                Module = entry.Module,
                OperationType = entry.Operation,
                TypeOfFailure = failureType,
                Ticket = entry.Ticket
            };

            if (entry.IsParallel == true)
            {
                this.NotifyParallelCommunicationFailure(eventArgs);
            }
            else
            {
                this.NotifyCommunicationFailure(eventArgs);
            }
        }

        private void NotifyCommunicationFinished(CommunicationFinishedEventArgs args)
        {
            // The null-conditional invoke skips raising when no handler is attached. The three
            // helpers below work the same way.
            CommunicationFinished?.Invoke(this, args);
        }

        private void NotifyCommunicationFailure(CommunicationFailureEventArgs args)
        {
            CommunicationFailure?.Invoke(this, args);
        }

        private void NotifyParallelCommunicationFinished(CommunicationFinishedEventArgs args)
        {
            ParallelCommunicationFinished?.Invoke(this, args);
        }

        private void NotifyParallelCommunicationFailure(CommunicationFailureEventArgs args)
        {
            ParallelCommunicationFailure?.Invoke(this, args);
        }

        #endregion

        #region Converter

        /// <summary>
        /// Flattens the raw exchange into a ScannerResponse: the packet of every request and every
        /// response, in the order the response lists them, plus the capture index and path.
        /// Response and its CaptureData must be non-null, or this throws NullReferenceException.
        /// </summary>
        public ScannerResponse CreateScannerResponse(ICommunicationResponse response)
        {
            var scannerResponse = new ScannerResponse();
            scannerResponse.RequestPackets.AddRangeToList(response.Response.Requests.Select(p => p.Packet));
            scannerResponse.ResponsePackets.AddRangeToList(response.Response.Responses.Select(p => p.Packet));

            scannerResponse.TracePacketIndex = response.Response.CaptureData.CaptureIndex;
            scannerResponse.TracePath = response.Response.CaptureData.CapturePath;
            return scannerResponse;
        }

        #endregion

        #region Fields

        /// <summary>
        /// CommunicationFinished is raised for every completed request. CommunicationFailure is
        /// raised only for entries not flagged IsParallel.
        /// </summary>
        public event EventHandler<CommunicationFailureEventArgs> CommunicationFailure;
        public event EventHandler<CommunicationFinishedEventArgs> CommunicationFinished;

        /// <summary>
        /// ParallelCommunicationFinished is raised on every success and for an empty AR data batch.
        /// ParallelCommunicationFailure is raised only for entries flagged IsParallel.
        /// </summary>
        public event EventHandler<CommunicationFailureEventArgs> ParallelCommunicationFailure;
        public event EventHandler<CommunicationFinishedEventArgs> ParallelCommunicationFinished;

        private INetworkCoreManager networkCoreManager;
        private IProcessingManager processingManager;
        private IProfinetManager profinetManager;

        /// <summary>
        /// Shared by the request builders, which add entries, and by the callbacks, which update
        /// and remove them.
        /// </summary>
        private CommunicationManagerRequestTable requestTable;
        #endregion
    }
}
