/*
 * Lists manual scanner commands without parameters, from identifying devices through reading
 * modules, plus an idle command, a slower-communication switch and reading a capture file by path.
 */
namespace Dorroro.Scanner.Interfaces {
    public interface IManualScanner {
        void IdentifyDevices();
        void AssignDeviceParams();
        void UpdateDscTable();
        void ReadEpm();
        void IdentifyControllers();
        void ReadPdRealData();
        void ReadTopology();
        void ReadDetails();
        void ReadImRecords();
        void ReadModules();
        void Idle();
        void SetCommunicationPhase(bool isSlower);
        void ReadCaptureFile(string filePath);
    }
}
