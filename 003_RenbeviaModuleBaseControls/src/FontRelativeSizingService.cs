/*
 * Sizes a Control's Width to the measured width of a sample string in the control's current font,
 * plus a fixed addition, optionally truncated to whole units and optionally copied to Height.
 * Setting StringForWidth, or WidthInDigits, which writes a run of '8's into it, subscribes the
 * control to changes of its five font properties and measures at once. The subscribed delegate is
 * stored per control in ChangedHandler, so it can be removed on Unloaded and re-added on Loaded.
 * Changes to WidthAddition, ForceIntegerWidth and IsSquare only re-measure.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Renbevia.ModuleBase.Controls
{
    public class FontRelativeSizingService
    {
                /// <summary>
                /// Sample text whose rendered width sets the control's Width; null or empty text
                /// leaves Width untouched.
                /// </summary>
                public static readonly DependencyProperty StringForWidthProperty =
            DependencyProperty.RegisterAttached("StringForWidth",
            typeof(string), typeof(FontRelativeSizingService),
            new PropertyMetadata(StringForWidthChangedHandler));

        public static void SetStringForWidth(UIElement element, string value) => element.SetValue(StringForWidthProperty, value);
		public static string GetStringForWidth(UIElement element) => (string)element.GetValue(StringForWidthProperty);
		/// <summary>
		/// Runs only for Controls, since Width and the font values are read from Control. It
		/// attaches font tracking and measures at once, even when the new string is empty, in which
		/// case Width stays as it was.
		/// </summary>
		private static void StringForWidthChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (!(source is Control control))
            {
                return;
            }

            AddFontChangeHandling(control);
            UpdateWidth(control);
        }

        /// <summary>
        /// Makes control square. The height is taken from width.
        /// </summary>
        public static void SetIsSquare(UIElement element, bool value) => element.SetValue(IsSquareProperty, value);
		public static bool GetIsSquare(UIElement element) => (bool)element.GetValue(IsSquareProperty);

		public static readonly DependencyProperty IsSquareProperty =
            DependencyProperty.RegisterAttached("IsSquare",
            typeof(bool), typeof(FontRelativeSizingService),
            new PropertyMetadata(IsSquareChangedHandler));

        /// <summary>
        /// Re-measures; UpdateWidth ignores non-Controls, and turning IsSquare off leaves Height as
        /// it was last set.
        /// </summary>
        private static void IsSquareChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            UpdateWidth(source);
        }

        /// <summary>
        /// Sets StringForWidthProperty to a string of given length
        /// containing digits 8 so it needs many pixels.
        /// </summary>
        public static void SetWidthInDigits(UIElement element, int value) => element.SetValue(WidthInDigitsProperty, value);
		public static int GetWidthInDigits(UIElement element) => (int)element.GetValue(WidthInDigitsProperty);

		public static readonly DependencyProperty WidthInDigitsProperty =
            DependencyProperty.RegisterAttached("WidthInDigits",
            typeof(int), typeof(FontRelativeSizingService),
            new PropertyMetadata(WidthInDigitsChangedHandler));

        /// <summary>
        /// Writes new string('8', n) into StringForWidth, so 5 gives "88888", and that property's
        /// change handler then attaches font tracking and measures. A value of 0 gives an empty
        /// string, so Width is left alone; a negative value makes the string constructor throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static void WidthInDigitsChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (!(source is Control control))
            {
                return;
            }

            control.SetValue(StringForWidthProperty, new string('8', (int)e.NewValue));
        }

        public static void SetWidthAddition(UIElement element, double value) => element.SetValue(WidthAdditionProperty, value);
		public static double GetWidthAddition(UIElement element) => (double)element.GetValue(WidthAdditionProperty);

		/// <summary>
		/// Device-independent units added to the measured text width before any integer truncation.
		/// </summary>
		public static readonly DependencyProperty WidthAdditionProperty =
            DependencyProperty.RegisterAttached("WidthAddition",
            typeof(double), typeof(FontRelativeSizingService),
            new PropertyMetadata(WidthAdditionChangedHandler));

        private static void WidthAdditionChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (!(source is Control control))
            {
                return;
            }

            UpdateWidth(control);
        }

        public static readonly DependencyProperty ForceIntegerWidthProperty =
            DependencyProperty.RegisterAttached("ForceIntegerWidth",
            typeof(bool), typeof(FontRelativeSizingService),
            new PropertyMetadata(ForceIntegerWidthChangedHandler));

        public static void SetForceIntegerWidth(UIElement element, bool value) => element.SetValue(ForceIntegerWidthProperty, value);
		public static bool GetForceIntegerWidth(UIElement element) => (bool)element.GetValue(ForceIntegerWidthProperty);
		private static void ForceIntegerWidthChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (!(source is Control control))
            {
                return;
            }
            UpdateWidth(control);
        }

        /// <summary>
        /// Holds the single EventHandler passed to all five font descriptors, so
        /// RemoveFontChangeHandling can detach that same delegate; null means the control is not
        /// tracked.
        /// </summary>
        public static readonly DependencyProperty ChangedHandlerProperty =
            DependencyProperty.RegisterAttached("ChangedHandler",
            typeof(EventHandler), typeof(FontRelativeSizingService), null);

        public static void SetChangedHandler(UIElement element, EventHandler value) => element.SetValue(ChangedHandlerProperty, value);
		public static EventHandler GetChangedHandler(UIElement element) => (EventHandler)element.GetValue(ChangedHandlerProperty);

		#region Private Methods

		private static void AddFontChangeHandling(Control control)
        {
            // Detaching first keeps repeated calls, from each StringForWidth change and each
            // Loaded, from stacking duplicate font subscriptions.
            if (control.GetValue(ChangedHandlerProperty) != null)
            {
                RemoveFontChangeHandling(control);
            }

            // These five properties are exactly the font inputs used by UpdateWidth, so a change
            // to any of them triggers a re-measure.
            DependencyPropertyDescriptor fontFamilyDescriptor = DependencyPropertyDescriptor.FromProperty(Control.FontFamilyProperty, typeof(Control));
            DependencyPropertyDescriptor fontSizeDescriptor = DependencyPropertyDescriptor.FromProperty(Control.FontSizeProperty, typeof(Control));
            DependencyPropertyDescriptor fontWeightDescriptor = DependencyPropertyDescriptor.FromProperty(Control.FontWeightProperty, typeof(Control));
            DependencyPropertyDescriptor fontStyleDescriptor = DependencyPropertyDescriptor.FromProperty(Control.FontStyleProperty, typeof(Control));
            DependencyPropertyDescriptor fontStretchDescriptor = DependencyPropertyDescriptor.FromProperty(Control.FontStretchProperty, typeof(Control));

            control.Unloaded += new RoutedEventHandler(ElementUnloaded);
            // Removing before adding keeps a single Loaded subscription; delegates to the same
            // static method compare equal, so the removal matches.
            control.Loaded -= new RoutedEventHandler(ElementLoaded);
            control.Loaded += new RoutedEventHandler(ElementLoaded);

            EventHandler fireHandler = new EventHandler(FontChanged);
            control.SetValue(ChangedHandlerProperty, fireHandler);
            fontFamilyDescriptor.AddValueChanged(control, fireHandler);
            fontSizeDescriptor.AddValueChanged(control, fireHandler);
            fontWeightDescriptor.AddValueChanged(control, fireHandler);
            fontStyleDescriptor.AddValueChanged(control, fireHandler);
            fontStretchDescriptor.AddValueChanged(control, fireHandler);
        }

        /// <summary>
        /// Detaching on Unloaded takes the control out of the descriptors' value-changed lists once
        /// it leaves the tree.
        /// </summary>
        private static void ElementUnloaded(object sender, RoutedEventArgs e)
        {
            Control control = sender as Control;

            if (control != null)
            {
                RemoveFontChangeHandling(control);
            }
        }

        /// <summary>
        /// Re-attaches the font tracking removed at the last unload and re-measures, since
        /// inherited font values may differ at the control's new place in the tree.
        /// </summary>
        private static void ElementLoaded(object sender, RoutedEventArgs e)
        {
            Control control = sender as Control;

            if (control != null)
            {
                AddFontChangeHandling(control);
                UpdateWidth(control);
            }
        }

        /// <summary>
        /// Unsubscribes Unloaded and the five font descriptors, then clears ChangedHandler; Loaded
        /// stays subscribed so a later load can re-attach.
        /// </summary>
        private static void RemoveFontChangeHandling(FrameworkElement elem)
        {
            elem.Unloaded -= new RoutedEventHandler(ElementUnloaded);

            DependencyPropertyDescriptor fontFamilyDescriptor = DependencyPropertyDescriptor.FromProperty(Control.FontFamilyProperty, typeof(Control));
            DependencyPropertyDescriptor fontSizeDescriptor = DependencyPropertyDescriptor.FromProperty(Control.FontSizeProperty, typeof(Control));
            DependencyPropertyDescriptor fontWeightDescriptor = DependencyPropertyDescriptor.FromProperty(Control.FontWeightProperty, typeof(Control));
            DependencyPropertyDescriptor fontStyleDescriptor = DependencyPropertyDescriptor.FromProperty(Control.FontStyleProperty, typeof(Control));
            DependencyPropertyDescriptor fontStretchDescriptor = DependencyPropertyDescriptor.FromProperty(Control.FontStretchProperty, typeof(Control));

            EventHandler handler = elem.GetValue(ChangedHandlerProperty) as EventHandler;
            if (handler != null)
            {
                fontFamilyDescriptor.RemoveValueChanged(elem, handler);
                fontSizeDescriptor.RemoveValueChanged(elem, handler);
                fontWeightDescriptor.RemoveValueChanged(elem, handler);
                fontStyleDescriptor.RemoveValueChanged(elem, handler);
                fontStretchDescriptor.RemoveValueChanged(elem, handler);
            }

            elem.SetValue(ChangedHandlerProperty, null);
        }

        private static void FontChanged(object d, EventArgs e)
        {
            UpdateWidth(d);
        }

        private static void UpdateWidth(object controlObject)
        {
            Control control;

            if (!(controlObject is Control))
            {
                return;
            }
            else
            {
                control = (Control)controlObject;
            }

            object stringForWidth = control.GetValue(StringForWidthProperty);
            // Nothing is measured for null or empty text, so Width keeps its previous value.
            if (stringForWidth == null || string.IsNullOrEmpty(stringForWidth.ToString()))
            {
                return;
            }

            // Measures with the UI culture, left-to-right flow and the control's family, style,
            // weight, stretch and size; PixelsPerDip from the control's DPI keeps the result in
            // device-independent units. The brush has no bearing on the width.
            FormattedText descriptiveText = new FormattedText(control.GetValue(StringForWidthProperty).ToString(),
                Thread.CurrentThread.CurrentUICulture, FlowDirection.LeftToRight,
                    new Typeface(control.FontFamily, control.FontStyle, control.FontWeight, control.FontStretch),
            control.FontSize, Brushes.Black, VisualTreeHelper.GetDpi(control).PixelsPerDip);

            object addition = control.GetValue(WidthAdditionProperty);
            if (addition == null)
            {
                return;
            }
            double widthAddition = Convert.ToDouble(addition);

            object forceInteger = control.GetValue(ForceIntegerWidthProperty);
            // The int cast truncates: a text width of 52.7 plus an addition of 4 gives 56, not 57.
            control.Width = forceInteger != null && Convert.ToBoolean(forceInteger) ?
                (int)(descriptiveText.Width + widthAddition) :
                descriptiveText.Width + widthAddition;

            // Height is copied from the width just set, so the square follows every re-measure.
            if (GetIsSquare(control))
            {
                control.Height = control.Width;
            }
        }
        #endregion
    }
}
