/*
 * Collection of modes whose text form lists each mode's localized label on its own line, ordered
 * by mode byte.
 */
namespace Dorroro.Domain.ProfiEnergy
{
    using System;
    using System.Linq;
    using Velteza.PlatformDependent.Collections.SerializableCollections;

    [Serializable]
    public class PeModes : SerializableCollection<PeMode>
    {
        public override string ToString()
        {
            var peModes = this.OrderBy(m => m.Value).Select(m => m.ToString()).ToList();
            // An empty collection yields an empty string.
            return peModes.Aggregate(string.Empty, (c, n) => c + (string.IsNullOrEmpty(c) ? n : "\n" + n));
        }
    }
}
