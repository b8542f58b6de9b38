/*
 * Focuses the text part of an editor cell when it loads. It puts the caret where the mouse pointer
 * is, or selects all text when the pointer is outside the box. The TextBox behavior hands its own
 * control to the shared helper. The ComboBox behavior first finds the editable text box inside the
 * control template, and skips controls that are not editable, are read-only or are disabled.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using Renbevia.Core;

namespace Renbevia.ModuleBase.Controls
{
    internal static class DataGridEditPlaceCursorHelper
    {
        public static void PlaceCursor(TextBox textBox)
        {
            textBox.ThrowIfObjectIsNull(nameof(textBox));

            // A disabled or read-only box gets neither focus nor a caret change.
            if (!textBox.IsEnabled || textBox.IsReadOnly)
            {
                return;
            }

            // Set Focus on TextBox
            Keyboard.Focus(textBox);

            Point mousePosition = Mouse.GetPosition(textBox);

            // Any pointer position outside the box's bounds selects all text. For example, a
            // position of (-5, 10) fails the X < 0 test and selects all.
            if (mousePosition.X < 0 || mousePosition.X > textBox.ActualWidth || mousePosition.Y < 0 || mousePosition.Y > textBox.ActualHeight)
            {
                textBox.SelectAll();
            }
            else
            {
                // Adding 1 puts the caret after the character nearest the pointer. For example, a
                // pointer over the character at index 2 gives caret index 3.
                textBox.CaretIndex = textBox.GetCharacterIndexFromPoint(Mouse.GetPosition(textBox), true) + 1;
            }
        }
    }

    public class DataGridTextBoxEditPlaceCursorBehavior : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes on the first Loaded, so the caret is placed only once per attachment.
            AssociatedObject.Loaded -= AssociatedObject_Loaded;

            DataGridEditPlaceCursorHelper.PlaceCursor(AssociatedObject);
        }
    }

    public class DataGridComboBoxEditPlaceCursorBehavior : Behavior<ComboBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        /// <summary>
        /// This handler stays subscribed, so the caret is placed again on every later Loaded event.
        /// </summary>
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is System.Windows.Controls.ComboBox comboBox) || !comboBox.IsEditable || comboBox.IsReadOnly || !comboBox.IsEnabled)
            {
                return;
            }

            // This is a hack to find the internal textbox of the ComboBox
            TextBox textBox = (TextBox)comboBox.Template.FindName("PART_EditableTextBox", comboBox);
            // FindName returns null when the template has no part with that name; the method then
            // does nothing.
            if (textBox == null)
            {
                return;
            }

            DataGridEditPlaceCursorHelper.PlaceCursor(textBox);
        }
    }
}
