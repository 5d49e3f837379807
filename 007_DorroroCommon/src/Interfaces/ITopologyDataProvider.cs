using Velteza.Common.Base;
using Dorroro.Domain;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Import manager to Dorroro format (.cax file format).
    /// </summary>
    public interface ITopologyDataProvider
    {
        /// <summary>
        /// Gets the provider key.
        /// </summary>
        string Key { get; }

        /// <summary>
        /// Gets the translated source naem of the provider.
        /// </summary>
        string TranslatedName { get; }

        /// <summary>
        /// Gets the provider supported extensions.
        /// </summary>
        IList<string> SupportedExtensions { get; }

        /// <summary>
        /// Gets the provider projects list.
        /// </summary>
        ObservableCollection<ProjectInfo> CurrentProjects { get; }

        /// <summary>
        /// Gets the provider recent projects list.
        /// </summary>
        ObservableCollection<ProjectInfo> RecentProjects { get; }

        /// <summary>
        /// Reloads the current projects of this provider.
        /// </summary>
        /// <param name="path">The new path to set.</param>
        void ReloadCurrentProjects(string path);

        /// <summary>
        /// Reads and imports a Dorroro topology from cax file.
        /// </summary>
        /// <param name="path">Path to cax file.</param>
        /// <param name="filterEmptyDevices">Indicator, if all empty ip-interface are to be removed.</param>
        /// <param name="ct">The cancellation Token.</param>
        /// <returns>The Result to a Dorroro topology.</returns>
        Result<Topology> GetTopology(string path, bool filterEmptyDevices, CancellationToken ct);
    }
}
