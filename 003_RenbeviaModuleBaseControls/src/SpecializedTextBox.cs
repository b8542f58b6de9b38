/*
 * Adds three behaviours to a WPF text box. Pasted Unicode text is passed through
 * ConvertToValidInput and replaced when it changes, with a hint shown through the message service.
 * Edits that fail IsValidInput are rolled back to the last valid text and selection. Gaining focus
 * selects all text, and for a click the selection waits until mouse-up. Subclasses supply the
 * rules by overriding the two virtual methods, while the saved text and selection fields tie text
 * changes to selection changes.
 */
using Renbevia.Core;
using Renbevia.ModuleBase.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Renbevia.ModuleBase.Controls
{
    public class SpecializedTextBox : TextBox
    {
        public SpecializedTextBox()
        {
            Loaded += SpecializedTextBox_Loaded;
            Unloaded += SpecializedTextBox_Unloaded;
        }

        void SpecializedTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can be raised more than once for the same control, for example when it is
            // added back to the tree, so removing first keeps exactly one paste handler attached.
            DataObject.RemovePastingHandler(this, SpecializedTextBox_Paste);
            DataObject.AddPastingHandler(this, SpecializedTextBox_Paste);
        }

        void SpecializedTextBox_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaching while unloaded pairs with the attach in Loaded.
            DataObject.RemovePastingHandler(this, SpecializedTextBox_Paste);
        }

        void SpecializedTextBox_Paste(object sender, DataObjectPastingEventArgs e)
        {
            // A read-only or disabled box leaves the paste untouched.
            if (IsReadOnly || !IsEnabled)
            {
                return;
            }

            // A paste with no Unicode text, even after format conversion, passes through
            // unchanged.
            if (!e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true))
            {
                return;
            }

            var pasteContent = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;
            if (null == pasteContent)
            {
                return;
            }

            var convertedPasteContent = ConvertToValidInput(pasteContent);
            // A null result or unchanged text keeps the original paste; only a real change swaps
            // in a new data object that holds just the converted text.
            if (null != convertedPasteContent && !string.Equals(pasteContent, convertedPasteContent))
            {
                e.DataObject = CreateDataObjectFromText(convertedPasteContent);

                if (null != this.DataContext)
                {
                    // The hint is queued on the dispatcher so it appears after the paste handler
                    // returns, and only when there is a DataContext to show it against.
                    this.Dispatcher.BeginInvoke((System.Action)(() => ClientServiceManager.Current.GetService<IMessageService>().ShowHint(this.DataContext, InfoTexts.InvalidCharactersOfPastedTextWasReplaced)));
                }
            }
        }

        private static DataObject CreateDataObjectFromText(string text)
        {
            var data = new DataObject();
            data.SetData(DataFormats.UnicodeText, text);
            return data;
        }

        /// <summary>
        /// These hold the last valid state, which is restored when an edit fails IsValidInput.
        /// </summary>
        protected int savedSelectionStart = 0;
        protected int savedSelectionLength = 0;
        protected string savedText = string.Empty;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }


        /// <summary>
        /// selectionRequested marks a click-focus whose select-all waits for mouse-up; isMouseFocus
        /// marks that the focus about to arrive comes from a mouse press.
        /// </summary>
        private bool selectionRequested;
        private bool isMouseFocus;

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);

            isMouseFocus = false;

            if (selectionRequested)
            {
                selectionRequested = false;

                // All text is selected only if the user did not drag a selection of their own:
                // clicking into "abc" selects all three characters, while dragging over "b" keeps
                // just that one.
                if (this.SelectionLength == 0)
                {
                    this.SelectAll();
                }
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            // Any new press cancels a pending select-all from an earlier focus.
            selectionRequested = false;

            // Only a press on an unfocused box counts as mouse focus; clicks inside an already
            // focused box keep normal caret placement.
            if (!IsFocused)
            {
                isMouseFocus = true;
            }
        }

        public static readonly DependencyProperty SelectOnFocusProperty =
            DependencyProperty.Register("SelectOnFocus", typeof(bool), typeof(SpecializedTextBox), new PropertyMetadata(true));

        public bool SelectOnFocus
        {
            get { return (bool) GetValue(SelectOnFocusProperty); }
            set { SetValue(SelectOnFocusProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            if (IsValidInput())
            {
                savedText = Text;
                savedSelectionStart = this.SelectionStart;
                savedSelectionLength = this.SelectionLength;
            }
            else
            {
                // The selection is copied first because assigning Text raises selection changes
                // that overwrite the saved fields; the assignment also re-enters this method with
                // the restored text.
                var start = savedSelectionStart;
                var length = savedSelectionLength;

                Text = savedText;

                this.SelectionStart = start;
                this.SelectionLength = length;
            }
        }

        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // Keeps the saved selection current so a rejected edit puts the caret back where the
            // user left it.
            savedSelectionStart = this.SelectionStart;
            savedSelectionLength = this.SelectionLength;
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);

            if (SelectOnFocus)
            {
                // For a click the caret is cleared here and select-all waits until mouse-up,
                // because the click's own caret placement would otherwise undo it; keyboard focus
                // selects all at once.
                if (isMouseFocus)
                {
                    isMouseFocus = false;
                    selectionRequested = true;
                    this.Select(0, 0);
                }
                else
                {
                    isMouseFocus = false;
                    this.SelectAll();
                }
            }
        }

        /// <summary>
        /// Override to reject the current Text; returning false makes OnTextChanged restore the
        /// last valid text.
        /// </summary>
        protected virtual bool IsValidInput()
        {
            return true;
        }

        /// <summary>
        /// Override to clean pasted text; returning null or the same string leaves the paste
        /// unchanged.
        /// </summary>
        protected virtual string ConvertToValidInput(string text)
        {
            return text;
        }
    }
}
