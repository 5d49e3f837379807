// Small stand-in replacement of the Prism library, written for this project.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Prism.Regions
{
    /// <summary>
    /// Makes a region for a kind of host control and keeps the control showing the region's views.
    /// </summary>
    public interface IRegionAdapter
    {
        IRegion Initialize(object regionTarget, string regionName);
    }

    /// <summary>
    /// Which adapter serves which host control type; a control takes the mapping of its nearest base type.
    /// </summary>
    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, IRegionAdapter> mappings = new Dictionary<Type, IRegionAdapter>();

        public void RegisterMapping(Type controlType, IRegionAdapter adapter)
        {
            mappings[controlType] = adapter ?? throw new ArgumentNullException(nameof(adapter));
        }

        public IRegionAdapter GetMapping(Type controlType)
        {
            for (var type = controlType; type != null; type = type.BaseType)
            {
                if (mappings.TryGetValue(type, out var adapter))
                {
                    return adapter;
                }
            }

            throw new KeyNotFoundException($"No region adapter is registered for the type {controlType}.");
        }

        /// <summary>
        /// Adds the mappings for Selector, ItemsControl and ContentControl hosts.
        /// </summary>
        internal RegionAdapterMappings RegisterDefaults()
        {
            RegisterMapping(typeof(Selector), new SelectorRegionAdapter());
            RegisterMapping(typeof(ItemsControl), new ItemsControlRegionAdapter());
            RegisterMapping(typeof(ContentControl), new ContentControlRegionAdapter());
            return this;
        }
    }

    /// <summary>
    /// A ContentControl shows the one active view; a view added while none is active becomes active.
    /// </summary>
    public class ContentControlRegionAdapter : IRegionAdapter
    {
        public IRegion Initialize(object regionTarget, string regionName)
        {
            var host = (ContentControl)regionTarget;
            var region = new Region(regionName, true);
            ((INotifyCollectionChanged)region.ActiveViews).CollectionChanged += (s, e) => host.Content = region.ActiveViews.FirstOrDefault();
            ((INotifyCollectionChanged)region.Views).CollectionChanged += (s, e) =>
            {
                if (region.ActiveViews.Count == 0 && region.Views.Count > 0)
                {
                    region.Activate(region.Views[0]);
                }
            };
            return region;
        }
    }

    /// <summary>
    /// An ItemsControl shows all views of the region, in their order.
    /// </summary>
    public class ItemsControlRegionAdapter : IRegionAdapter
    {
        public IRegion Initialize(object regionTarget, string regionName)
        {
            var region = new Region(regionName, false);
            ((ItemsControl)regionTarget).ItemsSource = region.Views;
            return region;
        }
    }

    /// <summary>
    /// A Selector shows all views and selects the active one; selecting an item activates it.
    /// </summary>
    public class SelectorRegionAdapter : IRegionAdapter
    {
        public IRegion Initialize(object regionTarget, string regionName)
        {
            var host = (Selector)regionTarget;
            var region = new Region(regionName, true);
            host.ItemsSource = region.Views;
            ((INotifyCollectionChanged)region.ActiveViews).CollectionChanged += (s, e) => host.SelectedItem = region.ActiveViews.FirstOrDefault();
            host.SelectionChanged += (s, e) =>
            {
                if (host.SelectedItem != null && region.Views.Contains(host.SelectedItem))
                {
                    region.Activate(host.SelectedItem);
                }
            };
            return region;
        }
    }
}
