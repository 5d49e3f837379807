// Small stand-in replacement of the Prism library, written for this project.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using Prism.Ioc;

namespace Prism.Regions
{
    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        /// <summary>
        /// Has a view of <paramref name="viewType"/> resolved from the container and added to the region,
        /// now if the region exists, else as soon as it is created.
        /// </summary>
        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);

        void RequestNavigate(string regionName, string source);

        void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback);

        void RequestNavigate(string regionName, Uri source);

        void RequestNavigate(string regionName, Uri source, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters);
    }

    /// <summary>
    /// Keeps the regions of the application. Setting the attached <c>RegionName</c> on a host control
    /// creates a region for it, registered with the region manager of <see cref="ContainerLocator"/>.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        private readonly Dictionary<string, List<Type>> registeredViews = new Dictionary<string, List<Type>>();

        public RegionManager()
        {
            Regions = new RegionCollection();
            Regions.CollectionChanged += OnRegionsChanged;
        }

        public IRegionCollection Regions { get; }

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        public static string GetRegionName(DependencyObject regionTarget)
        {
            return (string)regionTarget.GetValue(RegionNameProperty);
        }

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            if (!registeredViews.TryGetValue(regionName, out var viewTypes))
            {
                registeredViews[regionName] = viewTypes = new List<Type>();
            }

            viewTypes.Add(viewType);
            if (Regions.ContainsRegionWithName(regionName))
            {
                Regions[regionName].Add(CreateView(viewType));
            }

            return this;
        }

        public void RequestNavigate(string regionName, string source)
        {
            RequestNavigate(regionName, source, null);
        }

        public void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback)
        {
            RequestNavigate(regionName, new Uri(source, UriKind.RelativeOrAbsolute), navigationCallback, null);
        }

        public void RequestNavigate(string regionName, Uri source)
        {
            RequestNavigate(regionName, source, null, null);
        }

        /// <summary>
        /// Navigates the named region; when there is no such region the callback gets a failed result.
        /// </summary>
        public void RequestNavigate(string regionName, Uri source, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters)
        {
            if (Regions.ContainsRegionWithName(regionName))
            {
                Regions[regionName].NavigationService.RequestNavigate(source, navigationCallback, navigationParameters);
            }
            else
            {
                var error = new InvalidOperationException($"The region manager does not contain the {regionName} region.");
                navigationCallback?.Invoke(new NavigationResult(new NavigationContext(null, source, navigationParameters), error));
            }
        }

        private static object CreateView(Type viewType)
        {
            var container = ContainerLocator.Container;
            return container != null ? container.Resolve(viewType) : Activator.CreateInstance(viewType);
        }

        private void OnRegionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Add)
            {
                return;
            }

            foreach (IRegion region in e.NewItems)
            {
                if (registeredViews.TryGetValue(region.Name, out var viewTypes))
                {
                    foreach (var viewType in viewTypes.ToArray())
                    {
                        region.Add(CreateView(viewType));
                    }
                }
            }
        }

        /// <summary>
        /// Creates the region of a host control with the adapter mapped to its type. Without a container
        /// that holds a region manager (as in the designer) no region is made.
        /// </summary>
        private static void OnRegionNameChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var regionName = e.NewValue as string;
            var container = ContainerLocator.Container;
            if (string.IsNullOrEmpty(regionName) || container == null || !container.IsRegistered(typeof(IRegionManager))
                || DesignerProperties.GetIsInDesignMode(target))
            {
                return;
            }

            var mappings = container.IsRegistered(typeof(RegionAdapterMappings))
                ? (RegionAdapterMappings)container.Resolve(typeof(RegionAdapterMappings))
                : new RegionAdapterMappings().RegisterDefaults();
            var region = mappings.GetMapping(target.GetType()).Initialize(target, regionName);
            ((IRegionManager)container.Resolve(typeof(IRegionManager))).Regions.Add(region);
        }
    }
}
