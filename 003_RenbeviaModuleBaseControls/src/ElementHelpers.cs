/*
 * Static helpers that walk WPF element trees. One tests whether an element lies inside another by
 * climbing visual and logical parents. Another selects each enclosing tab item whose logical
 * parent is a TabControl, so a nested element can be brought into view. A third searches logical
 * parents for a given type. An attached property holds a FreezableCollection of dependency
 * objects, with its get and set accessors.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Renbevia.ModuleBase.Controls
{
    public class ElementHelpers
    {
        public static readonly DependencyProperty AttachedInfoProperty =
            DependencyProperty.RegisterAttached("AttachedInfo", typeof(FreezableCollection<DependencyObject>), typeof(ElementHelpers), null);

        public static bool IsChildElement(FrameworkElement parentElement, FrameworkElement childElement)
        {
            if (childElement == null)
            {
                return false;
            }

            if (parentElement == childElement)
            {
                return true;
            }

            // Prefers the visual parent and falls back to the logical Parent, so an element with
            // no visual parent can still be climbed; a parent that is not a FrameworkElement ends
            // the walk with false.
            var parent = (VisualTreeHelper.GetParent(childElement) ?? childElement.Parent)
                as FrameworkElement;
            if (parent != null)
            {
                return IsChildElement(parentElement, parent);
            }

            return false;
        }

        public static void ActivateElementAncestorTabs(FrameworkElement element)
        {
            if (element == null)
            {
                return;
            }

            var parent = element.Parent;
            // Only the top-most logical ancestor is focused, not the element the walk started
            // from, because each recursive step passes the parent on.
            if (parent == null)
            {
                element.Focus();
                return;
            }

            if (parent is TabItem parentTabItem)
            {
                if (parentTabItem.Parent is TabControl parentTabControl)
                {
                    parentTabControl.SelectedItem = parentTabItem;
                    // UpdateLayout lays out the newly selected tab's content before the climb
                    // moves on to outer tab controls.
                    parentTabControl.UpdateLayout();
                }

                ActivateElementAncestorTabs(parentTabItem);
            }
            else
            {
                // A parent that is not a FrameworkElement turns into null here, and the next call
                // returns at once.
                ActivateElementAncestorTabs(parent as FrameworkElement);
            }
        }

        /// <summary>
        /// Uses logical parents only, not the visual tree, and never tests the child itself. It
        /// returns the nearest ancestor of type T, or null when the chain ends or reaches an
        /// element that is not a FrameworkElement.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            if (child is FrameworkElement element)
            {
                var parent = element.Parent;
                if (parent != null && parent is T)
                {
                    return (T)parent;
                }

                return FindParent<T>(parent as DependencyObject);
            }
            return null;
        }

        public static void SetAttachedInfo(FrameworkElement element, FreezableCollection<DependencyObject> value)
        {
            element.SetValue(AttachedInfoProperty, value);
        }

        public static FreezableCollection<DependencyObject> GetAttachedInfo(FrameworkElement element)
        {
            return (FreezableCollection<DependencyObject>)element.GetValue(AttachedInfoProperty);
        }
    }
}
