/*
 * Lets a user switch WPF rendering options on this control at run time through combo boxes in its
 * template. The static constructor ties the control to a default style by type. OnApplyTemplate
 * finds four optional named parts and hooks their selection changes. Each handler sets the chosen
 * value on this control itself.
 */
namespace Renbevia.ModuleBase.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;

    public class RenderOptionsTester : ContentControl
    {
        static RenderOptionsTester()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RenderOptionsTester), new FrameworkPropertyMetadata(typeof(RenderOptionsTester)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();


            // A part that is missing or is not a Selector is skipped without error.
            if (this.GetTemplateChild("LayoutRoundingSelector") is Selector layoutRoundingSelector)
            {
                layoutRoundingSelector.SelectionChanged += this.LayoutRounding_OnSelectionChanged;
            }

            if (this.GetTemplateChild("SnapToDevicePixelsSelector") is Selector snapToDevicePixelsSelector)
            {
                snapToDevicePixelsSelector.SelectionChanged += this.SnapToDevicePixels_OnSelectionChanged;
            }

            if (this.GetTemplateChild("BitmapScalingModeSelector") is Selector bitmapScalingModeSelector)
            {
                bitmapScalingModeSelector.SelectionChanged += this.BitmapScalingMode_OnSelectionChanged;
            }

            if (this.GetTemplateChild("ClearTypeHintSelector") is Selector clearTypeHintSelector)
            {
                clearTypeHintSelector.SelectionChanged += this.ClearTypeHint_OnSelectionChanged;
            }
        }

        /// <summary>
        /// Acts only when the sender is a ComboBox whose selected item is a boxed bool; any other
        /// item is ignored.
        /// </summary>
        private void LayoutRounding_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox comboBox)
            {
                if (comboBox.SelectedItem is bool value)
                {
                    this.SetValue(FrameworkElement.UseLayoutRoundingProperty, value);
                }
            }
        }

        private void SnapToDevicePixels_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox comboBox)
            {
                if (comboBox.SelectedItem is bool value)
                {
                    this.SetValue(UIElement.SnapsToDevicePixelsProperty, value);
                }
            }
        }

        /// <summary>
        /// Items must be strings naming a ClearTypeHint member, for example Enabled, and the match
        /// is case-sensitive. Anything else leaves the value unchanged.
        /// </summary>
        private void ClearTypeHint_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox comboBox)
            {
                string txt = comboBox.SelectedItem as string;
                if (txt != null && Enum.TryParse<ClearTypeHint>(txt, out var value))
                {
                    this.SetValue(RenderOptions.ClearTypeHintProperty, value);
                }
            }
        }

        /// <summary>
        /// Parses the same way as the ClearTypeHint handler; for example, HighQuality selects
        /// BitmapScalingMode.HighQuality.
        /// </summary>
        private void BitmapScalingMode_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox comboBox)
            {
                string txt = comboBox.SelectedItem as string;
                if (txt != null && Enum.TryParse<BitmapScalingMode>(txt, out var value))
                {
                    this.SetValue(RenderOptions.BitmapScalingModeProperty, value);
                }
            }
        }
    }
}
