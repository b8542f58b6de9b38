// Stand-in for the visual tree helpers of GongSolutions.Wpf.DragDrop.Utilities (gong-wpf-dragdrop).
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace GongSolutions.Wpf.DragDrop.Utilities
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The element itself or its nearest ancestor of type <typeparamref name="T"/>, or null.
        /// </summary>
        public static T GetVisualAncestor<T>(this DependencyObject d) where T : class
        {
            var item = d;
            while (item != null)
            {
                if (item is T found)
                {
                    return found;
                }

                item = item is Visual || item is Visual3D ? VisualTreeHelper.GetParent(item) : LogicalTreeHelper.GetParent(item);
            }

            return null;
        }

        /// <summary>
        /// The element itself or the nearest element of type <typeparamref name="T"/> below it
        /// (breadth first), or null.
        /// </summary>
        public static T GetVisualDescendent<T>(this DependencyObject d) where T : DependencyObject
        {
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(d);
            while (queue.Count > 0)
            {
                var item = queue.Dequeue();
                if (item is T found)
                {
                    return found;
                }

                if (item is Visual || item is Visual3D)
                {
                    var count = VisualTreeHelper.GetChildrenCount(item);
                    for (var i = 0; i < count; i++)
                    {
                        queue.Enqueue(VisualTreeHelper.GetChild(item, i));
                    }
                }
            }

            return null;
        }
    }
}
