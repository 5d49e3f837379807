using Velteza.Services.Interfaces;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Interface of the license manager for dorroro product licenses.
    /// </summary>
    public interface IDorroroLicenseManager
    {
        /// <summary>
        /// Gets the DorroroProfessionalLicenseManager property.
        /// </summary>
        ILicenseManager DorroroProfessionalLicenseManager { get; }
    }
}
