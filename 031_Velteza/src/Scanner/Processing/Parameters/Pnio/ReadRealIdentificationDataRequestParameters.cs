namespace Velteza.Scanner.Processing.Parameters.Pnio
{
    /// <summary>
    /// Reads the RealIdentificationData record (0xF000): the modules and submodules plugged.
    /// </summary>
    public class ReadRealIdentificationDataRequestParameters : PnioRecordRequestParameters
    {
        public ReadRealIdentificationDataRequestParameters()
        {
            this.Index = 0xF000;
        }
    }
}
