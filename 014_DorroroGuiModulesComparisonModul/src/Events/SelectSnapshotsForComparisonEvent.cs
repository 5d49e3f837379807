using System.Collections.Generic;
using Dorroro.Domain;
using Prism.Events;

namespace Dorroro.Gui.Modules.ComparisonModule.Events
{
    /// <summary>
    /// Chooses the snapshots to compare; the file list takes a pair of two.
    /// </summary>
    public class SelectSnapshotsForComparisonEvent : PubSubEvent<IList<OfflineSnapshot>>
    {
    }
}
