namespace Velteza.Scanner.Processing.Parameters.Pnio
{
    /// <summary>
    /// Reads the base unit record of a module (manufacturer-specific index 0x0001): its first
    /// byte is 1 when the module sits on a white base unit.
    /// </summary>
    public class ReadModuleBaseUnitRequestParameters : PnioRecordRequestParameters
    {
        public ReadModuleBaseUnitRequestParameters()
        {
            this.Index = 0x0001;
        }
    }
}
