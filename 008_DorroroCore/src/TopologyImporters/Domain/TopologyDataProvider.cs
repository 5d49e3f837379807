using System.Threading;
using Velteza.Common.Base;
using Velteza.Services.Interfaces;

namespace Dorroro.Core.TopologyImporters.Domain
{
    /// <summary>
    /// A source of topologies read from project files, known by its <see cref="Key"/>.
    /// </summary>
    public abstract class TopologyDataProvider
    {
        protected TopologyDataProvider(IOptionsManagerV2 optionsManager)
        {
            OptionsManager = optionsManager;
        }

        /// <summary>
        /// The key the provider is found by.
        /// </summary>
        public string Key { get; protected set; }

        protected IOptionsManagerV2 OptionsManager { get; }

        /// <summary>
        /// Reads the topology of the project file at <paramref name="path"/>.
        /// </summary>
        public abstract Result<Dorroro.Domain.Topology> GetTopology(string path, CancellationToken ct);
    }
}
