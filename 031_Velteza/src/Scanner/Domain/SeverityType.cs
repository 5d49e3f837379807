namespace Velteza.Scanner.Domain
{
    /// <summary>
    /// How severe a diagnosis entry is.
    /// </summary>
    public enum SeverityType
    {
        None,
        Error,
        Error01,
        Warning,
        IsFault,
        MaintenanceRequired,
        MaintenanceRequired01,
        MaintenanceRequired02,
        NeedsMaintenanceDemanded
    }
}
