/*
 * Extension helpers for WPF dependency objects: a typed cast test, and a recursive climb up the
 * visual tree that returns the first ancestor whose type equals or derives from a given type.
 */
using System.Windows;
using System.Windows.Media;

namespace Renbevia.ModuleBase.Controls
{
    public static class DependencyObjectExtension
    {
        public static bool TryCast<TElement>(this DependencyObject dObj,
                                                out TElement element) where TElement : UIElement
        {
            element = dObj as TElement;
            return element != null;
        }
        /// <summary>
        /// Climbs one VisualTreeHelper parent per recursive call and returns null at the root; the
        /// starting object itself is never tested, only its ancestors.
        /// </summary>
        public static DependencyObject FindAncestorOfType(this DependencyObject o, System.Type ancestorType)
        {
            var parent = VisualTreeHelper.GetParent(o);
            if (parent != null)
            {
                if (parent.GetType().IsSubclassOf(ancestorType) ||
                    (parent.GetType() == ancestorType))
                    return parent;
                else
                    return parent.FindAncestorOfType(ancestorType);
            }
            else
                return null;
        }
    }
}
