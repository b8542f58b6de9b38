/*
 * Extends the WPF checkbox column so that editable checkboxes are centered and cannot take focus,
 * and so that their value is written back the moment it changes. The static constructor makes the
 * shared no-focus style the default for both ElementStyle and EditingElementStyle. A change to
 * IsReadOnly switches both styles between the platform default and that shared style. Every plain
 * Binding assigned to the column gets its UpdateSourceTrigger set to PropertyChanged before base
 * processing sees it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Renbevia.ModuleBase.Controls
{
    public class DataGridCheckBoxColumn : System.Windows.Controls.DataGridCheckBoxColumn
    {
        #region Static Fields
        /// <summary>
        /// Lazily built cache that holds one style shared by every instance of this column type.
        /// </summary>
        private static Style _noFocusEditingElementStyle;
        #endregion Static Fields

        static DataGridCheckBoxColumn()
        {
            // Reading NoFocusEditingElementStyle here builds the cached style before any column
            // exists.
            ElementStyleProperty.OverrideMetadata(typeof(DataGridCheckBoxColumn), new FrameworkPropertyMetadata(NoFocusEditingElementStyle));
            EditingElementStyleProperty.OverrideMetadata(typeof(DataGridCheckBoxColumn), new FrameworkPropertyMetadata(NoFocusEditingElementStyle));
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Read-only columns go back to DefaultElementStyle; editable columns get the centered,
            // non-focusable style again.
            if (e.Property.Name == "IsReadOnly")
            {
                ElementStyle = IsReadOnly ? DefaultElementStyle : NoFocusEditingElementStyle;
                EditingElementStyle = IsReadOnly ? DefaultElementStyle : NoFocusEditingElementStyle;
            }
        }

        public static Style NoFocusEditingElementStyle
        {
            get
            {
                if (_noFocusEditingElementStyle == null)
                {
                    Style style = new Style(typeof(System.Windows.Controls.CheckBox))
                    {
                        Setters =
                        {
                            new Setter(UIElement.FocusableProperty, false),
                            new Setter(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center),
                            new Setter(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center)
                        }
                    };
                    // Sealing makes the style immutable, which lets one instance be shared across
                    // all columns.
                    style.Seal();
                    _noFocusEditingElementStyle = style;
                }

                return _noFocusEditingElementStyle;
            }
        }

        protected override void OnBindingChanged(BindingBase oldBinding, BindingBase newBinding)
        {
            // Only a Binding gets the trigger change; MultiBinding and PriorityBinding pass
            // through unchanged. The change is made before the base call so that the base already
            // sees the updated binding.
            if (newBinding is Binding newBindingCasted)
            {
                newBindingCasted.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            }

            base.OnBindingChanged(oldBinding, newBinding);
        }
    }
}
