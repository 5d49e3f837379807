namespace Velteza.Scanner.Processing.Parameters.Pnio
{
    /// <summary>
    /// Reads the PDPortFODataReal record (0x8060) of a fibre-optic port.
    /// </summary>
    public class ReadPdPortFoDataRequestParameters : PnioRecordRequestParameters
    {
        public ReadPdPortFoDataRequestParameters()
        {
            this.Index = 0x8060;
        }
    }
}
