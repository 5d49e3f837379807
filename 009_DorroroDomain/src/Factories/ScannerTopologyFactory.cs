/*
 * Implements the scanner's domain factory by returning new instances of this domain's classes
 * behind the scanner's interfaces. As a result, the objects a scan fills are this domain's own
 * types. Each Create method builds one fresh object per call, and the factory keeps no state
 * between calls. Only the device, interface and topology get IsOnline set to true. The wireless
 * data entry comes with an empty value collection already attached.
 */
namespace Dorroro.Domain.Factories
{
    using Interfaces;
    using ProfiEnergy;
    using Velteza.PlatformDependent.Collections.SerializableCollections;
    using Velteza.Scanner.Domain.Interfaces;

    public class ScannerTopologyFactory : IScannerDomainFactory
    {
        #region -- IScannerDomainFactory methods --

        public IScannerAmBlock CreateAmBlock()
        {
            return new AmBlock();
        }

        public IScannerAmDeviceIdentification CreateAmDeviceIdentification()
        {
            return new AmDeviceIdentification();
        }

        public IScannerAmInfo CreateAmInfo()
        {
            return new AmInfo();
        }

        public IScannerAmLocation CreateAmLocation()
        {
            return new AmLocation();
        }

        public IScannerApiEntry CreateApiEntry()
        {
            return new ApiEntry();
        }

        public IScannerComponent CreateComponent()
        {
            return new Component();
        }

        public IScannerDevice CreateDevice()
        {
            // Setting IsOnline to true marks the device as found by a live scan, as opposed to one
            // loaded from a file. Devices created anywhere other than this factory do not get this
            // flag from it.
            return new Device { IsOnline = true };
        }

        public IScannerImData CreateImData()
        {
            return new IMData();
        }

        public IScannerImRecordConfiguration CreateImRecordConfiguration()
        {
            return new ImRecordConfiguration();
        }

        public IScannerInterface CreateInterface()
        {
            // As with devices, setting IsOnline to true marks the interface as coming from a live
            // scan.
            return new PnInterface { IsOnline = true };
        }

        public IScannerModule CreateModule()
        {
            return new Module();
        }

        public IScannerDiagnosticEntry CreateDiagnosticEntry()
        {
            return new DiagnosticEntry();
        }

        public IScannerPort CreatePort()
        {
            return new Port();
        }

        public IScannerRemotePoint CreateRemotePoint()
        {
            return new RemotePoint();
        }

        public IScannerSubmodule CreateSubmodule()
        {
            return new Submodule();
        }

        public IScannerArConnection CreateArConnection()
        {
            return new ArConnection();
        }

        public IScannerTopology CreateTopology()
        {
            // The topology object is flagged as online in the same way as the devices and
            // interfaces this factory creates.
            return new Topology { IsOnline = true };
        }

        public IScannerPortStatistic CreatePortStatistic()
        {
            return new PortStatistic();
        }

        public IScannerWirelessDataEntry CreateWirelessDataEntry()
        {
            // The collection is created up front, so code that fills the entry can add values to
            // WirelessEntryValues without creating it first.
            return new WirelessDataEntry { WirelessEntryValues = new SerializableCollection<WirelessDataEntryValue>() };
        }

        public IScannerWirelessDataEntryValue CreateWirelessDataEntryValue()
        {
            return new WirelessDataEntryValue();
        }

        public IScannerPortConfiguration CreatePortConfiguration()
        {
            return new PortConfiguration();
        }

        public IScannerWirelessData CreateWirelessData()
        {
            return new WirelessData();
        }

        public IScannerProfiEnergyData CreateProfiEnergyData()
        {
            return new ProfiEnergyData();
        }

        public IScannerArData CreateArData()
        {
            return new ArData();
        }

        public IScannerIm5Info CreateIm5Info()
        {
            return new Im5Info();
        }

        public IScannerIm5Data CreateIm5Data()
        {
            return new Im5Data();
        }

        #endregion
    }
}
