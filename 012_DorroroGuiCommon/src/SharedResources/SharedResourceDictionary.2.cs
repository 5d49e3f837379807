/*
 * A ResourceDictionary that shares one loaded dictionary per source string among all its
 * instances. The sharing goes through a static map of weak references. Setting SharedSource looks
 * up or loads that dictionary under a lock. It then merges the dictionary into this instance,
 * unless the application's resources already contain it somewhere in their merged tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Dorroro.Gui.Common.SharedResources
{
    public class SharedResourceDictionary : ResourceDictionary
    {
        #region >> Members

        private string sharedSource;

        /// <summary>
        /// Shared by every instance and keyed by the exact source string. Weak references let a
        /// dictionary that is no longer used be collected; the next request for that source then
        /// loads it again.
        /// </summary>
        private static Dictionary<string, WeakReference> SharedResources = new Dictionary<string, WeakReference>();
        #endregion

        #region >> Source

        public string SharedSource
        {
            get => this.sharedSource;
            set
            {
                if (this.sharedSource != value)
                {
                    this.sharedSource = value;
                    // Only a real change of value triggers the lookup and merge; setting the same
                    // string again does nothing.
                    this.SharedSourceChanged();
                }
            }
        }

        #endregion

        #region >> Source Manipulation
        private void SharedSourceChanged()
        {
            ResourceDictionary rs;
            // The lock keeps two instances with the same source on different threads from both
            // adding the key, since Dictionary.Add throws on a duplicate.
            lock (SharedResources)
            {
                // Find the value by source
                WeakReference wr = null;
                if (SharedResources.ContainsKey(this.sharedSource))
                {
                    wr = (WeakReference)SharedResources[this.sharedSource];
                }
                else
                {
                    // Create new index
                    SharedResources.Add(this.sharedSource, null);
                }

                // Check if it is null
                if (wr == null || !wr.IsAlive)
                {
                    // Load it
                    rs = (ResourceDictionary)Application.LoadComponent(new Uri(this.sharedSource, UriKind.Relative));
                    // The null check covers both a new key and its placeholder. IsAlive covers a
                    // dictionary that has already been collected.
                    wr = new WeakReference(rs);
                }
                else
                {
                    // We gat the alive object reference
                    rs = (ResourceDictionary)wr.Target;
                }

                // Setup the reference
                SharedResources[this.sharedSource] = wr;
            }

            // Skip merging if the current application already holds the resources
            if (Application.Current != null && this.ContainsResourceDictionary(Application.Current.Resources, rs))
            {
                return;
            }
            this.MergedDictionaries.Add(rs);
        }

        /// <summary>
        /// Walks MergedDictionaries depth first and compares by reference. For example, an
        /// application whose resources merge A, where A merges rs, returns true at the second
        /// level. The top-level scope itself is never compared.
        /// </summary>
        private bool ContainsResourceDictionary(ResourceDictionary scope, ResourceDictionary rs)
        {
            foreach (ResourceDictionary rscp in scope.MergedDictionaries)
            {
                if (rscp == rs)
                {
                    return true;
                }
                if (this.ContainsResourceDictionary(rscp, rs))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region >> Dependencies

        /// <summary>
        /// Reads the default value registered for DesignerProperties.IsInDesignModeProperty on
        /// DependencyObject, rather than any element's own value, so it needs no instance.
        /// </summary>
        public static bool IsInDesignMode
        {
            get
            {
                var prop = DependencyPropertyDescriptor.FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(DependencyObject));
                return (bool)prop.Metadata.DefaultValue;
            }
        }
        #endregion
    }
}
