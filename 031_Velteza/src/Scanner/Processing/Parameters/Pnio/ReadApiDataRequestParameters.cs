namespace Velteza.Scanner.Processing.Parameters.Pnio
{
    /// <summary>
    /// Reads the APIData record (0xF821): the application process identifiers of the device.
    /// </summary>
    public class ReadApiDataRequestParameters : PnioRecordRequestParameters
    {
        public ReadApiDataRequestParameters()
        {
            this.Index = 0xF821;
        }
    }
}
