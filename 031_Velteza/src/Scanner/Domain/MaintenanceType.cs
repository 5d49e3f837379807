namespace Velteza.Scanner.Domain
{
    /// <summary>
    /// The maintenance state of a diagnosis entry.
    /// </summary>
    public enum MaintenanceType
    {
        Diagnosis,
        Qualified,
        Demanded,
        CheckFunction
    }
}
