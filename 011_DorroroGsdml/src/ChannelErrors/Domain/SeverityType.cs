/*
 * Defines numbered severity levels, each with an explicit integer value, where zero means no
 * severity is set.
 */
namespace Dorroro.Gsdml.ChannelErrors.Domain
{
    public enum SeverityType
    {
        /// <summary>
        /// An unassigned enum field defaults to zero, so it reads as NotSet.
        /// </summary>
        NotSet = 0,
        Failure = 1,
        MaintenanceDemanded = 2,
        MaintenanceRequired = 3,
        QualifiedChannelDiagnosis = 4,
        Normal = 5,
        NormalMaintenanceReq = 6,
        MaintenanceReqMaintenanceDmd = 7,
        MaintenanceDmdFailure = 8,
    }
}
