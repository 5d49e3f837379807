// Small stand-in replacement of the Prism library, written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Prism.Regions
{
    /// <summary>
    /// A named place in the UI that shows views.
    /// </summary>
    public interface IRegion
    {
        string Name { get; }

        /// <summary>
        /// The views of the region, ordered by their <see cref="ViewSortHintAttribute"/>.
        /// </summary>
        ReadOnlyObservableCollection<object> Views { get; }

        ReadOnlyObservableCollection<object> ActiveViews { get; }

        IRegionNavigationService NavigationService { get; }

        void Add(object view);

        void Remove(object view);

        void Activate(object view);
    }

    /// <summary>
    /// A view or view model that says whether it stays in its region once it is no longer active.
    /// </summary>
    public interface IRegionMemberLifetime
    {
        bool KeepAlive { get; }
    }

    /// <summary>
    /// Orders a view among the others of its region: views are sorted by hint, views without one come last.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ViewSortHintAttribute : Attribute
    {
        public ViewSortHintAttribute(string hint)
        {
            Hint = hint;
        }

        public string Hint { get; }
    }

    /// <summary>
    /// A region that shows one active view at a time (content hosts) or all its views (item hosts).
    /// </summary>
    public class Region : IRegion
    {
        private readonly ObservableCollection<object> views = new ObservableCollection<object>();
        private readonly ObservableCollection<object> activeViews = new ObservableCollection<object>();
        private readonly bool singleActive;

        public Region(string name, bool singleActive)
        {
            Name = name;
            this.singleActive = singleActive;
            Views = new ReadOnlyObservableCollection<object>(views);
            ActiveViews = new ReadOnlyObservableCollection<object>(activeViews);
            NavigationService = new RegionNavigationService(this);
        }

        public string Name { get; }

        public ReadOnlyObservableCollection<object> Views { get; }

        public ReadOnlyObservableCollection<object> ActiveViews { get; }

        public IRegionNavigationService NavigationService { get; }

        /// <summary>
        /// Adds a view at the place its sort hint gives; in a region that shows all views it is active at once.
        /// </summary>
        public void Add(object view)
        {
            if (view == null)
            {
                throw new ArgumentNullException(nameof(view));
            }

            if (views.Contains(view))
            {
                throw new InvalidOperationException($"The view is already in the region {Name}.");
            }

            var index = 0;
            while (index < views.Count && CompareHints(views[index], view) <= 0)
            {
                index++;
            }

            views.Insert(index, view);
            if (!singleActive)
            {
                activeViews.Add(view);
            }
        }

        public void Remove(object view)
        {
            activeViews.Remove(view);
            if (!views.Remove(view))
            {
                throw new ArgumentException($"The view is not in the region {Name}.", nameof(view));
            }
        }

        /// <summary>
        /// Makes a view active; in a one-view region the view active before is deactivated and, when it
        /// does not keep alive, removed.
        /// </summary>
        public void Activate(object view)
        {
            if (!views.Contains(view))
            {
                throw new ArgumentException($"The view is not in the region {Name}.", nameof(view));
            }

            if (activeViews.Contains(view))
            {
                return;
            }

            var previousViews = singleActive ? activeViews.ToList() : new List<object>();
            foreach (var previous in previousViews)
            {
                activeViews.Remove(previous);
            }

            // The new view is active before the old ones leave, so the region is never seen empty.
            activeViews.Add(view);
            foreach (var previous in previousViews.Where(p => !KeepAlive(p)))
            {
                views.Remove(previous);
            }
        }

        private static bool KeepAlive(object view)
        {
            var dataContext = (view as FrameworkElement)?.DataContext;
            return (view as IRegionMemberLifetime)?.KeepAlive != false && (dataContext as IRegionMemberLifetime)?.KeepAlive != false;
        }

        private static int CompareHints(object x, object y)
        {
            var xHint = x.GetType().GetCustomAttribute<ViewSortHintAttribute>()?.Hint;
            var yHint = y.GetType().GetCustomAttribute<ViewSortHintAttribute>()?.Hint;
            if (xHint == null || yHint == null)
            {
                return xHint == null ? (yHint == null ? 0 : 1) : -1;
            }

            return string.CompareOrdinal(xHint, yHint);
        }
    }

    /// <summary>
    /// The regions of a region manager, by name.
    /// </summary>
    public interface IRegionCollection : IEnumerable<IRegion>, INotifyCollectionChanged
    {
        IRegion this[string regionName] { get; }

        void Add(IRegion region);

        bool Remove(string regionName);

        bool ContainsRegionWithName(string regionName);
    }

    public class RegionCollection : IRegionCollection
    {
        private readonly List<IRegion> regions = new List<IRegion>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public IRegion this[string regionName]
        {
            get
            {
                return Find(regionName) ?? throw new KeyNotFoundException($"The region manager does not contain the {regionName} region.");
            }
        }

        /// <summary>
        /// Adds a region; a region of the same name, left by a host that was built again, is replaced.
        /// </summary>
        public void Add(IRegion region)
        {
            if (region?.Name == null)
            {
                throw new ArgumentException("A region needs a name.", nameof(region));
            }

            Remove(region.Name);
            regions.Add(region);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, region));
        }

        public bool Remove(string regionName)
        {
            var region = Find(regionName);
            if (region == null)
            {
                return false;
            }

            var index = regions.IndexOf(region);
            regions.RemoveAt(index);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, region, index));
            return true;
        }

        public bool ContainsRegionWithName(string regionName)
        {
            return Find(regionName) != null;
        }

        public IEnumerator<IRegion> GetEnumerator()
        {
            return regions.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private IRegion Find(string regionName)
        {
            return regions.FirstOrDefault(r => r.Name == regionName);
        }
    }
}
