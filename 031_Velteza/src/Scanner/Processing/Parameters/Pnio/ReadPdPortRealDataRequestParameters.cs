namespace Velteza.Scanner.Processing.Parameters.Pnio
{
    /// <summary>
    /// Reads the PDRealData record (0xF841): the interface and its ports with their neighbours.
    /// </summary>
    public class ReadPdPortRealDataRequestParameters : PnioRecordRequestParameters
    {
        public ReadPdPortRealDataRequestParameters()
        {
            this.Index = 0xF841;
        }
    }
}
