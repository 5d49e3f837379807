// Stand-in for the ALM licence manager of one product: no licence manager is present here, so every
// look-up and every claim (full or trial) is refused, and no licence state is ever reported.
using Velteza.Common;
using Velteza.Common.Base;
using Velteza.Services.Interfaces;
using Velteza.Services.Licensing;

namespace Velteza.Services.Alm
{
    /// <summary>
    /// The licences of one product at the licence manager service; this stand-in always refuses.
    /// </summary>
    public class AlmLicenseManager : ILicenseManager
    {
        private const int LicenseManagerNotAvailable = 1;

        private readonly string productName;

        public AlmLicenseManager(string productName)
        {
            this.productName = productName;
        }

        public Result PeekLicense(ApplicationVersion version)
        {
            return Refuse(version);
        }

        public Result GrantAccess(ApplicationVersion version, LicenseFlags flags)
        {
            return Refuse(version);
        }

        public bool IsLimited => false;

        public bool IsTrial => false;

        public bool IsDemo => false;

        public int RemainingDays => 0;

        public int ErrorCode { get; private set; }

        public int SeverityCode { get; private set; }

        public string ErrorText { get; private set; }

        private Result Refuse(ApplicationVersion version)
        {
            ErrorCode = LicenseManagerNotAvailable;
            SeverityCode = LicenseManagerNotAvailable;
            ErrorText = "No licence manager is available for " + productName + " " + version + ".";
            return Result.Fail(ErrorText);
        }
    }
}
