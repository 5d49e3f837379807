namespace Velteza.Scanner.Processing.Parameters.Pnio
{
    /// <summary>
    /// Reads I&amp;M3 (0xAFF3): descriptor.
    /// </summary>
    public class ReadIm3RequestParameters : PnioRecordRequestParameters
    {
        public ReadIm3RequestParameters()
        {
            this.Index = 0xAFF3;
        }
    }
}
