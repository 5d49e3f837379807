namespace Velteza.Scanner.Processing.Parameters.Pnio
{
    /// <summary>
    /// Reads the port configuration list of an IO-Link master (0xB100, beside the port status
    /// records at 0xB200 plus the port number): mode, vendor id and device id of each port.
    /// </summary>
    public class ReadIoLinkPortConfigurationRequestParameters : PnioRecordRequestParameters
    {
        public const ushort PortConfigurationIndex = 0xB100;

        public ReadIoLinkPortConfigurationRequestParameters()
        {
            this.Index = PortConfigurationIndex;
        }
    }
}
