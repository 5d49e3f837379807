// Small stand-in replacement of the Prism library, written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Prism.Ioc;
using Prism.Unity;

namespace Prism.Regions
{
    /// <summary>
    /// A view or view model (the view's DataContext) that takes part in navigation.
    /// </summary>
    public interface INavigationAware
    {
        /// <summary>
        /// Whether this existing instance can show the navigation target, instead of a new one.
        /// </summary>
        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedTo(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    /// <summary>
    /// Named values passed with a navigation, also read from the query of the target ("View?key=value").
    /// </summary>
    public class NavigationParameters : Dictionary<string, object>
    {
        public NavigationParameters()
        {
        }

        public NavigationParameters(string query)
        {
            foreach (var pair in (query ?? string.Empty).TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                this[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty;
            }
        }
    }

    public class NavigationContext
    {
        public NavigationContext(IRegionNavigationService navigationService, Uri uri, NavigationParameters parameters)
        {
            NavigationService = navigationService;
            Uri = uri;
            Parameters = parameters ?? new NavigationParameters();
        }

        public IRegionNavigationService NavigationService { get; }

        public Uri Uri { get; }

        public NavigationParameters Parameters { get; }
    }

    public class NavigationResult
    {
        public NavigationResult(NavigationContext context, bool? result)
        {
            Context = context;
            Result = result;
        }

        public NavigationResult(NavigationContext context, Exception error)
            : this(context, false)
        {
            Error = error;
        }

        public NavigationContext Context { get; }

        /// <summary>
        /// True when the navigation succeeded.
        /// </summary>
        public bool? Result { get; }

        public Exception Error { get; }
    }

    public class RegionNavigationFailedEventArgs : EventArgs
    {
        public RegionNavigationFailedEventArgs(NavigationContext navigationContext, Exception error)
        {
            NavigationContext = navigationContext;
            Error = error;
        }

        public NavigationContext NavigationContext { get; }

        public Exception Error { get; }

        public Uri Uri => NavigationContext?.Uri;
    }

    /// <summary>
    /// Navigates one region: shows the view registered in the container under the target's name.
    /// </summary>
    public interface IRegionNavigationService
    {
        IRegion Region { get; }

        IRegionNavigationJournal Journal { get; }

        event EventHandler<RegionNavigationFailedEventArgs> NavigationFailed;

        void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters);
    }

    /// <summary>
    /// The navigations of a region, to go back to the one before.
    /// </summary>
    public interface IRegionNavigationJournal
    {
        bool CanGoBack { get; }

        void GoBack();
    }

    public class RegionNavigationService : IRegionNavigationService
    {
        private readonly RegionNavigationJournal journal;

        public RegionNavigationService(IRegion region)
        {
            Region = region;
            journal = new RegionNavigationJournal(this);
        }

        public event EventHandler<RegionNavigationFailedEventArgs> NavigationFailed;

        public IRegion Region { get; }

        public IRegionNavigationJournal Journal => journal;

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters)
        {
            Navigate(target, navigationCallback, navigationParameters, true);
        }

        /// <summary>
        /// The active views are told they are left; an existing view of the target that accepts the
        /// navigation is reused, else a new one is resolved from the container; it is activated, recorded
        /// in the journal (unless <paramref name="record"/> is false) and told it is navigated to.
        /// A failure is reported to the callback and by <see cref="NavigationFailed"/>.
        /// </summary>
        internal void Navigate(Uri target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters, bool record)
        {
            var parameters = new NavigationParameters(GetQuery(target));
            foreach (var parameter in navigationParameters ?? new NavigationParameters())
            {
                parameters[parameter.Key] = parameter.Value;
            }

            var context = new NavigationContext(this, target, parameters);
            object view;
            try
            {
                foreach (var activeView in Region.ActiveViews.ToList())
                {
                    ForEachNavigationAware(activeView, n => n.OnNavigatedFrom(context));
                }

                view = FindOrCreateView(context);
                if (!Region.Views.Contains(view))
                {
                    Region.Add(view);
                }

                Region.Activate(view);
                if (record)
                {
                    journal.Record(target, navigationParameters);
                }

                ForEachNavigationAware(view, n => n.OnNavigatedTo(context));
            }
            catch (Exception ex)
            {
                navigationCallback?.Invoke(new NavigationResult(context, ex));
                NavigationFailed?.Invoke(this, new RegionNavigationFailedEventArgs(context, ex));
                return;
            }

            navigationCallback?.Invoke(new NavigationResult(context, true));
        }

        private object FindOrCreateView(NavigationContext context)
        {
            var name = GetTargetName(context.Uri);
            var container = ContainerLocator.Container ?? throw new InvalidOperationException("No container is set in ContainerLocator.");
            var registeredType = (container as UnityContainerExtension)?.GetRegisteredType(typeof(object), name);

            foreach (var candidate in Region.Views.Where(v => v.GetType() == registeredType || v.GetType().Name == name || v.GetType().FullName == name).ToList())
            {
                var accepts = true;
                ForEachNavigationAware(candidate, n => accepts &= n.IsNavigationTarget(context));
                if (accepts)
                {
                    return candidate;
                }
            }

            if (!container.IsRegistered(typeof(object), name))
            {
                throw new InvalidOperationException($"No view is registered under the name \"{name}\" to navigate the region {Region.Name} to.");
            }

            return container.Resolve(typeof(object), name);
        }

        /// <summary>
        /// Calls <paramref name="action"/> on the view and on its DataContext where they take part in navigation.
        /// </summary>
        private static void ForEachNavigationAware(object view, Action<INavigationAware> action)
        {
            if (view is INavigationAware viewAware)
            {
                action(viewAware);
            }

            if ((view as FrameworkElement)?.DataContext is INavigationAware dataContextAware && !ReferenceEquals(dataContextAware, view))
            {
                action(dataContextAware);
            }
        }

        private static string GetTargetName(Uri uri)
        {
            var text = uri.IsAbsoluteUri ? uri.AbsolutePath.TrimStart('/') : uri.OriginalString;
            var queryStart = text.IndexOf('?');
            return queryStart < 0 ? text : text.Substring(0, queryStart);
        }

        private static string GetQuery(Uri uri)
        {
            if (uri.IsAbsoluteUri)
            {
                return uri.Query;
            }

            var queryStart = uri.OriginalString.IndexOf('?');
            return queryStart < 0 ? string.Empty : uri.OriginalString.Substring(queryStart);
        }
    }

    public class RegionNavigationJournal : IRegionNavigationJournal
    {
        private readonly RegionNavigationService navigationService;
        private readonly Stack<KeyValuePair<Uri, NavigationParameters>> backStack = new Stack<KeyValuePair<Uri, NavigationParameters>>();
        private KeyValuePair<Uri, NavigationParameters>? current;

        internal RegionNavigationJournal(RegionNavigationService navigationService)
        {
            this.navigationService = navigationService;
        }

        public bool CanGoBack => backStack.Count > 0;

        /// <summary>
        /// Navigates the region to the entry before the current one; nothing happens when there is none.
        /// </summary>
        public void GoBack()
        {
            if (!CanGoBack)
            {
                return;
            }

            var entry = backStack.Peek();
            navigationService.Navigate(entry.Key, result =>
            {
                if (result.Result == true)
                {
                    backStack.Pop();
                    current = entry;
                }
            }, entry.Value, false);
        }

        internal void Record(Uri target, NavigationParameters parameters)
        {
            if (current.HasValue)
            {
                backStack.Push(current.Value);
            }

            current = new KeyValuePair<Uri, NavigationParameters>(target, parameters);
        }
    }
}
