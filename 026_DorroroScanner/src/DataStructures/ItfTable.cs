/*
 * Maps each scanner device to a merged device that gathers several interfaces, and keeps the two
 * in step. An entry finds its interface on the merged device by station name and copies the
 * device's addressing and state into it. That copy happens when the device raises PropertyChanged
 * for selected properties and when ItfTable.Update walks all entries, which also rebuilds the
 * merged device from its best connected interface. Table methods read Entries under
 * CollectionLock, and each entry holds a weak PropertyChanged subscription that Dispose or the
 * finalizer removes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.DataStructures
{
    public class ItfTable : DataTable<ItfTableEntry>
    {
        #region Methods

        public bool TryGetEntry(IScannerDevice device, out ItfTableEntry entry)
        {
            lock (CollectionLock)
            {
                // Compares device objects by reference, unlike EpmTable, which compares MAC and IP
                // values.
                entry = Entries.ToList().FirstOrDefault(p => p.Device == device);
            }

            return entry != null;
        }

        public bool TryGetMergedDeviceEntries(IScannerDevice device, out List<ItfTableEntry> entry)
        {
            lock (CollectionLock)
            {
                // Collects every entry whose MergedDevice is the given object; with no match the
                // list is empty, not null.
                entry = Entries.ToList().Where(p => p.MergedDevice == device).ToList();
            }

            return entry != null;
        }

        public List<ItfTableEntry> FindMergedDevices()
        {
            List<ItfTableEntry> mergedDevices = new List<ItfTableEntry>();
            // Keeps the first entry seen for each distinct MergedDevice, so for entries (d1,M),
            // (d2,M), (d3,N) the result holds the d1 and d3 entries.
            lock (CollectionLock)
            {
                foreach (ItfTableEntry itfEntry in Entries)
                {
                    if (mergedDevices.All(p => p.MergedDevice != itfEntry.MergedDevice))
                    {
                        mergedDevices.Add(itfEntry);
                    }
                }
            }

            return mergedDevices;
        }

        public bool TryGetEntry(IEnumerable<IScannerDevice> devices, out ItfTableEntry entry)
        {
            lock (CollectionLock)
            {
                // Returns the first entry in table order whose device appears anywhere in devices,
                // not the entry for the first device listed.
                entry = Entries.ToList().FirstOrDefault(p => devices.Contains(p.Device));
            }

            return entry != null;
        }

        public void Update()
        {
            lock (CollectionLock)
            {
                foreach (ItfTableEntry mergedDeviceEntry in Entries.ToList()) // Need a copy of the collection
                {
                    mergedDeviceEntry.Update();
                }
            }
        }

        #endregion
    }

    public class ItfTableEntry : DataTableEntry, IDisposable
    {
        #region Fields

        /// <summary>
        /// Cached interface of MergedDevice that stands for Device; cleared whenever MergedDevice
        /// is reassigned.
        /// </summary>
        private IScannerInterface pnInterface;
        private IScannerDevice mergedDevice;

        #endregion

        #region Properties

        public IScannerDevice Device { get; }

        public IScannerInterface PnInterface
        {
            get
            {
                // Re-resolves when nothing is cached or the cached interface has no ports, taking
                // the first merged-device interface whose station name equals the device's; it
                // stays null if none matches, and MergedDevice must be non-null here.
                if (pnInterface == null || !pnInterface.ScannerPorts.Any())
                {
                    pnInterface = MergedDevice.ScannerInterfaces.ToList().FirstOrDefault(p => p.NameOfStation == Device.NameOfStation);
                }

                return pnInterface;
            }
        }

        public IScannerDevice MergedDevice
        {
            get => mergedDevice;
            set
            {
                mergedDevice = value;
                pnInterface = null;
            }
        }

        #endregion

        #region Constructors

        public ItfTableEntry(IScannerDevice device, IScannerDevice mergedDevice)
        {
            Device = device;
            MergedDevice = mergedDevice;

            // A weak subscription keeps the device's event from holding this entry reachable, so
            // the finalizer can still run and unregister it.
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(Device, nameof(INotifyPropertyChanged.PropertyChanged), Device_PropertyChanged);

            UpdatePnInterface();
        }

        ~ItfTableEntry()
        {
            ReleaseEvents();
        }

        #endregion

        #region Methods

        public void Update()
        {
            // The interface is read once up front; if no merged interface carries the device's
            // station name, nothing at all is updated.
            IScannerInterface pnInterf = PnInterface;
            if (pnInterf != null)
            {
                // Order matters: the interface takes the device's values first, so the merged
                // device is then rebuilt from current interface data.
                UpdatePnInterface();
                UpdateMergedDevice();
                MergedDevice.SetControlToPnInterface(pnInterf);
            }
        }

        #region Eventhandling

        private void Device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these five names trigger a sync; other device changes, such as IsLocal, reach
            // the interface only on the next Update.
            switch (e.PropertyName)
            {
                case nameof(IScannerDevice.ChassisId):
                case nameof(IScannerDevice.DeviceName):
                case "IPAddress":
                case nameof(IScannerDevice.NetworkMask):
                case "GatewayIP":
                    UpdatePnInterface();
                    break;
            }
        }

        #endregion

        #region Helpers

        private void UpdatePnInterface()
        {
            // Reading PnInterface here may itself re-resolve the interface by the device's current
            // station name, before NameOfStation is copied below.
            IScannerInterface pnInterf = PnInterface;
            if (pnInterf != null)
            {
                // Each value is written only when it differs, so an unchanged property is never
                // reassigned.
                if (pnInterf.ChassisId != Device.ChassisId)
                {
                    pnInterf.ChassisId = Device.ChassisId;
                }
                if (pnInterf.NameOfStation != Device.NameOfStation)
                {
                    pnInterf.NameOfStation = Device.NameOfStation;
                }
                if (pnInterf.IpAddress != Device.IpAddress)
                {
                    pnInterf.IpAddress = Device.IpAddress;
                }
                if (pnInterf.NetworkMask != Device.NetworkMask)
                {
                    pnInterf.NetworkMask = Device.NetworkMask;
                }
                if (pnInterf.GatewayIp != Device.GatewayIp)
                {
                    pnInterf.GatewayIp = Device.GatewayIp;
                }
                if (pnInterf.DeviceType != Device.DeviceType)
                {
                    pnInterf.DeviceType = Device.DeviceType;
                }
                if (pnInterf.InterfaceState != Device.InterfaceState)
                {
                    pnInterf.InterfaceState = Device.InterfaceState;
                }
                if (pnInterf.IsLocal != Device.IsLocal)
                {
                    pnInterf.IsLocal = Device.IsLocal;
                }
            }
        }

        private void UpdateMergedDevice()
        {
            // Connected interfaces that still have ports are candidates, and one where
            // communication is possible wins; with A connected but not communicating and B
            // connected and communicating, B is chosen.
            IScannerInterface activeInterface = MergedDevice.ScannerInterfaces.FirstOrDefault(p => p.IsConnected() && !p.InterfaceState.HasFlag(ScannerInterfaceState.NoPortsConnected));
            // communicationPossible interfaces are the highest priority.
            IScannerInterface communicationInterface = MergedDevice.ScannerInterfaces.FirstOrDefault(p => p.IsConnected() && p.IsCommunicationPossible() && !p.InterfaceState.HasFlag(ScannerInterfaceState.NoPortsConnected));
            activeInterface = communicationInterface ?? activeInterface;

            IScannerInterface firstInterface = MergedDevice.ScannerInterfaces.FirstOrDefault(); // Fallback on first merged Interface.

            MergedDevice.UpdateDeviceName();

            // With an active interface its addressing, chassis ID, type and state go to the merged
            // device; otherwise only the first interface's station name is taken, and with no
            // interfaces nothing is copied.
            if (activeInterface != null)
            {
                if (MergedDevice.IpAddress != activeInterface.IpAddress)
                {
                    MergedDevice.IpAddress = activeInterface.IpAddress;
                }
                if (MergedDevice.NetworkMask != activeInterface.NetworkMask)
                {
                    MergedDevice.NetworkMask = activeInterface.NetworkMask;
                }
                if (MergedDevice.GatewayIp != activeInterface.GatewayIp)
                {
                    MergedDevice.GatewayIp = activeInterface.GatewayIp;
                }
                if (MergedDevice.ChassisId != activeInterface.ChassisId)
                {
                    MergedDevice.ChassisId = activeInterface.ChassisId;
                }
                if (MergedDevice.DeviceType != activeInterface.DeviceType)
                {
                    MergedDevice.DeviceType = activeInterface.DeviceType;
                }
                if (MergedDevice.InterfaceState != activeInterface.InterfaceState)
                {
                    MergedDevice.InterfaceState = activeInterface.InterfaceState;
                }
            }
            else if (firstInterface != null)
            {
                MergedDevice.NameOfStation = firstInterface.NameOfStation;
            }
        }

        private void ReleaseEvents()
        {
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(Device, nameof(INotifyPropertyChanged.PropertyChanged), Device_PropertyChanged);
        }

        #region IDisposable

        public void Dispose()
        {
            ReleaseEvents();
            // Once the handler has been released explicitly the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }

        #endregion

        #endregion

        #endregion
    }
}
