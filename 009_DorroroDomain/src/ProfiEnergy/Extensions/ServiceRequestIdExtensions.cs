/*
 * Turns a PeServiceRequestId into display text taken from the Resources class. GetName checks the
 * flags in a fixed order and returns the first match, so if several flags are set, the earliest in
 * the chain wins. Known services map to a plain resource string, while reserved and
 * manufacturer-specific ids pass the byte Value to string.Format. ServiceRequestIds.ToString uses
 * it to list a whole collection.
 */
using Dorroro.Domain.Properties;

namespace Dorroro.Domain.ProfiEnergy.Extensions
{
    public static class ServiceRequestIdExtensions
    {
        /// <summary>
        /// Uses the same ordering as PeServiceRequestId.GetXmlName, which returns fixed English
        /// text for the XML Name attribute; keep both chains in step when adding a service.
        /// </summary>
        public static string GetName(this PeServiceRequestId id)
        {
            if (id.IsStartPause)
            {
                return Resources.NT_DorroroDomain_Profienergy_ServiceRequest_StartPause;
            }
            else if (id.IsEndPause)
            {
                return Resources.NT_DorroroDomain_Profienergy_ServiceRequest_EndPause;
            }
            else if (id.IsQueryModes)
            {
                return Resources.NT_DorroroDomain_Profienergy_ServiceRequest_QueryModes;
            }
            else if (id.IsPemStatus)
            {
                return Resources.NT_DorroroDomain_Profienergy_ServiceRequest_PemStatus;
            }
            else if (id.IsPeIdentify)
            {
                return Resources.NT_DorroroDomain_Profienergy_ServiceRequest_PeIdentify;
            }
            else if (id.IsQueryVersion)
            {
                return Resources.NT_DorroroDomain_Profienergy_ServiceRequest_QueryVersion;
            }
            else if (id.IsQueryAttributes)
            {
                return Resources.NT_DorroroDomain_Profienergy_ServiceRequest_QueryAttributes;
            }
            else if (id.IsQueryMeasurement)
            {
                return Resources.NT_DorroroDomain_Profienergy_ServiceRequest_QueryMeasurement;
            }
            else if (id.IsResetEnergyMeters)
            {
                return Resources.NT_DorroroDomain_Profienergy_ServiceRequest_ResetEnergyMeters;
            }
            else if (id.IsSetMeters)
            {
                return Resources.NT_DorroroDomain_Profienergy_ServiceRequest_SetMeters;
            }
            else if (id.IsInfoSleepModeWol)
            {
                return Resources.NT_DorroroDomain_Profienergy_ServiceRequest_InfoSleepModeWol;
            }
            else if (id.IsGoSleepModeWol)
            {
                return Resources.NT_DorroroDomain_Profienergy_ServiceRequest_GoSleepModeWol;
            }
            else if (id.IsReserved)
            {
                // The resource text is the format string and Value its only argument, so the
                // resource decides how the number is shown.
                return string.Format(Resources.NT_DorroroDomain_Profienergy_ServiceRequest_Unknown, id.Value);
            }
            else if (id.IsManufacturerSpecific)
            {
                return string.Format(Resources.NT_DorroroDomain_Profienergy_ServiceRequest_ManufacturerSpecific, id.Value);
            }
            else
            {
                // Reached when no flag is set, as for an instance read back from XML, where the
                // flags are not stored.
                return string.Empty;
            }
        }
    }
}
