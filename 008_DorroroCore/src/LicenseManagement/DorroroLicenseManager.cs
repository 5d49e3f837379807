using Dorroro.Common.Interfaces;
using Velteza.Services.Alm;
using Velteza.Services.Interfaces;

namespace Dorroro.Core.LicenseManagement
{
    /// <summary>
    /// License manager for the dorroro product licenses, which the ALM licence manager holds.
    /// </summary>
    public class DorroroLicenseManager : IDorroroLicenseManager
    {
        /// <summary>
        /// Product name of the DORRORO Professional licenses.
        /// </summary>
        private const string DorroroProfessionalProductName = "DORRORO Professional";

        public DorroroLicenseManager()
        {
            DorroroProfessionalLicenseManager = new AlmLicenseManager(DorroroProfessionalProductName);
        }

        /// <inheritdoc />
        public ILicenseManager DorroroProfessionalLicenseManager { get; }
    }
}
