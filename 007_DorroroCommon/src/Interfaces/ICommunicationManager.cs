namespace Dorroro.Common.Interfaces
{
    using System;
    using System.Collections.Generic;
    using Dorroro.Common.CommunicationManager;
    using Dorroro.Common.Events;
    using Dorroro.Domain;

    /// <summary>
    /// Sends record reads, writes, connects and releases to devices. Each request carries a ticket;
    /// its outcome arrives through the events with that ticket.
    /// </summary>
    public interface ICommunicationManager : IDisposable
    {
        event EventHandler<CommunicationFailureEventArgs> CommunicationFailure;

        event EventHandler<CommunicationFinishedEventArgs> CommunicationFinished;

        /// <summary>
        /// Raised for a request made for several devices at once, when it failed.
        /// </summary>
        event EventHandler<CommunicationFailureEventArgs> ParallelCommunicationFailure;

        /// <summary>
        /// Raised for a request made for several devices at once, when all answered.
        /// </summary>
        event EventHandler<CommunicationFinishedEventArgs> ParallelCommunicationFinished;

        void GetDeviceArDataRecord(CommunicationTicket ticket, IPnInterfaceBase device);

        /// <summary>
        /// Reads the AR data of several devices; one completion covers the whole list.
        /// </summary>
        void GetDeviceArDataRecords(CommunicationTicket ticket, IList<IPnInterfaceBase> devices);

        void GetDeviceDiagnosticBuffer(CommunicationTicket ticket, IDevice device);

        void GetDeviceModulesRecord(CommunicationTicket ticket, IDevice device, IModule module);

        void GetDevicePdPortFoDataRealRecord(CommunicationTicket ticket, IDevice device);

        void GetDevicePdRealDataRecord(CommunicationTicket ticket, IDevice device);

        void GetIoLinkMasterPortConfigurationRecords(CommunicationTicket ticket, IDevice device);

        void GetModuleBaseUnitRecord(CommunicationTicket ticket, IDevice device, IModule module);

        void GetModuleImRecord(CommunicationTicket ticket, IDevice device, IModule module, bool forceRefresh = false);

        void GetModuleImRecords(CommunicationTicket ticket, IDevice device, IModule module);

        /// <summary>
        /// Reads a record without an AR, addressed as the parameters say.
        /// </summary>
        void GetGenericImplicitRecord(CommunicationTicket ticket, IPnInterfaceBase device, IRecordParameters recordParameters, double timerInterval = 2000.0);

        /// <summary>
        /// Reads a record without an AR at api, slot, subslot and index; a length of 0 reads up to
        /// 0x8000 bytes.
        /// </summary>
        void GetGenericImplicitRecord(CommunicationTicket ticket, IPnInterfaceBase device, int api, int slot, int subslot, int index, string tracePath, int length = 0, double timerInterval = 2000.0);

        void GetGenericRecord(CommunicationTicket ticket, IPnInterfaceBase device, int api, int slot, int subSlotNumber, int index, string tracePath, bool keepConnection,
            int length = 0, double timerInterval = 2000.0, string arUuid = "");

        /// <summary>
        /// Writes a record; keepConnection leaves the AR open for the next request.
        /// </summary>
        void SetGenericRecord(CommunicationTicket ticket, IPnInterfaceBase device, int api, int slot, int subSlotNumber, int index, byte[] recordData, string tracePath,
            bool keepConnection = false, double timerInterval = 2000.0, bool waitForFack = true, string arUuid = "");

        /// <summary>
        /// Releases the AR that earlier requests kept open.
        /// </summary>
        void SendGenericRelease(CommunicationTicket ticket, IPnInterfaceBase device, string tracePath = "", double timerInterval = 2000.0, bool keepTrace = false, string arUuid = "");
    }
}
