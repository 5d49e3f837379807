namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// The ID of a PROFIenergy measurement.
    /// </summary>
    public interface IPeMeasurementIdObject
    {
        ushort Id { get; set; }
    }
}
