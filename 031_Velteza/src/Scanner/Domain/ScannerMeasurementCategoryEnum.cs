namespace Velteza.Scanner.Domain
{
    /// <summary>
    /// The kind of quantity a PROFIenergy measurement value holds.
    /// </summary>
    public enum ScannerMeasurementCategoryEnum
    {
        Unknown = 0,
        Power = 1,
        Energy = 2,
        Voltage = 3,
        Current = 4,
        PowerFactor = 5
    }
}
