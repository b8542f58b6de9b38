/*
 * Shows a chosen document-management file in a templated text box, and lets the user pick one
 * through the file service's chooser (by button or F5) or clear it. The chosen file is held in
 * FileModel, which binds two-way by default. Each FileModel change recomputes DisplayPath and,
 * once the control is initialized, moves the file to the front of a recent-files list of at most
 * ten entries. Every change to that list is written to user settings under a fixed key plus
 * ContextKey. Initialization runs once, on whichever of Loaded and OnApplyTemplate comes first,
 * and loads the list. With PreselectLastFile set, it also applies the newest stored file, but only
 * after a background-priority callback that follows a DataContextChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using GongSolutions.Wpf.DragDrop;
using Renbevia.Core;
using Renbevia.ModuleBase.Resources;

namespace Renbevia.ModuleBase.Controls;

[TemplatePart(Name = partRootElement, Type = typeof(FrameworkElement))]
[TemplatePart(Name = partDisplayTextBox, Type = typeof(TextBox))]
[TemplatePart(Name = partSelectionButton, Type = typeof(InlineIconButton))]
[TemplatePart(Name = partRemoveChoiceButton, Type = typeof(InlineIconButton))]
public class DmsFileChooserBox : Control, IDropTarget
{
	/// <summary>
	/// Makes Initialize run LoadSettings only once. It also stops the FileModel callback from
	/// touching the recent list before the stored list has been loaded.
	/// </summary>
	bool wasInitialized = false;
	/// <summary>
	/// Fixed settings key shared by all instances; the ContextKey passed with it keeps separate
	/// lists for separate uses.
	/// </summary>
	const string settingsKey = "Renbevia.ModuleBase.Controls.DmsFileChooserBox";
	/// <summary>
	/// File taken from the stored list that is waiting to be applied; PreselectFile clears it once
	/// it has been applied.
	/// </summary>
	IDmsFileModel preselectFile;
	/// <summary>
	/// Set only by the deferred DataContextChanged callback; until then PreselectFile applies
	/// nothing.
	/// </summary>
	private bool bindingCompleted;

	public static readonly DependencyProperty
		ButtonToolTipProperty = DependencyProperty.Register
		("ButtonToolTip", typeof(object), typeof(DmsFileChooserBox),
		 null);

	public static readonly DependencyProperty
		IsResourceValidProperty = DependencyProperty.Register
		("IsResourceValid", typeof(bool), typeof(DmsFileChooserBox),
		 new PropertyMetadata(true));

	public static readonly DependencyProperty
		SelectFileTypeProperty = DependencyProperty.Register
		("SelectFileType", typeof(SelectFileType), typeof(DmsFileChooserBox),
		 new FrameworkPropertyMetadata(SelectFileType.File));

	/// <summary>
	/// Two-way by default, so a selection made inside the control flows back to the bound source;
	/// the callback keeps DisplayPath and the recent list in step.
	/// </summary>
	public static readonly DependencyProperty
		FileModelProperty = DependencyProperty.Register
		("FileModel", typeof(IDmsFileModel), typeof(DmsFileChooserBox),
		 new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, FileModelPropertyChangedCallback));

	public static readonly DependencyProperty
		CanRemoveChoiceProperty = DependencyProperty.Register
		("CanRemoveChoice", typeof(bool), typeof(DmsFileChooserBox),
		 new PropertyMetadata(false));

	const string partRootElement = "RootElement";
	const string partDisplayTextBox = "PART_DisplayTextBox";
	const string partSelectionButton = "PART_SelectionButton";
	const string partRemoveChoiceButton = "PART_RemoveChoiceButton";

	FrameworkElement rootElement;
	TextBox displayTextBox;
	InlineIconButton selectionButton;

	private Renbevia.Core.RelayCommand openChooserCommandValue;

	private Renbevia.Core.RelayCommand removeChoiceCommandValue;

	/// <summary>
	/// Derived from FileModel by its change callback for the template to show; it is not meant to
	/// be set from outside.
	/// </summary>
	internal static readonly DependencyProperty
		DisplayPathProperty = DependencyProperty.Register
		("DisplayPath", typeof(string), typeof(DmsFileChooserBox),
		 new PropertyMetadata(string.Empty));

	/// <summary>
	/// Newest-first recent files; its change callback persists the list every time the value is
	/// replaced.
	/// </summary>
	public static readonly DependencyProperty
		LastSelectedFilesProperty = DependencyProperty.Register
		("LastSelectedFiles", typeof(List<SerializableDmsFileModel>),
		 typeof(DmsFileChooserBox),
		 new PropertyMetadata(new List<SerializableDmsFileModel>(), LastSelectedFilesPropertyChangedCallback));

	public static readonly DependencyProperty
		CanChooseLastSelectedFilesProperty = DependencyProperty.Register
		("CanChooseLastSelectedFiles", typeof(bool),
		 typeof(DmsFileChooserBox), new PropertyMetadata(false));

	public static readonly DependencyProperty
		ContextKeyProperty = DependencyProperty.Register
		("ContextKey", typeof(string),
		 typeof(DmsFileChooserBox), new PropertyMetadata(null));

	public static readonly DependencyProperty
		PreselectLastFileProperty = DependencyProperty.Register
		("PreselectLastFile", typeof(bool),
		 typeof(DmsFileChooserBox), new PropertyMetadata(false));

	static DmsFileChooserBox()
	{
		DefaultStyleKeyProperty.OverrideMetadata(typeof(DmsFileChooserBox), new FrameworkPropertyMetadata(typeof(DmsFileChooserBox)));
		ChooseFromLastSelectFilesCommand = new RoutedCommand("ChooseFromLastSelectFilesCommand", typeof(DmsFileChooserBox));
	}

	/// <summary>
	/// CommandBindings wires the routed command to this instance, so
	/// ChooseFromLastSelectFilesCommand executes here when raised inside the control.
	/// </summary>
	public DmsFileChooserBox()
	{
		IsTabStop = false;
		Focusable = true;
		CommandBindings.Add(new CommandBinding(ChooseFromLastSelectFilesCommand, ChooseFromLastSelectFiles));
		Loaded += DmsFileChooserBox_Loaded;
		DataContextChanged += DmsFileChooserBox_DataContextChanged;
	}

	/// <summary>
	/// Queued at Background priority, so this runs after the pending data-context work; it then
	/// releases any preselection queued by LoadSettings.
	/// </summary>
	private void DmsFileChooserBox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
	{
		Dispatcher.BeginInvoke(
			new Action(() =>
			{
				this.bindingCompleted = true;
				this.PreselectFile();
			}), DispatcherPriority.Background);

	}

	public static RoutedCommand ChooseFromLastSelectFilesCommand { get; }

	/// <summary>
	/// The command parameter must be an IDmsFileModel or null, since the cast throws otherwise.
	/// With null nothing happens. A file the service says does not exist in this DataContext
	/// triggers a blocking error message showing its display path, a backslash and its name, and
	/// FileModel stays unchanged.
	/// </summary>
	private void ChooseFromLastSelectFiles(object sender, ExecutedRoutedEventArgs e)
	{
		IDmsFileModel file = (IDmsFileModel)e.Parameter;
		var fileService = ClientServiceManager.Current.GetService<IDmsFileService>();
		if (file != null && !fileService.FileExists(this.DataContext, file.FileId))
		{
			ClientServiceManager.Current.GetService<IMessageService>().ShowBlockingMessage(
			Application.Current, string.Format(Texts.FileDoesNotExist, GetDisplayName(file.LongPath) + "\\" + file.NameWithFileType), MessageIntention.Error);
			return;
		}

		if (file != null)
			this.SetCurrentValue(FileModelProperty, file);
	}

	private void DmsFileChooserBox_Loaded(object sender, RoutedEventArgs e)
	{
		this.Initialize();
	}

	/// <summary>
	/// Registers this control as its own drop handler. Template parts are looked up only when
	/// RootElement is present, and each missing part is skipped. Initialize is also called here
	/// because the template can be applied before or after Loaded.
	/// </summary>
	public override void OnApplyTemplate()
	{
		base.OnApplyTemplate();
		this.SetValue(GongSolutions.Wpf.DragDrop.DragDrop.IsDropTargetProperty, true);
		this.SetValue(GongSolutions.Wpf.DragDrop.DragDrop.DropHandlerProperty, this);
		this.rootElement = this.GetTemplateChild(partRootElement) as FrameworkElement;
		if (this.rootElement != null)
		{

			this.displayTextBox = this.GetTemplateChild(partDisplayTextBox) as TextBox;
			if (this.displayTextBox != null)
			{
				this.displayTextBox.KeyDown += DisplayTextBox_KeyDown;
			}
			this.selectionButton = this.GetTemplateChild(partSelectionButton) as InlineIconButton;
			if (this.selectionButton != null)
			{
				this.selectionButton.Command = this.OpenChooserCommand;
			}
			var removeChoiceButton = this.GetTemplateChild(partRemoveChoiceButton) as InlineIconButton;
			if (removeChoiceButton != null)
			{
				removeChoiceButton.Command = this.RemoveChoiceCommand;
			}
		}
		this.Initialize();
	}

	/// <summary>
	/// The finally block marks the control initialized even when LoadSettings throws, for example
	/// over a missing ContextKey, so a second call from Loaded does not run it again. The exception
	/// itself still propagates.
	/// </summary>
	private void Initialize()
	{
		if (this.wasInitialized)
		{
			return;
		}

		try
		{
			this.LoadSettings();
		}
		finally
		{
			this.wasInitialized = true;
		}
	}

	/// <summary>
	/// Does nothing when both recent-file features are off, and throws when ContextKey is empty.
	/// Failures from the settings service are caught and leave the current list in place. Assigning
	/// the loaded list fires the list callback, which saves it again.
	/// </summary>
	private void LoadSettings()
	{
		if (!this.CanChooseLastSelectedFiles && !this.PreselectLastFile)
		{
			return;
		}

		if (string.IsNullOrEmpty(this.ContextKey))
		{
			throw new InvalidOperationException("Wenn CanChooseLastSelectedFiles oder PreselectLastFile auf true ist, muss ContextKey zur Persistierung von LastSelectedFiles gesetzt sein.");
		}

		try
		{
			this.SetCurrentValue(
				LastSelectedFilesProperty,
				ClientServiceManager.Current.GetService<IUserSettingsService>().GetUserSettings<List<SerializableDmsFileModel>>(
					Application.Current, settingsKey, this.ContextKey)
					?? new List<SerializableDmsFileModel>());

			// A stored list leads to preselecting its first, newest entry. An empty list with a
			// FileModel already bound starts the list with that file.
			if (this.LastSelectedFiles.Any())
			{
				if (this.PreselectLastFile)
				{
					this.preselectFile = this.LastSelectedFiles[0];
					this.PreselectFile();
				}
			}
			else if (this.FileModel != null)
			{
				this.UpdateLastSelectedFiles(this.FileModel);
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Needs both a pending file and a completed binding pass. It is called from LoadSettings and
	/// from the deferred DataContextChanged callback, so whichever of the two comes second applies
	/// the file. SetCurrentValue changes the value without replacing a binding on FileModel.
	/// </summary>
	private void PreselectFile()
	{
		if (this.preselectFile != null && this.bindingCompleted)
		{
			this.SetCurrentValue(FileModelProperty, this.preselectFile);
			this.preselectFile = null;
		}
	}

	/// <summary>
	/// Follows the same guard and ContextKey rule as LoadSettings; errors from the service are
	/// caught, so a failed save leaves only the in-memory list.
	/// </summary>
	private void SaveSettings()
	{
		if (!this.CanChooseLastSelectedFiles && !this.PreselectLastFile)
		{
			return;
		}

		if (string.IsNullOrEmpty(this.ContextKey))
		{
			throw new InvalidOperationException("Wenn CanChooseLastSelectedFiles oder PreselectLastFile auf true ist, muss ContextKey zur Persistierung von LastSelectedFiles gesetzt sein.");
		}

		try
		{
			ClientServiceManager.Current.GetService<IUserSettingsService>()
				.SetUserSettings(
					Application.Current, settingsKey, this.LastSelectedFiles, this.ContextKey);
		}
		catch (Exception)
		{
		}
	}

	public object ButtonToolTip
	{
		get => this.GetValue(ButtonToolTipProperty);
		set => this.SetValue(ButtonToolTipProperty, value);
	}

	public bool IsResourceValid
	{
		get => (bool)this.GetValue(IsResourceValidProperty);
		set => this.SetValue(IsResourceValidProperty, value);
	}

	public SelectFileType SelectFileType
	{
		get => (SelectFileType)this.GetValue(SelectFileTypeProperty);
		set => this.SetValue(SelectFileTypeProperty, value);
	}

	private static void FileModelPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		var box = (DmsFileChooserBox)d;
		// A null file or a null LongPath gives an empty DisplayPath; otherwise the service's
		// display name for the path is placed into the Texts.TextDmsFileChooserBoxDisplayPath
		// format.
		string path = (box.FileModel?.LongPath == null ? null : string.Format(Texts.TextDmsFileChooserBoxDisplayPath, GetDisplayName(box.FileModel.LongPath))) ?? string.Empty;
		box.SetCurrentValue(DisplayPathProperty, path);

		if (box.FileModel != null && box.wasInitialized)
		{
			box.UpdateLastSelectedFiles(box.FileModel);
		}
	}

	private static string GetDisplayName(IDmsLongPath path)
	{
		var fileService = ClientServiceManager.Current.GetService<IDmsFileService>();
		return fileService.ToDisplayName(path);

	}

	public IDmsFileModel FileModel
	{
		get => (IDmsFileModel)this.GetValue(FileModelProperty);
		set => this.SetValue(FileModelProperty, value);
	}

	public bool CanRemoveChoice
	{
		get => (bool)this.GetValue(CanRemoveChoiceProperty);
		set => this.SetValue(CanRemoveChoiceProperty, value);
	}

	/// <summary>
	/// Created on first access and cached, so the selection button and the F5 key share one command
	/// instance.
	/// </summary>
	public ICommand OpenChooserCommand => this.openChooserCommandValue ?? (this.openChooserCommandValue = new Renbevia.Core.RelayCommand(param => this.OpenChooser(), "OpenChooserCommand"));

	/// <summary>
	/// Passes the current path as a one-element list, together with the current FileId and the
	/// default mandator filter, so the chooser can start at the current choice. A null result, such
	/// as a cancelled dialog, keeps the current selection.
	/// </summary>
	private void OpenChooser()
	{
		var fileService = ClientServiceManager.Current.GetService<IDmsFileService>();

		IDmsFileModel file = fileService.SelectFile(
			this.DataContext, SelectFileType, this.FileModel?.LongPath == null ? null : new List<IDmsLongPath>() { this.FileModel.LongPath }, this.FileModel?.FileId, MandatorFilterOptions.Default());

		if (file != null)
		{
			this.SetCurrentValue(FileModelProperty, file);
		}
	}

	/// <summary>
	/// The new file goes first, an equal entry is dropped, and the list is cut to ten. Example:
	/// [A,B,C] plus B gives [B,A,C]; ten entries plus a new X give X and the first nine old ones.
	/// Each call assigns a new list, so settings are saved.
	/// </summary>
	private void UpdateLastSelectedFiles(IDmsFileModel newFile)
	{
		if (!this.CanChooseLastSelectedFiles && !this.PreselectLastFile)
		{
			return;
		}

		var rest = this.LastSelectedFiles.Where(file => !IsSame(file, newFile));

		this.SetCurrentValue(LastSelectedFilesProperty,
			new List<SerializableDmsFileModel>(
				new SerializableDmsFileModel[] { new SerializableDmsFileModel(newFile) }
					.Concat(rest).Take(10)));
	}

	/// <summary>
	/// Two entries match only when both LongPath and FileId are equal by object.Equals.
	/// </summary>
	private static bool IsSame(IDmsFileModel fileA, IDmsFileModel fileB)
	{
		return Equals(fileA.LongPath, fileB.LongPath) && Equals(fileA.FileId, fileB.FileId);
	}

	/// <summary>
	/// CanExecute is true only while a file is selected.
	/// </summary>
	public ICommand RemoveChoiceCommand => this.removeChoiceCommandValue ?? (this.removeChoiceCommandValue = new Renbevia.Core.RelayCommand(param => this.RemoveChoice(), param => this.FileModel != null, "RemoveChoiceCommand"));

	private void RemoveChoice()
	{
		this.SetCurrentValue(FileModelProperty, null);
	}

	/// <summary>
	/// F5 in the text box opens the chooser; marking the key handled keeps it from bubbling
	/// further.
	/// </summary>
	private void DisplayTextBox_KeyDown(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.F5)
		{
			this.OpenChooserCommand.Execute(null);
			e.Handled = true;
		}
	}

	public void DragOver(IDropInfo dropInfo)
	{
	}

	public void Drop(IDropInfo dropInfo)
	{
	}

	void IDropTarget.DragEnter(IDropInfo dropInfo)
	{
	}

	void IDropTarget.DragLeave(IDropInfo dropInfo)
	{
	}

	internal string DisplayPath
	{
		get => (string)this.GetValue(DisplayPathProperty);
		set => this.SetValue(DisplayPathProperty, value);
	}

	public List<SerializableDmsFileModel> LastSelectedFiles
	{
		get => (List<SerializableDmsFileModel>)this.GetValue(LastSelectedFilesProperty);
		set => this.SetValue(LastSelectedFilesProperty, value);
	}

	/// <summary>
	/// Fires on every assignment of the list, including the one made while loading, and writes it
	/// through SaveSettings.
	/// </summary>
	private static void LastSelectedFilesPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		((DmsFileChooserBox)d).SaveSettings();
	}

	public bool CanChooseLastSelectedFiles
	{
		get => (bool)this.GetValue(CanChooseLastSelectedFilesProperty);
		set => this.SetValue(CanChooseLastSelectedFilesProperty, value);
	}

	public string ContextKey
	{
		get => (string)this.GetValue(ContextKeyProperty);
		set => this.SetValue(ContextKeyProperty, value);
	}

	public bool PreselectLastFile
	{
		get => (bool)this.GetValue(PreselectLastFileProperty);
		set => this.SetValue(PreselectLastFileProperty, value);
	}

}
