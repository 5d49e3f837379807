namespace Velteza.Gsdml.Domain.Interfaces
{
    /// <summary>
    /// Format of a manufacturer specific (unit) diagnosis.
    /// </summary>
    public interface IGsdmlManufacturerSpecificDiagnosis
    {
        string Name { get; set; }

        string DataType { get; set; }

        uint ByteOffset { get; set; }

        byte BitOffset { get; set; }

        int BitLength { get; set; }
    }
}
