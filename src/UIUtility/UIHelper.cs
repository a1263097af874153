namespace Prometheus.UIUtility
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Media3D;

    /// <summary>
    /// Walks the element tree and reaches elements' own members.
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// Gets the nearest ancestor of type T, or null when there is none.
        /// </summary>
        public static T FindAncestor<T>(DependencyObject element, bool includeSelf = false)
            where T : DependencyObject
        {
            var current = includeSelf ? element : GetParent(element);
            while (current != null && !(current is T))
            {
                current = GetParent(current);
            }

            return (T)current;
        }

        /// <summary>
        /// Whether parent is reached walking up from the element.
        /// </summary>
        public static bool IsImplicitParent(DependencyObject element, DependencyObject parent, bool includeSelf)
        {
            var current = includeSelf ? element : GetParent(element);
            while (current != null && current != parent)
            {
                current = GetParent(current);
            }

            return current != null;
        }

        /// <summary>
        /// The element, then its visual parents up to the root.
        /// </summary>
        public static IEnumerable<DependencyObject> GetVisualAncestorsAndSelf(this DependencyObject element)
        {
            for (var current = element; current != null; current = VisualTreeHelper.GetParent(current))
            {
                yield return current;
            }
        }

        /// <summary>
        /// The property named by the element's DefaultBindingPropertyAttribute, or null.
        /// </summary>
        public static string GetDefaultElementPath(FrameworkElement element)
        {
            var attribute = element.GetType().GetCustomAttributes(typeof(DefaultBindingPropertyAttribute), true)
                .OfType<DefaultBindingPropertyAttribute>().FirstOrDefault();
            return attribute == null ? null : attribute.Name;
        }

        /// <summary>
        /// Calls the element's own public ShowUIError(string) method; false when it has none.
        /// </summary>
        public static bool ShowUIError(this UIElement element, string message)
        {
            var method = element.GetType().GetMethod("ShowUIError", new[] { typeof(string) });
            if (method == null)
            {
                return false;
            }

            method.Invoke(element, new object[] { message });
            return true;
        }

        /// <summary>
        /// The visual parent, or the logical parent where there is no visual one.
        /// </summary>
        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element == null)
            {
                return null;
            }

            var parent = element is Visual || element is Visual3D ? VisualTreeHelper.GetParent(element) : null;
            return parent ?? LogicalTreeHelper.GetParent(element);
        }
    }
}
