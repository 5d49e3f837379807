namespace Dorroro.IoCheckerApplication.OmsScanner
{
    /// <summary>
    /// Reads the locally plugged modules of the controllers in the online topology.
    /// </summary>
    public interface ICentralIoScannerManager
    {
        void ReadCentralIoModules();
    }
}
