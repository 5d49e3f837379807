/*
 * Lets a Prism region be cleared of every view except those of one type, and later have a saved
 * set of views put back.
 */
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorroro.Gui.Modules.Settings.ViewModels
{
    public static class RegionManagerExtensions
    {
        /// <summary>
        /// Only views whose exact runtime type differs from ignoredType are kept aside, so
        /// subclasses of that type are removed too. The views are gathered first and removed
        /// afterwards, so region.Views is not changed while it is being enumerated.
        /// </summary>
        public static IEnumerable<object> RemoveDisplayedViews(this IRegionManager regionManager, string regionName, Type ignoredType)
        {
            IRegion region = regionManager.Regions[regionName];
            List<object> storedViews = new List<object>();
            foreach (var view in region.Views)
            {
                if (view.GetType() != ignoredType)
                {
                    storedViews.Add(view);
                }
            }
            foreach (var v in storedViews)
            {
                region.Remove(v);
            }
            return storedViews;
        }

        public static void RestoreViews(this IRegionManager regionManager, string regionName, IEnumerable<object> storedViews)
        {
            // ToList takes a snapshot before anything is removed. Every current view is removed,
            // then the stored views are added in their saved order.
            foreach(var view in regionManager.Regions[regionName].Views.ToList())
            {
                regionManager.Regions[regionName].Remove(view);
            }
            foreach(var view in storedViews)
            {
                regionManager.Regions[regionName].Add(view);
            }
        }
    }
}
