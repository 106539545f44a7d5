using System.Windows;
using System.Windows.Media;

namespace telrara.Utils
{
    public static class UIHelper
    {
        /// <summary>
        /// The nearest visual ancestor of type T, or null.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = child == null ? null : VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }

        /// <summary>
        /// The first visual descendant of type T with the given name (any name when it is empty),
        /// or null.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null) return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T typed = child as T;
                if (typed != null && (string.IsNullOrEmpty(childName) || (child is FrameworkElement && ((FrameworkElement)child).Name == childName)))
                    return typed;
                T found = FindChild<T>(child, childName);
                if (found != null) return found;
            }
            return null;
        }
    }
}
