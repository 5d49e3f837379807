namespace Velteza.Scanner.Processing.Parameters.Pnio
{
    /// <summary>
    /// Reads I&amp;M2 (0xAFF2): installation date.
    /// </summary>
    public class ReadIm2RequestParameters : PnioRecordRequestParameters
    {
        public ReadIm2RequestParameters()
        {
            this.Index = 0xAFF2;
        }
    }
}
