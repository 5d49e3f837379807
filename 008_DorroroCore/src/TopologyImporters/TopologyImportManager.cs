using System.Threading;
using Dorroro.Common.Interfaces;
using Dorroro.Core.TopologyImporters.AML;
using Dorroro.Domain;
using Velteza.Common.Base;

namespace Dorroro.Core.TopologyImporters
{
    /// <summary>
    /// Imports topologies from AML (CAx) exports of automation projects.
    /// </summary>
    public class TopologyImportManager : ITopologyImportManager
    {
        private readonly TopologyDataProviders providers;

        public TopologyImportManager(TopologyDataProviders providers)
        {
            this.providers = providers;
        }

        public Result<Topology> GetCAxTopology(string path, bool filterTopology = true)
        {
            var provider = (AmlDataProvider)providers.GetProvider("AmlDataProvider");
            return provider.GetTopology(path, filterTopology, CancellationToken.None);
        }
    }
}
