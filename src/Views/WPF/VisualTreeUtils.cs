using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Ixvira.SmartRevit.Views.WPF
{
    public static class VisualTreeUtils
    {
        /// <summary>
        /// The nearest ancestor of the given type, searching up from the element's parent; null
        /// when there is none. Follows the visual tree, and the logical tree where an element
        /// has no visual parent.
        /// </summary>
        public static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            DependencyObject current = GetParent(element);
            while (current != null)
            {
                T found = current as T;
                if (found != null)
                {
                    return found;
                }
                current = GetParent(current);
            }
            return null;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element == null)
            {
                return null;
            }
            DependencyObject parent = null;
            if (element is Visual || element is Visual3D)
            {
                parent = VisualTreeHelper.GetParent(element);
            }
            if (parent == null)
            {
                parent = LogicalTreeHelper.GetParent(element);
            }
            return parent;
        }
    }
}
