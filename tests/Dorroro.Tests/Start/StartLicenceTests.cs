using System;
using Dorroro.Core.LicenseManagement;
using Velteza.Common;
using Velteza.Services.Licensing;
using Xunit;

namespace Dorroro.Tests.Start
{
    /// <summary>
    /// The licence manager the bootstrapper registers, over the ALM stand-in: the professional
    /// licence is neither found nor granted, trial included.
    /// </summary>
    public class StartLicenceTests
    {
        [Fact]
        public void ProfessionalLicenceIsNeitherFoundNorGranted()
        {
            var licenseManager = new DorroroLicenseManager().DorroroProfessionalLicenseManager;
            var version = new ApplicationVersion(new Version(1, 0, 0, 0));

            Assert.True(licenseManager.PeekLicense(version).IsFailure);
            Assert.True(licenseManager.GrantAccess(version, LicenseFlags.TrialVersion).IsFailure);
            Assert.True(licenseManager.GrantAccess(version, LicenseFlags.None).IsFailure);
            Assert.False(licenseManager.IsTrial || licenseManager.IsDemo || licenseManager.IsLimited);
            Assert.NotEqual(0, licenseManager.ErrorCode);
        }
    }
}
