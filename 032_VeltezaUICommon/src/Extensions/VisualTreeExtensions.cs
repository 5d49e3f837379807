using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Velteza.UI.Common.Extensions
{
    /// <summary>
    /// Searches of the visual tree.
    /// </summary>
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The first descendant of type <typeparamref name="T"/>, searched depth first; null when there is none.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            foreach (var child in parent.FindVisualChildren<T>())
                return child;

            return null;
        }

        /// <summary>
        /// Every descendant of type <typeparamref name="T"/>, depth first.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                yield break;

            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T typed)
                    yield return typed;

                foreach (var descendant in child.FindVisualChildren<T>())
                    yield return descendant;
            }
        }

        /// <summary>
        /// The nearest ancestor of type <typeparamref name="T"/>; null when there is none.
        /// </summary>
        public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject
        {
            var current = child == null ? null : ParentOf(child);
            while (current != null && !(current is T))
                current = ParentOf(current);

            return current as T;
        }

        private static DependencyObject ParentOf(DependencyObject element)
        {
            // Content elements such as runs are not visuals; their parent is the logical one.
            return element is Visual || element is System.Windows.Media.Media3D.Visual3D
                ? VisualTreeHelper.GetParent(element)
                : LogicalTreeHelper.GetParent(element);
        }
    }
}
