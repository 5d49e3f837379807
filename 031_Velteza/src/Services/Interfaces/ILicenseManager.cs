using Velteza.Common;
using Velteza.Common.Base;
using Velteza.Services.Licensing;

namespace Velteza.Services.Interfaces
{
    /// <summary>
    /// Checks and claims the licence of one product version at the licence service. After a failed
    /// call, ErrorCode, SeverityCode and ErrorText tell why.
    /// </summary>
    public interface ILicenseManager
    {
        /// <summary>
        /// Looks whether a licence for the version is there, without claiming it.
        /// </summary>
        Result PeekLicense(ApplicationVersion version);

        /// <summary>
        /// Claims the licence for the version; the flags ask for a trial licence.
        /// </summary>
        Result GrantAccess(ApplicationVersion version, LicenseFlags flags);

        /// <summary>
        /// True for a licence that expires (trial or limited in time).
        /// </summary>
        bool IsLimited { get; }

        bool IsTrial { get; }

        bool IsDemo { get; }

        /// <summary>
        /// Days until a limited licence expires; 0 or less when it has.
        /// </summary>
        int RemainingDays { get; }

        int ErrorCode { get; }

        int SeverityCode { get; }

        string ErrorText { get; }
    }
}
