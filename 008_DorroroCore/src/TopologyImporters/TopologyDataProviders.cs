using System.Collections.Generic;
using System.Linq;
using Dorroro.Core.TopologyImporters.AML;
using Dorroro.Core.TopologyImporters.Domain;
using Dorroro.Core.TopologyImporters.TIA;
using Velteza.Services.Interfaces;

namespace Dorroro.Core.TopologyImporters
{
    /// <summary>
    /// The topology providers of the program, found by key.
    /// </summary>
    public class TopologyDataProviders
    {
        /// <summary>
        /// The AML provider and the TIA Portal project provider, which converts with the TIA converters.
        /// </summary>
        public TopologyDataProviders(AmlDataProvider amlDataProvider, IOptionsManagerV2 optionsManager)
        {
            Providers = new List<TopologyDataProvider> { amlDataProvider, new CAxTiaTopologyProvider(new TiaToDorroroConvertersFactory(), optionsManager) };
        }

        public IList<TopologyDataProvider> Providers { get; }

        /// <summary>
        /// The provider of <paramref name="key"/>, or null.
        /// </summary>
        public TopologyDataProvider GetProvider(string key)
        {
            return Providers.FirstOrDefault(p => p.Key == key);
        }
    }
}
