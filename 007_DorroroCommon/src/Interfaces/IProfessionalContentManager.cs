using Dorroro.Domain;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Checks availablity of Profinet Professional features.
    /// </summary>
    public interface IProfessionalContentManager
    {
        /// <summary>
        /// Checks whether the module is available based on current license.
        /// </summary>
        /// <param name="moduleName">The name of the module to check.</param>
        /// <returns>True, if the module is available.</returns>
        bool CanNavigateToModule(string moduleName);
    }
}
