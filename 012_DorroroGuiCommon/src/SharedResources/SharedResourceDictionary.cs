namespace Dorroro.Gui.Common.SharedResources
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;

    /// <summary>
    /// Derives from regular resourcedictionary and accepts "Shared Resource Key" string.
    /// It behaves the same way as the original except if the there is already resource
    /// dictionary loaded in memory that has the same "Shared Resource Key" value, it will 
    /// not create new one but use the cached instance.
    /// </summary>
    public class SharedResourceDictionary : ResourceDictionary
    {
        private string sharedSource;

        /// <summary>
        /// Collection of weak references of loaded resource dictionaries
        /// </summary>
        private static Dictionary<string, WeakReference> SharedResources = new Dictionary<string, WeakReference>();

        /// <summary>
        /// This key is used to load resource dictionaries via their location.
        /// It does not impact the resources in the dictionary itself and the name is just
        /// because of how the original ResourceDictionary is implemented with "Source" property 
        /// of type Uri.
        /// This way users have to use Shared Resource Key instead of source.
        /// </summary>
        public string SharedSource
        {
            get
            {
                return sharedSource;
            }
            set
            {
                // Setting an equal value does nothing, so no reload happens. A null value reaches
                // the cache lookup and fails there, because Dictionary rejects null keys.
                if (sharedSource != value)
                {
                    sharedSource = value;
                    SharedSourceChanged();
                }
            }
        }

        /// <summary>
        /// Invokes the resource loading process and caching and adds the "instance" to
        /// collection of resource dictionaries
        /// </summary>
        private void SharedSourceChanged()
        {
            ResourceDictionary res;
            WeakReference weakRef;

            // The cache is static and shared by every instance, so lookup, load and store run
            // under one lock.
            lock (SharedResources)
            {
                weakRef = null;

                if (SharedResources.ContainsKey(sharedSource))
                {
                    weakRef = SharedResources[sharedSource];
                }
                else
                {
                    // If the load below throws, this null entry stays, and the next attempt loads
                    // again.
                    SharedResources.Add(sharedSource, null);
                }

                //if there is no cached instance for this shared source, lets load it
                if (weakRef == null || weakRef.IsAlive == false)
                {
                    // LoadComponent accepts only relative URIs, so SharedSource must be a relative
                    // component path.
                    res = (ResourceDictionary)Application.LoadComponent(new Uri(sharedSource, UriKind.Relative));
                    weakRef = new WeakReference(res);
                }
                else
                {
                    res = (ResourceDictionary)weakRef.Target;
                }

                //cache it
                SharedResources[sharedSource] = weakRef;
            }

            //add the cached or newly created instance 
            //to merged dictionaries
            if (Application.Current != null && ContainsResourceDictionary(Application.Current.Resources, res))
            {
                return;
            }

            MergedDictionaries.Add(res);
        }

        /// <summary>
        /// Searches the resource dictionaries to see if it already contains the current resource dictionary.
        /// </summary>
        /// <param name="scope">The current scope, i.e. any associated merged dictionaries and dictionaries</param>
        /// <param name="rs">The resource dictionary we're trying to add</param>
        /// <returns>True if the resource dictionary is found, false otherwise</returns>
        private bool ContainsResourceDictionary(ResourceDictionary scope, ResourceDictionary rs)
        {
            foreach (ResourceDictionary mergedResource in scope.MergedDictionaries)
            {
                if (mergedResource == rs)
                {
                    return true;
                }

                if (ContainsResourceDictionary(mergedResource, rs))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        ///   Ermittelt, ob das aktuelle Objekt in einer Entwurfsumgebung ist.
        /// </summary>
        public static bool IsInDesignMode
        {
            get
            {
                // Reads the default metadata rather than a value on an element, so the result
                // applies to the whole process.
                var prop = DependencyPropertyDescriptor.FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(DependencyObject));
                return (bool)prop.Metadata.DefaultValue;
            }
        }
    }
}
