namespace Velteza.Scanner.Domain.Interfaces
{
    /// <summary>
    /// A PROFIenergy measurement value read from a device.
    /// </summary>
    public interface IPeMeasurementValue
    {
        ushort Id { get; set; }

        object Value { get; set; }
    }
}
