/*
 * Stacks AccordionItem children top to bottom and shares the available height among them. On first
 * load outside the designer it prefixes string headers with access-key numbers. It then restores
 * each item's expanded state from per-user settings stored under SaveSettingsName. From then on it
 * writes the full list of states back whenever an item expands or collapses. MeasureOverride
 * stores each item's height in AccordionItem.DesiredHeight and ArrangeOverride places items using
 * only those stored heights, so measuring must precede arranging.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Renbevia.Core;

namespace Renbevia.ModuleBase.Controls
{
    public class AccordionPanel : Panel
    {
        /// <summary>
        /// Height of a collapsed item; it is reserved for every child when the height is finite and
        /// is the floor for each item's stored height.
        /// </summary>
        private const double MinHeightForItem = 22.62;
        private const double MinHeightForExpandedItem = 72.62;
        public static readonly DependencyProperty SaveSettingsNameProperty = DependencyProperty.Register(nameof(SaveSettingsName), typeof(string), typeof(AccordionPanel));

        public string SaveSettingsName
        {
            get
            {
                return (string)GetValue(SaveSettingsNameProperty);
            }
            set
            {
                SetValue(SaveSettingsNameProperty, value);
            }
        }

        public AccordionPanel()
        {
            VerticalAlignment = VerticalAlignment.Top;
            this.Loaded += OnLoaded;
        }

        /// <summary>
        /// Numbering runs before restoring, so headers are rewritten whether or not any settings
        /// are saved.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            AddNumbersToItemHeaders();
            RestoreSavedSettings();

            this.Loaded -= OnLoaded;
        }

        /// <summary>
        /// An empty but non-null name turns persistence off silently. Only a null name reports the
        /// missing setting, and only on a machine that Helpers.IsDeveloperMachine accepts.
        /// </summary>
        private void RestoreSavedSettings()
        {
            if (string.IsNullOrEmpty(SaveSettingsName))
            {
                if (SaveSettingsName != null)
                {
                    return;
                }
                if (Helpers.IsDeveloperMachine())
                { 
                    ClientServiceManager.Current.TryGetService(out IMessageService messageService);
                    messageService?.ShowBlockingMessage(null, "Bitte für das AccordionPanel die SaveSettingsEigenschaft setzen!", MessageIntention.Error);
                }
                return;
            }
            RestoreSettings();
            // Every child must be an AccordionItem, since the foreach cast throws
            // InvalidCastException for any other element.
            foreach (AccordionItem internalChild in InternalChildren)
            {
                internalChild.Expanded += SaveSettings;
                internalChild.Collapsed += SaveSettings;
            }
        }

        /// <summary>
        /// Numbers follow child position and count non-string headers too. Existing underscores are
        /// removed so the leading underscore makes the number the access key. Example: the second
        /// child with header "Edit_Data" becomes "_2 EditData".
        /// </summary>
        private void AddNumbersToItemHeaders()
        {
            int i = 1;
            foreach (AccordionItem internalChild in InternalChildren)
            {
                if (internalChild.Header is string header)
                {
                    internalChild.Header = string.Format("_{0} {1}", i, header.Replace("_", ""));
                }
                i++;
            }
        }

        private void RestoreSettings()
        {
            if (InternalChildren.Count == 0)
            {
                return;
            }
            // The saved value is a list of expanded flags, one per child in order, stored under
            // the "AccordionPanel" category and this panel's SaveSettingsName.
            var settings = ClientServiceManager.Current.GetService<IUserSettingsService>().GetUserSettings<List<bool>>(null, "AccordionPanel", SaveSettingsName);

            // With nothing saved yet, only the first item is expanded and the others keep their
            // current state.
            if (settings == null)
            {
                if (InternalChildren[0] is AccordionItem firstAccordionItem) firstAccordionItem.IsExpanded = true;
                

                return;
            }

            // Loops to the shorter of the two lengths. With 3 saved flags and 5 items, items 4 and
            // 5 keep their state, and surplus saved flags are ignored.
            for (int i = 0; i < settings.Count && i < InternalChildren.Count; i++)
            {
                if (InternalChildren[i] is AccordionItem expander) expander.IsExpanded = settings[i];
            }
        }

        /// <summary>
        /// The (object, object) signature lets the same method handle both Expanded and Collapsed.
        /// Each call rewrites the complete list, not just the changed item.
        /// </summary>
        private void SaveSettings(object sender, object eventArgs)
        {
            List<bool> settings = new List<bool>();

            foreach (AccordionItem internalChild in InternalChildren)
                settings.Add(internalChild.IsExpanded);

           
            ClientServiceManager.Current.GetService<IUserSettingsService>().SetUserSettings(null, "AccordionPanel", settings, SaveSettingsName);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var accordionItems = InternalChildren.OfType<AccordionItem>().ToList();
            double expandedelementsHeight;

            // With unbounded space each item is measured with the same constraint. The panel then
            // asks for the widest width and the summed heights, with no per-item minimum.
            if (double.IsInfinity(constraint.Height) || double.IsInfinity(constraint.Width))
            {
                Size performedSize = new Size(0d, 0d);

                foreach (var accordionItem in accordionItems)
                {
                    accordionItem.Measure(constraint);
                    
                    accordionItem.DesiredHeight = accordionItem.DesiredSize.Height;

                    performedSize = new Size(
                        Math.Max(performedSize.Width, accordionItem.DesiredSize.Width),
                        performedSize.Height + accordionItem.DesiredSize.Height);
                }

                return performedSize;
            }

            // Pool of height left for expanded content after reserving MinHeightForItem for every
            // item. Example: height 300 with 3 items reserves 67.86 and leaves 232.14.
            expandedelementsHeight = constraint.Height - (accordionItems.Count * MinHeightForItem);

            // The panel's MinHeight is set during measuring to room for every header, e.g. 67.86
            // for 3 items.
            MinHeight = accordionItems.Count * MinHeightForItem;
            foreach (AccordionItem element in accordionItems)
            {
                // Each item may take the remaining pool plus its own header height, and earlier
                // items are served first. Continuing the example, an expanded first item is
                // offered 254.76; if it wants 150, the pool drops by 127.38 to 104.76, so later
                // items are offered 127.38. Collapsed items do not draw from the pool.
                element.Measure(new Size(constraint.Width, expandedelementsHeight + MinHeightForItem));

                element.DesiredHeight = Math.Max(MinHeightForItem, element.DesiredSize.Height);

                if (element.IsExpanded)
                {
                    expandedelementsHeight -= element.DesiredHeight - MinHeightForItem;
                }
            }

            // Claims the whole finite constraint rather than the sum of item heights.
            return constraint;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            double offset = 0d;
            foreach (AccordionItem internalChild in InternalChildren)
            {
                // Uses the height stored during measuring, not DesiredSize, so the header-height
                // floor from the finite branch applies here.
                double elementHeight = internalChild.DesiredHeight;
                internalChild.Arrange(new Rect(0, offset, arrangeSize.Width, elementHeight));

                offset += elementHeight;
            }

            // Reports the stacked height, which can be smaller or larger than arrangeSize.Height.
            return new Size(arrangeSize.Width, offset);
        }

        /// <summary>
        /// For an expanded item, returns the smaller of the offered height and its desired height.
        /// If the item needs more than 72.62 but would get less, it drops to header height; for
        /// example, desired 200 with 50 offered gives 22.62. Collapsed items get positive infinity.
        /// </summary>
        private double AdditionHeightForItem(AccordionItem internalChild, double heightForExpandedElements, double availableHeightForExpandedElements)
        {
            double height;

            if (internalChild.IsExpanded)
            {
                height = Math.Min(heightForExpandedElements, internalChild.DesiredSize.Height);

                if (internalChild.DesiredSize.Height > MinHeightForExpandedItem && height < MinHeightForExpandedItem)
                {
                    height = MinHeightForItem;
                }
            }
            else
            {
                height = double.PositiveInfinity;
            }

            return height;
        }
    }
}
