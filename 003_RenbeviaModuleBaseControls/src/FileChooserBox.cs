/*
 * Provides a path input made of a templated text box and a selection button, with the chosen path
 * held in the two-way bindable ResourcePath. A path can be typed and committed on focus loss or
 * Enter, pasted as a file drop list with Ctrl+V, dropped through the GongSolutions drag-drop
 * handler, or picked in a dialog from IDialogHelperService via the button or F5. Each commit
 * checks the path against the file system according to ResourceType and refreshes DisplayInfo.
 * Typed characters that are invalid in paths are reverted, and focus handling selects the whole
 * text unless the user drags a selection with the mouse.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GongSolutions.Wpf.DragDrop;
using Renbevia.Core;
using Renbevia.ModuleBase.Resources;

namespace Renbevia.ModuleBase.Controls
{
    /// <summary>
    /// The text box and button parts are only looked up when the RootElement part is found.
    /// </summary>
    [TemplatePart(Name = partRootElement, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = partInputTextBox, Type = typeof(TextBox))]
    [TemplatePart(Name = partSelectionButton, Type = typeof(InlineIconButton))]
    public class FileChooserBox : Control, IDropTarget
    {
        private const string partRootElement = "RootElement";
        private const string partInputTextBox = "PART_InputTextBox";
        private const string partSelectionButton = "PART_SelectionButton";

        /// <summary>
        /// Together with savedText, these hold the last text and selection that passed
        /// IsValidInput; they are restored when an edit introduces invalid path characters.
        /// </summary>
        private int savedSelectionStart;
        private int savedSelectionLength;
        /// <summary>
        /// isMouseFocus marks a mouse press on the unfocused text box; GotFocus turns it into
        /// selectionRequested, which the mouse-up handler consumes to select all.
        /// </summary>
        private bool selectionRequested;
        private bool isMouseFocus;
        private FrameworkElement rootElement;
        private TextBox inputTextBox;
        private InlineIconButton selectionButton;

        public static readonly DependencyProperty DisplayModeProperty =
            DependencyProperty.Register("DisplayMode", typeof(FileChooserDisplayInfoType), typeof(FileChooserBox), new PropertyMetadata(FileChooserDisplayInfoType.Fullname));

        public static readonly DependencyProperty SelectionIconProperty =
            DependencyProperty.Register("SelectionIcon", typeof(FileChooserIcon), typeof(FileChooserBox), new PropertyMetadata(FileChooserIcon.Lupe));

        public static readonly DependencyProperty DisplayInfoProperty =
            DependencyProperty.Register("DisplayInfo", typeof(string), typeof(FileChooserBox), new PropertyMetadata(null));

        public static readonly DependencyProperty ButtonToolTipProperty =
            DependencyProperty.Register("ButtonToolTip", typeof(object), typeof(FileChooserBox));

        /// <summary>
        /// Two-way by default with UpdateSourceTrigger.PropertyChanged, so each set pushes the
        /// value to a bound source at once; Journal lets navigation journaling restore it, and
        /// ResourcePathChangedHandler mirrors changes into the text box.
        /// </summary>
        public static readonly DependencyProperty ResourcePathProperty =
            DependencyProperty.Register("ResourcePath", typeof(string), typeof(FileChooserBox), 
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal, ResourcePathChangedHandler, null, false, System.Windows.Data.UpdateSourceTrigger.PropertyChanged));

        public static readonly DependencyProperty ResourceTypeProperty =
            DependencyProperty.Register("ResourceType", typeof(FileChooserResourceType), typeof(FileChooserBox), new PropertyMetadata(FileChooserResourceType.OpenFile));

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(FileChooserBox), new PropertyMetadata(false));

        public static readonly DependencyProperty SelectOnFocusProperty =
            DependencyProperty.Register("SelectOnFocus", typeof(bool), typeof(FileChooserBox), new PropertyMetadata(true));

        /// <summary>
        /// Written by ValidateResource and LostFocus; while false, SetDisplayInfo shows the
        /// invalid-value text.
        /// </summary>
        public static readonly DependencyProperty IsResourceValidProperty =
            DependencyProperty.Register("IsResourceValid", typeof(bool), typeof(FileChooserBox), new PropertyMetadata(true));

        /// <summary>
        /// When false, typed paths are accepted on focus loss without asking the file system.
        /// </summary>
        public static readonly DependencyProperty CheckResourceExistingProperty =
                     DependencyProperty.Register("CheckResourceExisting", typeof(bool), typeof(FileChooserBox), new PropertyMetadata(true));

        public static readonly DependencyProperty FilterProperty =
            DependencyProperty.Register("Filter", typeof(string), typeof(FileChooserBox));

        public static readonly DependencyProperty DescriptionProperty =
            DependencyProperty.Register("Description", typeof(string), typeof(FileChooserBox));


        static FileChooserBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FileChooserBox), new FrameworkPropertyMetadata(typeof(FileChooserBox)));
        }

        private string savedText = string.Empty;
        public FileChooserBox()
        {
            // The outer control is no tab stop, so Tab lands on the inner text box; Focusable
            // stays true so focus set on the control itself can be forwarded by
            // FileChooserBox_GotKeyboardFocus.
            IsTabStop = false;
            Focusable = true;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Registers the control as its own drop handler, so the drag-drop framework calls
            // DragOver and Drop below.
            this.SetValue(GongSolutions.Wpf.DragDrop.DragDrop.IsDropTargetProperty, true);
            this.SetValue(GongSolutions.Wpf.DragDrop.DragDrop.DropHandlerProperty, this);
            rootElement = GetTemplateChild(partRootElement) as FrameworkElement;
            if (null != rootElement)
            {
                inputTextBox = GetTemplateChild(partInputTextBox) as TextBox;
                if (null != inputTextBox)
                {
                    inputTextBox.PreviewMouseLeftButtonDown += InputTextBox_PreviewMouseLeftButtonDown;
                    inputTextBox.PreviewMouseLeftButtonUp += InputTextBox_PreviewMouseLeftButtonUp;
                    inputTextBox.GotFocus += InputTextBox_GotFocus;
                    inputTextBox.TextChanged += InputTextBox_TextChanged;
                    inputTextBox.LostFocus += InputTextBox_LostFocus;
                    inputTextBox.KeyDown += InputTextBox_KeyDown;
                }
                selectionButton = GetTemplateChild(partSelectionButton) as InlineIconButton;
                if (null != selectionButton)
                {
                    // The button runs the same lazily created command that F5 triggers.
                    selectionButton.Command = ChooseResourceCommand;
                }

                this.GotKeyboardFocus += FileChooserBox_GotKeyboardFocus;
            }
        }

        public FileChooserDisplayInfoType DisplayMode
        {
            get
            {
                return ((FileChooserDisplayInfoType) GetValue(DisplayModeProperty));
            }
            set
            {
                SetValue(DisplayModeProperty, value);
            }
        }
        
        public FileChooserIcon SelectionIcon
        {
            get
            {
                return ((FileChooserIcon)GetValue(SelectionIconProperty));
            }
            set
            {
                SetValue(SelectionIconProperty, value);
            }
        }

        public string DisplayInfo
        {
            get
            {
                return ((string) GetValue(DisplayInfoProperty));
            }
            set
            {
                SetValue(DisplayInfoProperty, value);
            }
        }

        public object ButtonToolTip
        {
            get
            {
                return (GetValue(ButtonToolTipProperty));
            }
            set
            {
                SetValue(ButtonToolTipProperty, value);
            }
        }

        public string ResourcePath
        {
            get
            {
                return ((string)GetValue(ResourcePathProperty));
            }
            set
            {
                SetValue(ResourcePathProperty, value);
            }
        }

        /// <summary>
        /// Runs for changes from any source: bindings, the dialog, paste, drop or the LostFocus
        /// commit.
        /// </summary>
        private static void ResourcePathChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != e.NewValue)
            {
                var textBox = (FileChooserBox)source;
                textBox.SetPath();
            }
        }

        /// <summary>
        /// Does nothing before the template supplies a text box, or when the box already shows the
        /// path, as after LostFocus copies the text into ResourcePath; that commit is thus not
        /// validated or rewritten twice. Otherwise the text, validity and DisplayInfo follow the
        /// new value.
        /// </summary>
        private void SetPath()
        {
            if (null != inputTextBox && inputTextBox.Text != ResourcePath)
            {
                inputTextBox.Text = ResourcePath;
                ValidateResource(ResourcePath);
                SetDisplayInfo();
            }
        }

        public FileChooserResourceType ResourceType
        {
            get
            {
                return ((FileChooserResourceType)GetValue(ResourceTypeProperty));
            }
            set
            {
                SetValue(ResourceTypeProperty, value);
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return ((bool)GetValue(IsReadOnlyProperty));
            }
            set
            {
                SetValue(IsReadOnlyProperty, value);
            }
        }

        public bool SelectOnFocus
        {
            get
            {
                return ((bool)GetValue(SelectOnFocusProperty));
            }
            set
            {
                SetValue(SelectOnFocusProperty, value);
            }
        }

        public bool IsResourceValid
        {
            get
            {
                return ((bool)GetValue(IsResourceValidProperty));
            }
            set
            {
                SetValue(IsResourceValidProperty, value);
            }
        }

        public bool CheckResourceExisting
        {
            get
            {
                return ((bool)GetValue(CheckResourceExistingProperty));
            }
            set
            {
                SetValue(CheckResourceExistingProperty, value);
            }
        }

        public string Filter
        {
            get
            {
                return ((string)GetValue(FilterProperty));
            }
            set
            {
                SetValue(FilterProperty, value);
            }
        }

        public string Description
        {
            get
            {
                return ((string)GetValue(DescriptionProperty));
            }
            set
            {
                SetValue(DescriptionProperty, value);
            }
        }

        /// <summary>
        /// Records that this press is what focuses the text box; a press on an already focused box
        /// leaves isMouseFocus as is and cancels any pending select-all.
        /// </summary>
        private void InputTextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (null == inputTextBox)
            {
                return;
            }
            selectionRequested = false;
            if (!inputTextBox.IsFocused)
            {
                isMouseFocus = true;
            }
        }

        /// <summary>
        /// Completes the mouse-focus sequence. Example: clicking into the unfocused box clears the
        /// selection in GotFocus, and releasing with SelectionLength 0 selects all; pressing,
        /// dragging over three characters and releasing keeps those three selected.
        /// </summary>
        private void InputTextBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (null == inputTextBox)
            {
                return;
            }
            isMouseFocus = false;
            if (selectionRequested)
            {
                selectionRequested = false;
                if (inputTextBox.SelectionLength == 0)
                {
                    inputTextBox.SelectAll();
                }
            }
        }

        private void InputTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (null == inputTextBox)
            {
                return;
            }
            if (SelectOnFocus)
            {
                if (isMouseFocus)
                {
                    isMouseFocus = false;
                    // select only after mouse button has been released
                    selectionRequested = true;
                    inputTextBox.Select(0, 0);
                }
                else
                {
                    // Focus from the keyboard or from code selects everything at once.
                    isMouseFocus = false;
                    inputTextBox.SelectAll();
                }
            }
        }

        /// <summary>
        /// Accepts or reverts each edit. Setting Text in the else branch raises TextChanged again,
        /// and the restored text passes IsValidInput and is saved with the selection the box has
        /// after that assignment.
        /// </summary>
        private void InputTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (IsValidInput())
            {
                savedText = inputTextBox.Text;
                savedSelectionStart = inputTextBox.SelectionStart;
                savedSelectionLength = inputTextBox.SelectionLength;
            }
            else
            {
                // That nested save overwrites the saved selection fields, so the old selection is
                // copied to locals first and reapplied afterwards.
                var selectionStart = savedSelectionStart;
                var selectionLength = savedSelectionLength;
                inputTextBox.Text = savedText;
                inputTextBox.SelectionStart = selectionStart;
                inputTextBox.SelectionLength = selectionLength;
            }
        }

        /// <summary>
        /// Commits typed text. Validity is first reset to false through SetCurrentValue, then set
        /// back to true when existence is not checked.
        /// </summary>
        private void InputTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (IsEnabled)
            {
                SetCurrentValue(IsResourceValidProperty, false);
                if (!CheckResourceExisting)
                {
                    IsResourceValid = true;
                }

                // Empty text clears ResourcePath to null, counts as valid and clears DisplayInfo.
                if (inputTextBox.Text.Length > 0)
                {
                    // When the text already equals ResourcePath, the path is only revalidated, not
                    // reassigned.
                    if (inputTextBox.Text != ResourcePath)
                    {
                        if (CheckResourceExisting)
                        {
                            if (ValidateResource(inputTextBox.Text))
                            {
                                ResourcePath = inputTextBox.Text;
                            }
                            else
                            {
                                // Example: a typed path that does not exist, with the previous
                                // ResourcePath "C:\a.txt", sets ResourcePath to ""; the change
                                // handler then sees different text, empties the box and validates
                                // "" as invalid, so DisplayInfo shows the invalid-value text. If
                                // ResourcePath was already empty, no change fires and the typed
                                // text stays.
                                ResourcePath = "";
                            }
                        }
                        else
                        {
                            ResourcePath = inputTextBox.Text;
                        }                            
                        SetDisplayInfo();                         
                    }
                    else if (CheckResourceExisting)
                    {
                        ValidateResource(ResourcePath);
                    }
                }
                else
                {
                    SetCurrentValue(ResourcePathProperty, null);
                    IsResourceValid = true;
                    SetDisplayInfo();
                }
            }
        }

        /// <summary>
        /// Sets IsResourceValid as a side effect and returns it. A null or empty path is invalid;
        /// OpenFile needs an existing file and Directory an existing directory. A ResourceType
        /// outside the three cases stays invalid.
        /// </summary>
        private bool ValidateResource(string path)
        {
            IsResourceValid = false;
            if (string.IsNullOrEmpty(path))
            {
                return IsResourceValid;
            }

            if (ResourceType == FileChooserResourceType.OpenFile)
            {
                IsResourceValid = File.Exists(path);
            }
            else if (ResourceType == FileChooserResourceType.Directory)
            {
                IsResourceValid = Directory.Exists(path);
            }
            else if (ResourceType == FileChooserResourceType.SaveFile)
            {
                // SaveFile needs only the parent directory: "C:\temp\out.txt" is valid when
                // C:\temp exists even if out.txt does not. For a bare root such as "C:\",
                // GetDirectoryName returns null and Directory.Exists(null) is false.
                IsResourceValid = Directory.Exists(Path.GetDirectoryName(path));
            }

            return IsResourceValid;
        }

        private void InputTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs the LostFocus commit without moving focus.
            if (e.Key == Key.Return)
            {
                InputTextBox_LostFocus(sender, e);
                return;
            }
            // Ctrl+V with files on the clipboard takes the first file's path and marks the key
            // handled so the text box does not paste as well; other clipboard content pastes as
            // text normally.
            if (e.Key == Key.V && (Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                if (Clipboard.ContainsFileDropList())
                {
                    ResourcePath = Clipboard.GetFileDropList()[0];
                    e.Handled = true;
                }
            }
            // F5 opens the same dialog as the selection button.
            if (e.Key == Key.F5)
            {
                ChooseResourceCommand.Execute(null);
                e.Handled = true;
                return;
            }
        }

        private void FileChooserBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Reacts only when focus lands on the control itself, not on one of its children, and
            // then forwards focus to the text box with the whole text selected.
            if (null != inputTextBox && null != e.NewFocus && e.NewFocus.Equals(this))
            {
                inputTextBox.Focus();
                inputTextBox.SelectAll();
            }
        }

        /// <summary>
        /// Created on first access and reused, so the button and F5 share one instance.
        /// </summary>
        private RelayCommand chooseResourceCommandValue;
        private ICommand ChooseResourceCommand
        {
            get
            {
                if (null == chooseResourceCommandValue)
                {
                    chooseResourceCommandValue = new RelayCommand(param => ChooseResource(param));
                }
                return chooseResourceCommandValue;
            }
        }

        /// <summary>
        /// Opens the dialog that matches ResourceType, passing DataContext, the current text and,
        /// for files, Filter; a null or empty result leaves ResourcePath unchanged, and an unknown
        /// ResourceType throws ArgumentOutOfRangeException.
        /// </summary>
        private void ChooseResource(object parameter)
        {
            string selectedPath;
            switch (ResourceType)
            {
                case FileChooserResourceType.OpenFile:
                    selectedPath = ClientServiceManager.Current.GetService<IDialogHelperService>().ChooseFile(DataContext, inputTextBox.Text, Filter);
                    break;
                case FileChooserResourceType.SaveFile:
                    selectedPath = ClientServiceManager.Current.GetService<IDialogHelperService>().ChooseNameOfSaveFile(DataContext, inputTextBox.Text, Filter);
                    break;
                case FileChooserResourceType.Directory:
                    selectedPath = ClientServiceManager.Current.GetService<IDialogHelperService>().ChooseFolderWithSelectedPath(DataContext, inputTextBox.Text);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            if (!(string.IsNullOrEmpty(selectedPath)))
            {
                // Setting ResourcePath triggers SetPath, which copies it into the text box,
                // validates it and updates DisplayInfo.
                ResourcePath = selectedPath;
            }
        }

        /// <summary>
        /// Derives DisplayInfo from validity, path and DisplayMode. Example: "C:\data\report.csv"
        /// gives "report.csv", or the full path when DisplayMode is Fullname; in Fullname mode a
        /// relative path is expanded against the current directory.
        /// </summary>
        private void SetDisplayInfo()
        {
            if (!IsResourceValid)
            {
                DisplayInfo = ExceptionTexts.InvalidValue;
                return;
            }
            if (string.IsNullOrEmpty(ResourcePath))
            {
                DisplayInfo = null;
                return;
            }
            switch (ResourceType)
            {
                case FileChooserResourceType.OpenFile:
                case FileChooserResourceType.SaveFile:
                    // The short name is computed first and overwritten when Fullname is requested.
                    DisplayInfo = new FileInfo(ResourcePath).Name;
                    if (DisplayMode == FileChooserDisplayInfoType.Fullname)
                    {
                        DisplayInfo = new FileInfo(ResourcePath).FullName;
                    }
                    break;
                case FileChooserResourceType.Directory:
                    DisplayInfo = new DirectoryInfo(ResourcePath).Name;
                    if (DisplayMode == FileChooserDisplayInfoType.Fullname)
                    {
                        DisplayInfo = new DirectoryInfo(ResourcePath).FullName;
                    }
                    break;
            }
        }

        /// <summary>
        /// True for empty text and for text with none of Path.GetInvalidPathChars(); also true
        /// before the template supplies a text box.
        /// </summary>
        private bool IsValidInput()
        {
            if (null != inputTextBox)
            {
                if (inputTextBox.Text.Length == 0)
                {
                    return true;
                }
                if (inputTextBox.Text.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// When the control expects a directory, it returns before any drop effect is set.
        /// Otherwise it accepts only a DataObject with at least one format that holds a file drop
        /// list, offering Copy with a highlight adorner.
        /// </summary>
        public void DragOver(IDropInfo dropInfo)
        {
            if(ResourceType == FileChooserResourceType.Directory)
            {
                return;
            }

            if (!(dropInfo.Data is DataObject dataObject) ||
                !dataObject.GetFormats().Any() ||
                !dataObject.ContainsFileDropList()) return;

            dropInfo.Effects = DragDropEffects.Copy;
            dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
        }

        public void Drop(IDropInfo dropInfo)
        {
            if (dropInfo.Data is DataObject dataObject &&
                dataObject.GetFormats().Any() &&
                dataObject.ContainsFileDropList())
            {
                // Only the first path of the dropped list is used; further entries are ignored.
                ResourcePath = dataObject.GetFileDropList()[0];
            }
        }

        void IDropTarget.DragEnter(IDropInfo dropInfo)
        {
            //nothing to do
        }

        void IDropTarget.DragLeave(IDropInfo dropInfo)
        {
            //nothing to do
        }
    }
}
