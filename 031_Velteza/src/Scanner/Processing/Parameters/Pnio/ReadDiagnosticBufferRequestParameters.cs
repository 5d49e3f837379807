namespace Velteza.Scanner.Processing.Parameters.Pnio
{
    /// <summary>
    /// Reads the diagnosis record of the device (0xF80C): every diagnosis its submodules report.
    /// </summary>
    public class ReadDiagnosticBufferRequestParameters : PnioRecordRequestParameters
    {
        public ReadDiagnosticBufferRequestParameters()
        {
            this.Index = 0xF80C;
        }
    }
}
