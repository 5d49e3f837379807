namespace Velteza.Scanner.Processing.Parameters.Pnio
{
    /// <summary>
    /// Reads I&amp;M1 (0xAFF1): function and location tag.
    /// </summary>
    public class ReadIm1RequestParameters : PnioRecordRequestParameters
    {
        public ReadIm1RequestParameters()
        {
            this.Index = 0xAFF1;
        }
    }
}
