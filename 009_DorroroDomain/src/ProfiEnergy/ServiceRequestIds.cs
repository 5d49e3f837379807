using System;
using System.Linq;
using Dorroro.Domain.ProfiEnergy.Extensions;
using Velteza.PlatformDependent.Collections.SerializableCollections;

namespace Dorroro.Domain.ProfiEnergy
{
    /// <summary>
    /// The ordering and display names in ToString come from the localized GetName, not from the
    /// serialized Name attribute.
    /// </summary>
    [Serializable]
    public class ServiceRequestIds : SerializableCollection<PeServiceRequestId>
    {
        public override string ToString()
        {
            // Sorted by request byte and joined with newlines, so an empty collection gives an
            // empty string.
            var names = this.OrderBy(m => m.Value).Select(m => m.GetName()).ToList();
            return names.Aggregate(string.Empty, (c, n) => c + (string.IsNullOrEmpty(c) ? n : "\n" + n));
        }
    }
}
