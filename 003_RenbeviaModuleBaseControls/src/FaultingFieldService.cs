/*
 * Keeps one static registry from each top-most tagged view to a dictionary of field names and
 * elements, filled when FaultingField gets a non-blank name and whenever its element loads, and
 * emptied per view when that view unloads. FocusFaultingField resolves a view model's view and
 * looks the name up in that view's dictionary. It then activates the element's ancestor tabs,
 * scrolls to the element and focuses it.
 */
using Renbevia.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Renbevia.ModuleBase.Controls
{
    public class FaultingFieldService
	{
		public static void SetFaultingField(UIElement element, string value) => element.SetValue(FaultingFieldProperty, value);
		public static string GetFaultingField(UIElement element) => (string)element.GetValue(FaultingFieldProperty);
        /// <summary>
        /// Ignores null, non-string and whitespace-only names, and elements that are not
        /// FrameworkElements.
        /// </summary>
        private static void FaultingFieldChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement owner = source as FrameworkElement;
            if (!(e.NewValue is string newFaultingField) || string.IsNullOrWhiteSpace(newFaultingField) || owner == null)
            {
                return;
            }
            // An element registers on every Loaded, as its view's dictionary is dropped when the
            // view unloads; one that is loaded already registers at once as well.
            owner.Loaded -= Owner_Loaded;
            owner.Loaded += Owner_Loaded;
            if (owner.IsLoaded)
            {
                AddElementToList(newFaultingField, owner);
            }
        }

        private static void Owner_Loaded(object sender, RoutedEventArgs e)
        {
            var owner = (FrameworkElement)sender;
            if (!string.IsNullOrWhiteSpace(GetFaultingField(owner)))
            {
                AddElementToList(GetFaultingField(owner), owner);
            }
        }
        private static void RemoveControlAndElementsFromList(FrameworkElement control)
        {
            control.Unloaded -= Control_Unloaded;
            parentList.Remove(control);
        }

        private static void AddElementToList(string key, FrameworkElement element)
        {
            if (Renbevia.Core.MvvmHelperService.GetTopMostTaggedView(element) is FrameworkElement parent)
            {
                if (parentList.Contains(parent))
                {
                    Dictionary<string, FrameworkElement> entry = parentList[parent] as Dictionary<string, FrameworkElement>;

                    // First registration wins: a second element with the same name in the same
                    // view is ignored.
                    if (!entry.ContainsKey(key))
                    {
                        entry.Add(key, element);
                    }
                }
                else
                {
                    Dictionary<string, FrameworkElement> entry = new Dictionary<string, FrameworkElement>
                    {
                        { key, element }
                    };

                    parentList.Add(parent, entry);
                    // Unloaded is subscribed only when a view's dictionary is created, so each
                    // view gets one subscription however many fields it holds.
                    parent.Unloaded += Control_Unloaded;
                }
            }
        }

        /// <summary>
        /// Drops the view's whole dictionary together with its Unloaded subscription.
        /// </summary>
        private static void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            if (parentList.Contains(e.OriginalSource))
            {
                RemoveControlAndElementsFromList(e.OriginalSource as FrameworkElement);
            }
        }

        /// <summary>
        /// With a view, only that view's dictionary is searched; with null, every view is searched
        /// in unspecified Hashtable order and the first match wins. Returns null when nothing
        /// matches.
        /// </summary>
        public static FrameworkElement GetElementForFaultingField(FrameworkElement control, string path)
        {
            if (control != null)
            {
                if (parentList.Contains(control))
                {
                    Dictionary<string, FrameworkElement> entry = parentList[control] as Dictionary<string, FrameworkElement>;

                    if (entry != null && entry.ContainsKey(path))
                    {
                        return entry[path];
                    }
                }
            }
            else
            {
                if (parentList != null && parentList.Count > 0)
                {
                    foreach (object entryObject in parentList.Values)
                    {
                        Dictionary<string, FrameworkElement> entry = entryObject as Dictionary<string, FrameworkElement>;

                        if (entry != null && entry.ContainsKey(path))
                        {
                            return entry[path];
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns quietly when no view or no registered field is found; exceptions go to
        /// Helpers.ShowExceptionIfNoCustomer instead of to the caller.
        /// </summary>
        public static void FocusFaultingField(object callingViewModel, string faultingFieldName)
        {
            try
            {
                if (!(MvvmHelperService.DetermineTopMostTaggedViewByViewModel(callingViewModel) is FrameworkElement rootVisual))
                {
                    return;
                }

                FrameworkElement faultingElement = GetElementForFaultingField(rootVisual, faultingFieldName);
                if (faultingElement == null)
                {
                    return;
                }

                // Tabs come first because an element that is not displayed can be neither brought
                // into view nor given keyboard focus.
                ElementHelpers.ActivateElementAncestorTabs(faultingElement);
                faultingElement.BringIntoView();
                // Keyboard.Focus sets keyboard focus; Focus also sets logical focus within the
                // element's focus scope.
                System.Windows.Input.Keyboard.Focus(faultingElement);
                faultingElement.Focus();
            }
            catch (Exception ex)
            {
                Renbevia.Core.Helpers.ShowExceptionIfNoCustomer(ex);
            }
        }

        /// <summary>
        /// Shared by all views: keys are top-most tagged views, and values are
        /// Dictionary&lt;string, FrameworkElement&gt; from field name to element.
        /// </summary>
        protected static Hashtable parentList = new Hashtable();

        /// <summary>
        /// DependencyProperty for making a UIElement a faulting field
        /// </summary>
        public static readonly DependencyProperty FaultingFieldProperty = DependencyProperty.RegisterAttached(
            "FaultingField", typeof(string), typeof(FaultingFieldService),
            new PropertyMetadata(FaultingFieldChangedHandler));
    }
}
