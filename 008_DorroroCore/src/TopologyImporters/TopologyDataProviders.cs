using System.Collections.Generic;
using System.Linq;
using Dorroro.Core.TopologyImporters.AML;
using Dorroro.Core.TopologyImporters.Domain;

namespace Dorroro.Core.TopologyImporters
{
    /// <summary>
    /// The topology providers of the program, found by key.
    /// </summary>
    public class TopologyDataProviders
    {
        public TopologyDataProviders(AmlDataProvider amlDataProvider)
        {
            Providers = new List<TopologyDataProvider> { amlDataProvider };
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
