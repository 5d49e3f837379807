namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// Creates the domain objects that the scanner fills.
    /// </summary>
    public interface IScannerDomainFactory
    {
        /// <summary>
        /// The record processor and the rack read call these for each object they attach. Each call
        /// is therefore expected to give a new object that is not yet attached anywhere.
        /// </summary>
        IScannerTopology CreateTopology();

        IScannerDevice CreateDevice();

        IScannerInterface CreateInterface();

        IScannerPort CreatePort();

        IScannerRemotePoint CreateRemotePoint();

        IScannerModule CreateModule();

        IScannerSubmodule CreateSubmodule();

        IScannerDiagnosticEntry CreateDiagnosticEntry();

        IScannerApiEntry CreateApiEntry();

        IScannerArConnection CreateArConnection();

        IScannerArData CreateArData();

        IScannerImData CreateImData();

        IScannerImRecordConfiguration CreateImRecordConfiguration();

        IScannerPortStatistic CreatePortStatistic();

        IScannerPortConfiguration CreatePortConfiguration();

        IScannerWirelessData CreateWirelessData();

        IScannerWirelessDataEntry CreateWirelessDataEntry();

        IScannerWirelessDataEntryValue CreateWirelessDataEntryValue();

        IScannerAmInfo CreateAmInfo();

        IScannerAmBlock CreateAmBlock();

        IScannerAmLocation CreateAmLocation();

        IScannerAmDeviceIdentification CreateAmDeviceIdentification();

        IScannerComponent CreateComponent();

        IScannerProfiEnergyData CreateProfiEnergyData();

        IScannerIm5Info CreateIm5Info();

        IScannerIm5Data CreateIm5Data();
    }
}
