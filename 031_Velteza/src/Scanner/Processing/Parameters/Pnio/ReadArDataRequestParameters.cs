namespace Velteza.Scanner.Processing.Parameters.Pnio
{
    /// <summary>
    /// Reads the ARData record (0xF820): the application relations the device has open.
    /// </summary>
    public class ReadArDataRequestParameters : PnioRecordRequestParameters
    {
        public ReadArDataRequestParameters()
        {
            this.Index = 0xF820;
        }
    }
}
