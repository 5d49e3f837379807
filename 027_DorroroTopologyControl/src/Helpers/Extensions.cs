/*
 * Finds the vertex collection stored under a device label by scanning the dictionary's keys,
 * rather than hashing, and returns it through an out parameter.
 */
using Dorroro.TopologyControl.CustomGraph;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Dorroro.TopologyControl.Helpers
{
    public static class Extensions
    {
        public static bool TryGetValueBasedOnLabel(this IDictionary<DeviceLabel, ObservableCollection<DorroroVertex>> dict, DeviceLabel deviceLabel, out ObservableCollection<DorroroVertex> outCollection)
        {
            outCollection = null;
            // The keys are compared with ==, so DeviceLabel's == operator decides a match, which
            // is reference equality unless DeviceLabel overloads it.
            var keyExists = dict.Keys.FirstOrDefault(
                k => k == deviceLabel);
            if (keyExists != null)
            {
                outCollection = dict[keyExists];
            }
            // With no matching key, the result is false and outCollection stays null.
            return keyExists != null ? true : false;
        }
    }
}
