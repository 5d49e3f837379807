namespace Velteza.Scanner.Domain
{
    /// <summary>
    /// The finer kind of a PROFIenergy measurement value within its category.
    /// </summary>
    public enum ScannerMeasurementSubCategoryEnum
    {
        None = 0,
        ActivePower = 1,
        ReactivePower = 2,
        ActiveEnergy = 3,
        ReactiveEnergy = 4,
        NeutralConductorVoltage = 5,
        PhaseVoltage = 6
    }
}
