/*
 * Provides a WPF date entry control built from a text box, a drop-down Calendar in a Popup and a
 * quick-select list inherited from QuickSelectBaseControl. Every edit is checked, and text that
 * fails IsValidInput is replaced by the last text that passed. On Return, Escape, InputMode
 * changes and focus loss, SetDate normalises the text with a mode-specific DateProvider and parses
 * it into Date in SetDateFromText. Date changes flow back into the text through DateChangedHandler
 * and SetTextFromDate, while calendar picks travel through SelectedDate and reach Date only once
 * IsDropDownOpen is false. Most event handlers are attached in OnApplyTemplate, detached and
 * re-attached in Loaded, and detached in Unloaded.
 */
#pragma warning disable IDE0052 // Remove unread private members
namespace Renbevia.ModuleBase.Controls
{
    using Renbevia.Core;
    using System;
    using System.ComponentModel;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;

	/// <summary>
	/// Represents a textbox which has date appearance.
	/// </summary>
	[TemplatePart(Name = partRootElement, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = partDateTextBox, Type = typeof(TextBox))]
    [TemplatePart(Name = partDropDownButton, Type = typeof(ToggleButton))]
    [TemplatePart(Name = partPopup, Type = typeof(Popup))]
    [TemplatePart(Name = partCalendar, Type = typeof(Calendar))]
	[TemplatePart(Name = partTodayButton, Type = typeof(InlineIconButton))]
	public class DateBox : QuickSelectBaseControl
    {
        /// <summary>
        /// Template part names looked up in OnApplyTemplate. The other parts are read only when
        /// RootElement is found. The text box and drop-down button are then used without a null
        /// check, so a template that has RootElement must provide both with the right types or
        /// OnApplyTemplate throws; the popup, calendar and today button are optional.
        /// </summary>
        private const string partRootElement = "RootElement";
        private const string partDateTextBox = "PART_DateTextBox";
        private const string partDropDownButton = "PART_DropDownButton";
        private const string partPopup = "PART_Popup";
        private const string partCalendar = "PART_Calendar";
		private const string partTodayButton = "PART_TodayButton";

		/// <summary>
		/// Accepts digits only, and also the empty string; IsValidInput uses it in Year mode so
		/// that any date separator is rejected there.
		/// </summary>
		private static Regex validYearCharacters = new Regex("^[0-9]*$");
        /// <summary>
        /// F5 toggles the drop-down, and Escape closes it and restores the previous date (see
        /// DateTextBox_KeyDown). These fields are static, so assigning them from a subclass changes
        /// the keys for every DateBox instance.
        /// </summary>
        protected static Key defaultDropDownOpenKey = Key.F5;
        protected static Key defaultDropDownCloseKey = Key.Escape;

        // Template parts
        private FrameworkElement rootElement;
        /// <summary>
        /// Template parts; each stays null until OnApplyTemplate finds it, which is why most
        /// handlers and helpers check them before use.
        /// </summary>
        private TextBox dateTextBox;
        private ToggleButton dropDownButton;
        private Popup popupElement;
        private Calendar calendar;
		private InlineIconButton todayButton;
		/// <summary>
		/// Provider built by the latest SetDate for the current InputMode; it is replaced on every
		/// call that gets past the blank-text check.
		/// </summary>
		private DateProvider dateProvider;
        /// <summary>
        /// Set when a left click lands on the unfocused text box. DateField_GotFocus, raised during
        /// that click, then defers select-all to the mouse-up instead of selecting at once, and
        /// selectionRequested carries that deferral to DateField_PreviewMouseLeftButtonUp.
        /// </summary>
        private bool isMouseFocus;
        /// <summary>
        /// Snapshot of the last text that passed IsValidInput, kept together with its caret and
        /// selection in savedSelectionStart and savedSelectionLength; DateTextBox_TextChanged
        /// writes it back whenever an edit fails validation.
        /// </summary>
        private string savedText = string.Empty;
        /// <summary>
        /// The non-null Date that SetDateFromText saw before it parsed new text. Escape restores
        /// Date from it, a switch to DayMonthYear rebuilds the text from it, and every provider in
        /// SetDateFromText receives it alongside the text.
        /// </summary>
        private DateTime? oldDateValue;
        /// <summary>
        /// Date captured in DateField_GotFocus. DateField_LostFocus compares its calendar day with
        /// the new Date to decide whether to add a recent quick-select item. A null value compares
        /// as the day of DateTime.MinValue, so any date entered into an empty field counts as a
        /// change.
        /// </summary>
        private DateTime? DateOnEnterFocus;
        private int savedSelectionStart;
        private int savedSelectionLength;
        private bool selectionRequested;
        /// <summary>
        /// Flipped on every opening of the popup in PopUp_IsOpenChanged and set back to true in
        /// Popup_Closed. Normally an opening finds it true and sets it false. If an opening finds
        /// it still false, no Closed has come since the last opening, and the drop-down button is
        /// unchecked instead.
        /// </summary>
        private bool readyToReopen = true;

        /// <summary>
        /// Initializes static members of the <see cref="DateBox" /> class.
        /// </summary>
        static DateBox()
        {
            // Makes the theme look up the style keyed by DateBox, which supplies the template
            // whose parts OnApplyTemplate reads.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateBox), new FrameworkPropertyMetadata(typeof(DateBox)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DateBox" /> class.
        /// </summary>
        public DateBox()
		{
			// must be true to get is working with quick select
			this.Focusable = true;
			// The DateBox itself is skipped by Tab; when it does receive keyboard focus,
			// DateBox_GotKeyboardFocus passes focus on to the text box or to the open calendar.
			IsTabStop = false;
		}

		/// <summary>
		/// Signals that a new visual tree has been applied.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Removing before adding keeps a single Loaded subscription when the template is
			// applied more than once.
			this.Loaded -= this.DateBox_Loaded;
			this.Loaded += this.DateBox_Loaded;

			// Without a RootElement part nothing is wired and quick select is not initialised; the
			// helper calls below then return early because dateTextBox is null.
			this.rootElement = this.GetTemplateChild(partRootElement) as FrameworkElement;
			if (this.rootElement != null)
			{
				this.dateTextBox = (TextBox)this.GetTemplateChild(partDateTextBox);
				this.dateTextBox.PreviewMouseLeftButtonDown += this.DateField_PreviewMouseLeftButtonDown;
				this.dateTextBox.PreviewMouseLeftButtonUp += this.DateField_PreviewMouseLeftButtonUp;
				this.dateTextBox.GotFocus += this.DateField_GotFocus;
				this.dateTextBox.LostFocus += this.DateField_LostFocus;
				this.dateTextBox.TextChanged += this.DateTextBox_TextChanged;

				this.dropDownButton = (ToggleButton)this.GetTemplateChild(partDropDownButton);
				this.dropDownButton.IsMouseCapturedChanged += this.DropDownButton_IsMouseCapturedChanged;

				this.popupElement = this.GetTemplateChild(partPopup) as Popup;
				if (this.popupElement != null)
				{
					this.popupElement.Opened += this.Popup_Opened;
					this.popupElement.Closed += this.Popup_Closed;

					// The IsOpen change is watched through a DependencyPropertyDescriptor rather
					// than an event. RemoveHandlers calls RemoveValueChanged for the same handler,
					// and DateBox_Loaded adds it again.
					DependencyPropertyDescriptor.FromProperty(Popup.IsOpenProperty, typeof(Popup)).AddValueChanged(this.popupElement, this.PopUp_IsOpenChanged);
				}

				// Get calendar
				this.calendar = this.GetTemplateChild(partCalendar) as Calendar;
				if (this.calendar != null)
				{
					this.calendar.DisplayModeChanged += this.Calendar_DisplayModeChanged;
					this.calendar.PreviewKeyDown += this.Calendar_PreviewKeyDown;
					this.calendar.MouseDoubleClick += this.Calendar_MouseDoubleClick;
					this.calendar.IsMouseCaptureWithinChanged += this.Calendar_IsMouseCaptureWithinChanged;
				}

				this.todayButton = this.GetTemplateChild(partTodayButton) as InlineIconButton;
				if (this.todayButton != null)
				{
					// The command instance is created once (see SetTodayDateCommand), and its
					// CanExecute follows IsTodayButtonVisibled.
					this.todayButton.Command = this.SetTodayDateCommand;
				}


				// Attach event handlers
				this.GotKeyboardFocus += this.DateBox_GotKeyboardFocus;
                // These handlers and the part handlers above are also attached in DateBox_Loaded,
                // which first calls RemoveHandlers, so after loading each one is subscribed once.
                // The drop-down button capture handler and the today button command are set only
                // here.
                this.KeyDown += this.DateTextBox_KeyDown;
                this.PreviewMouseDown += this.DateTextBox_PreviewMouseDown;
                this.Unloaded -= this.DateBox_Unloaded;
                this.Unloaded += this.DateBox_Unloaded;

                // Init the quick select base control
                this.InitializeQuickSearch(this.dateTextBox, new DateBoxQuickSelectProvider(this.InputMode, this.DateBoxUsage));
                // quickSelect is set up by InitializeQuickSearch just above, with a
                // DateBoxQuickSelectProvider built from the InputMode and DateBoxUsage current at
                // this moment. DateBox_Loaded repeats that setup.
                quickSelect.KeyVisibility = System.Windows.Visibility.Collapsed;
            }

            // These run even without a RootElement, in which case they return immediately.
            this.SetMaxLengthAndCalendarMode();
            this.SetPaddingbyDateTextBox();

            // A Date that arrived before the template, for example from a binding, could not be
            // shown because SetTextFromDate needs the text box, so it is written now.
            if (this.Date.HasValue)
            {
                this.SetTextFromDate();
            }
        }

        #region InputMode

        /// <summary>
        /// Gets or sets the field that is represented by this <see cref="DateBox" />.
        /// </summary>
        public DateInputMode InputMode
        {
            get { return (DateInputMode)GetValue(InputModeProperty); }
            set { SetValue(InputModeProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="InputMode" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty InputModeProperty =
            DependencyProperty.Register("InputMode", typeof(DateInputMode), typeof(DateBox),
            new PropertyMetadata(DateInputMode.DayMonthYear, InputModeChangedHandler));

        /// <summary>
        /// Ignored until the template has supplied the text box. Otherwise it adjusts MaxLength and
        /// the calendar view. When switching to DayMonthYear, it refills the text from
        /// oldDateValue, or else from Date, in the new mode's format, so that the full stored date
        /// rather than the narrower text is reparsed by SetDate. Other target modes keep the
        /// current text and let SetDate reparse it under the new mode.
        /// </summary>
        private static void InputModeChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            DateBox c = source as DateBox;
            if (c == null || c.dateTextBox == null)
            {
                return;
            }

            ((DateBox)source).SetMaxLengthAndCalendarMode();

            // only recalculate the date when it's different than before
            if (e.NewValue != e.OldValue)
            {
                // if we are in dayMonthYear mode, we put the old value that was very likely entered by the user correctly. Better than nothing.
                if (((DateInputMode)e.NewValue) == DateInputMode.DayMonthYear)
                {
                    // Inside the callback c.InputMode already holds the new value, so this is the
                    // DayMonthYear format.
                    string format = DateProvider.GetFormat(c.InputMode);
                    if (c.oldDateValue.HasValue)
                    {
                        c.dateTextBox.Text = (c.oldDateValue.Value.ToString(format));
                    }
                    else if (c.Date.HasValue)
                    {
                        c.dateTextBox.Text = (c.Date.Value.ToString(format));
                    }
                }

                ((DateBox)source).SetDate();
            }
        }

        #endregion

        #region HasError

        /// <summary>
        /// Gets or sets a value that defines whether input has error.
        /// </summary>
        public bool HasError
        {
            // Set to true by SetDate when the provider reports invalid text, and cleared at the
            // start of parsing any non-blank text; blank text leaves the previous value untouched.
            get { return (bool)GetValue(HasErrorProperty); }
            set { SetValue(HasErrorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="HasError" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty HasErrorProperty =
            DependencyProperty.Register("HasError", typeof(bool), typeof(DateBox));

        #endregion

        #region SelectOnFocus

        /// <summary>
        /// Gets or sets a value that defines whether text in input field is selected when value
        /// gets focus.
        /// </summary>
        public bool SelectOnFocus
        {
            // Read only in DateField_GotFocus. When true, keyboard focus selects all text, and
            // mouse focus selects all on mouse-up unless the user dragged a selection. When false,
            // the selection is left as WPF sets it.
            get { return (bool)GetValue(SelectOnFocusProperty); }
            set { SetValue(SelectOnFocusProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="SelectOnFocus" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectOnFocusProperty =
            DependencyProperty.Register("SelectOnFocus", typeof(bool), typeof(DateBox), new PropertyMetadata(true));

        #endregion

        #region Date

        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        public DateTime? Date
        {
            // Binds two-way by default. Written by SetDateFromText after parsing, by SetDate for
            // blank text, by the plus, minus, H and Escape keys, by the today command and by
            // SetDateFromCalendar; each change is formatted back into the text.
            get { return (DateTime?)GetValue(DateProperty); }
            set { SetValue(DateProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Date" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty DateProperty =
            DependencyProperty.Register("Date", typeof(DateTime?), typeof(DateBox), new FrameworkPropertyMetadata
            {
                DefaultValue = null,
                PropertyChangedCallback = DateChangedHandler,
                BindsTwoWayByDefault = true

            });

        /// <summary>
        /// Every accepted change of Date is pushed into the text box by SetTextFromDate. Without a
        /// template this does nothing, and OnApplyTemplate or DateBox_Loaded writes the text later.
        /// </summary>
        private static void DateChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // set text from date only when it's different than before
            if (e.NewValue != e.OldValue)
            {
                ((DateBox)source).SetTextFromDate();
            }
        }

        #endregion

        #region ButtonToolTip

        /// <summary>
        /// Gets or sets a value used as the tooltip of dropdown button.
        /// </summary>
        public object ButtonToolTip
        {
            get { return GetValue(ButtonToolTipProperty); }
            set { SetValue(ButtonToolTipProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ButtonToolTip" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ButtonToolTipProperty =
            DependencyProperty.Register("ButtonToolTip", typeof(object), typeof(DateBox));

        #endregion

        #region IsDropdownOpen

        /// <summary>
        /// Gets or sets a value that defines whether dropdown is open.
        /// </summary>
        public bool IsDropDownOpen
        {
            // Toggled by F5 and cleared by Escape, outside clicks, calendar commits and loss of
            // mouse capture. The calendar handlers clear it before calling SetDateFromCalendar,
            // which copies SelectedDate into Date only while this is false.
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="IsDropDownOpen" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(DateBox),
            new PropertyMetadata(new PropertyChangedCallback(IsDropDownOpenChangedHandler)));

        private static void IsDropDownOpenChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion

        #region ButtonVisibility

        /// <summary>
        /// Gets or sets the dropdown button visibility.
        /// </summary>
        public Visibility ButtonVisibility
        {
            get { return (Visibility)GetValue(ButtonVisibilityProperty); }
            set { SetValue(ButtonVisibilityProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ButtonVisibility" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ButtonVisibilityProperty =
            DependencyProperty.Register("ButtonVisibility", typeof(Visibility), typeof(DateBox),
            new PropertyMetadata(Visibility.Visible, ButtonVisibilityChangedHandler));

        private static void ButtonVisibilityChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((DateBox)source).SetPaddingbyDateTextBox();
        }
        #endregion

        #region CalendarSelectedDate
        /// <summary>
        /// Date chosen in the calendar. Popup_Opened and Calendar_DisplayModeChanged write it. A
        /// change calls SetDateFromCalendar, which does nothing while the drop-down is open, so
        /// browsing the calendar leaves Date alone until a commit closes it.
        /// </summary>
        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CalendarSelectedDate.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SelectedDateProperty =
            DependencyProperty.Register("SelectedDate", typeof(DateTime?), typeof(DateBox),
            new PropertyMetadata(new PropertyChangedCallback(SelectedDateChangedHandler)));

        private static void SelectedDateChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // set text from date only when it's different than before
            if (e.NewValue != e.OldValue)
            {
                ((DateBox)source).SetDateFromCalendar();
            }
        }

        #endregion

        #region DateBoxUsage
        /// <summary>
        /// Gets or sets the use of the date box
        /// </summary>
        public DateBoxUsage DateBoxUsage
        {
            // Passed to the MonthYear, DayMonth and DayMonthYear providers and to the quick-select
            // provider; the Year provider does not receive it.
            get { return (DateBoxUsage)GetValue(DateBoxUsageProperty); }
            set { SetValue(DateBoxUsageProperty, value); }
        }

        // Using a DependencyProperty as the backing store for DateBoxUse.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DateBoxUsageProperty =
            DependencyProperty.Register("DateBoxUsage", typeof(DateBoxUsage), typeof(DateBox), new PropertyMetadata(DateBoxUsage.Standard));
        #endregion

        #region IsRequired
        /// <summary>
        /// Gets or sets if the mandatory checkbox is visible
        /// </summary>
        public RequiredMode IsRequired
        {
            get { return (RequiredMode)GetValue(IsRequiredProperty); }
            set { SetValue(IsRequiredProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsRequired.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsRequiredProperty =
            DependencyProperty.Register("IsRequired", typeof(RequiredMode), typeof(DateBox), new PropertyMetadata(RequiredMode.None));

        #endregion

        #region SetTodayDateCommand
        /// <summary>
        /// Created on first access by ??= and then reused, so the today button and any other
        /// consumer share one command.
        /// </summary>
        private RelayCommand setTodayDateCommandValue;

        /// <summary>
        /// Gets a command which allows the user to set the date of today
        /// e.g. customer have not specified a anniversary date => user can set the date of today as anniversary date
        /// </summary>
        public ICommand SetTodayDateCommand => this.setTodayDateCommandValue ??= new RelayCommand(this.SetTodayDate, this.CanSetTodayDate);

        /// <summary>
        /// Determines if an user can set the today date as date value
        /// </summary>
        /// <param name="parameter">parameter object</param>
        /// <returns>Returns true if a user can set a todays date as date => false otherwise</returns>
        public bool CanSetTodayDate(object parameter)
        {
            // The parameter is ignored; the command is executable only while IsTodayButtonVisibled
            // is true.
            return this.IsTodayButtonVisibled;
        }

        /// <summary>
        /// Set the today date as date value
        /// </summary>
        /// <param name="parameter">parameter object</param>
        public void SetTodayDate(object parameter)
        {
            // DateTime.Now keeps the time of day in Date. The text shows only the parts the
            // InputMode format includes, and DateField_LostFocus compares by day, so the time has
            // no effect there.
            this.Date = DateTime.Now;
        }

		#endregion

		#region IsTodayButtonVisibled
		/// <summary>
		/// Besides its role in the template, this flag is the CanExecute result of
		/// SetTodayDateCommand; its default of false leaves the command disabled.
		/// </summary>
		public bool IsTodayButtonVisibled
		{
			get { return (bool)GetValue(IsTodayButtonVisibledProperty); }
			set { SetValue(IsTodayButtonVisibledProperty, value); }
		}

		// Using a DependencyProperty as the backing store for IsTodayButtonVisibled.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty IsTodayButtonVisibledProperty =
			DependencyProperty.Register("IsTodayButtonVisibled", typeof(bool), typeof(DateBox), new PropertyMetadata(false));
		#endregion

		#region HighlightActive

		/// <summary>
		/// Gets or sets a value that defines whether the highlight is currently displayed.
		/// </summary>
		public bool IsHighlightActive
		{
			get { return (bool)GetValue(IsHighlightActiveProperty); }
			set { SetValue(IsHighlightActiveProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="IsHighlightActive" /> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsHighlightActiveProperty =
			DependencyProperty.Register("IsHighlightActive", typeof(bool), typeof(DateBox), new PropertyMetadata(false));

		#endregion

		#region Control events

		/// <summary>
		/// Detaches everything first, then re-attaches the same handlers. A control loaded again
		/// after Unloaded regains its subscriptions, and one just wired by OnApplyTemplate does not
		/// get them twice. It then refreshes MaxLength, calendar view and text, and initialises
		/// quick select again with the current InputMode and DateBoxUsage.
		/// </summary>
		private void DateBox_Loaded(object sender, RoutedEventArgs e)
        {
            this.RemoveHandlers();

            // Attach event handlers
            this.Unloaded += this.DateBox_Unloaded;
            this.GotKeyboardFocus += this.DateBox_GotKeyboardFocus;
            this.KeyDown += this.DateTextBox_KeyDown;
            this.PreviewMouseDown += this.DateTextBox_PreviewMouseDown;

            if (this.dateTextBox != null)
            {
                this.dateTextBox.PreviewMouseLeftButtonDown += this.DateField_PreviewMouseLeftButtonDown;
                this.dateTextBox.PreviewMouseLeftButtonUp += this.DateField_PreviewMouseLeftButtonUp;
                this.dateTextBox.GotFocus += this.DateField_GotFocus;
                this.dateTextBox.LostFocus += this.DateField_LostFocus;
                this.dateTextBox.TextChanged += this.DateTextBox_TextChanged;
            }

            if (this.popupElement != null)
            {
                this.popupElement.Closed += this.Popup_Closed;
                this.popupElement.Opened += this.Popup_Opened;

                DependencyPropertyDescriptor.FromProperty(Popup.IsOpenProperty, typeof(Popup)).AddValueChanged(this.popupElement, this.PopUp_IsOpenChanged);
            }

            if (this.calendar != null)
            {
                this.calendar.DisplayModeChanged += this.Calendar_DisplayModeChanged;
                this.calendar.PreviewKeyDown += this.Calendar_PreviewKeyDown;
                this.calendar.MouseDoubleClick += this.Calendar_MouseDoubleClick;
                this.calendar.IsMouseCaptureWithinChanged += this.Calendar_IsMouseCaptureWithinChanged;
            }

            if (this.dateTextBox != null)
            {
                this.SetMaxLengthAndCalendarMode();
                this.SetPaddingbyDateTextBox();

                if (this.Date.HasValue)
                {
                    this.SetTextFromDate();
                }

                // Init the quick select base control
                this.InitializeQuickSearch(this.dateTextBox, new DateBoxQuickSelectProvider(this.InputMode, this.DateBoxUsage));
            }
        }

        /// <summary>
        /// Detaching on unload, including the IsOpen value-changed hook, lets DateBox_Loaded
        /// restore the subscriptions if the control returns to the tree.
        /// </summary>
        private void DateBox_Unloaded(object sender, RoutedEventArgs e)
        {
            this.RemoveHandlers();
        }

        /// <summary>
        /// Removes every subscription that DateBox_Loaded adds, including this Unloaded handler
        /// itself. Removing an event handler that is not attached has no effect, so this can run
        /// before or after Loaded.
        /// </summary>
        private void RemoveHandlers()
        {
            this.Unloaded -= this.DateBox_Unloaded;
            this.GotKeyboardFocus -= this.DateBox_GotKeyboardFocus;
            this.KeyDown -= this.DateTextBox_KeyDown;
            this.PreviewMouseDown -= this.DateTextBox_PreviewMouseDown;

            if (this.dateTextBox != null)
            {
                this.dateTextBox.PreviewMouseLeftButtonDown -= this.DateField_PreviewMouseLeftButtonDown;
                this.dateTextBox.PreviewMouseLeftButtonUp -= this.DateField_PreviewMouseLeftButtonUp;
                this.dateTextBox.GotFocus -= this.DateField_GotFocus;
                this.dateTextBox.LostFocus -= this.DateField_LostFocus;
                this.dateTextBox.TextChanged -= this.DateTextBox_TextChanged;
            }

            if (this.popupElement != null)
            {
                this.popupElement.Closed -= this.Popup_Closed;
                this.popupElement.Opened -= this.Popup_Opened;
                DependencyPropertyDescriptor.FromProperty(Popup.IsOpenProperty, typeof(Popup)).RemoveValueChanged(this.popupElement, this.PopUp_IsOpenChanged);
            }

            if (this.calendar != null)
            {
                this.calendar.DisplayModeChanged -= this.Calendar_DisplayModeChanged;
                this.calendar.PreviewKeyDown -= this.Calendar_PreviewKeyDown;
                this.calendar.MouseDoubleClick -= this.Calendar_MouseDoubleClick;
                this.calendar.IsMouseCaptureWithinChanged -= this.Calendar_IsMouseCaptureWithinChanged;
            }
        }

        /// <summary>
        /// Clicks on the popup's content also route to the DateBox through the popup's logical
        /// parent. The hit test separates those from clicks elsewhere on the control, which close
        /// an open drop-down.
        /// </summary>
        private void DateTextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Close the popup if the mouse is clicked somewhere
            if (this.IsDropDownOpen && !this.IsClickWithinPopup(e))
            {
                this.IsDropDownOpen = false;
            }
        }

        /// <summary>
        /// Hit-tests at the click point in the popup child's coordinates. The click counts as
        /// inside only when a visual is hit and lies below the popup child; a missing popup or
        /// child gives false.
        /// </summary>
        private bool IsClickWithinPopup(MouseButtonEventArgs e)
        {
            if (this.popupElement?.Child != null)
            {
                // Check if the mouse click occurred within the popup
                var hitTestResult = VisualTreeHelper.HitTest(this.popupElement.Child, e.GetPosition(this.popupElement.Child));
                if (hitTestResult?.VisualHit != null && this.popupElement.Child.IsAncestorOf(hitTestResult.VisualHit))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// When the drop-down button lets go of mouse capture while the popup is open, StaysOpen
        /// becomes false so the next click outside closes it. Popup_Opened does the same at once
        /// when the popup opens without the button holding capture, and PopUp_IsOpenChanged sets
        /// StaysOpen back to true on close.
        /// </summary>
        private void DropDownButton_IsMouseCapturedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue && this.IsDropDownOpen)
            {
                this.popupElement.StaysOpen = false;
            }
        }

        /// <summary>
        /// Keys are checked in this order and each branch returns, so only one action runs per key.
        /// Return and the H or multiply keys leave the event unhandled, unlike F5, Escape, plus and
        /// minus.
        /// </summary>
        private void DateTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            //OpenOrCloseDropDown
            if (e.Key == defaultDropDownOpenKey)
            {
                this.IsDropDownOpen = !this.IsDropDownOpen;
                e.Handled = true;
                return;
            }

            //OpenOrCloseDropDown
            if (e.Key == defaultDropDownCloseKey)
            {
                // Escape closes the drop-down and restores the previous date if one is known. It
                // then reparses the text, which SetTextFromDate has just rewritten from that date,
                // so the field ends consistent with Date.
                this.IsDropDownOpen = false;
                if (this.oldDateValue != null)
                {
                    this.Date = this.oldDateValue;
                }

                this.SetDate();
                e.Handled = true;
                return;
            }

            //data is entered
            if (e.Key == Key.Return)
            {
                // Return commits the typed text and then pushes Date to its binding source
                // straight away, so a binding that would otherwise update later receives the value
                // without the field losing focus.
                this.SetDate();
                var be = this.GetBindingExpression(DateProperty);
                be?.UpdateSource();
                return;
            }

            // set today date
            if (e.Key == Key.H || e.Key == Key.Multiply)
            {
                // Sets today including the current time, as SetTodayDate does.
                this.Date = DateTime.Now;
                return;
            }

            //increment
            if (e.Key == Key.OemPlus || e.Key == Key.Add)
            {
                // Handled even without a date, in which case nothing changes. Steps follow
                // InputMode: 31 Jan plus one day gives 1 Feb; in MonthYear, 31 Jan plus one month
                // gives 28 or 29 Feb because AddMonths clamps the day; in Year, 29 Feb 2024 plus
                // one year gives 28 Feb 2025. An InputMode outside the four values throws.
                e.Handled = true;

                if (this.Date == null)
                {
                    return;
                }

                switch (this.InputMode)
                {
                    case DateInputMode.DayMonth:
                    case DateInputMode.DayMonthYear:
                        this.Date = this.Date.Value.AddDays(1.0);
                        break;
                    case DateInputMode.MonthYear:
                        this.Date = this.Date.Value.AddMonths(1);
                        break;
                    case DateInputMode.Year:
                        this.Date = this.Date.Value.AddYears(1);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                return;
            }

            //decrement
            if (e.Key == Key.OemMinus || e.Key == Key.Subtract)
            {
                // Mirror of the increment: 1 Mar minus one day gives the last day of February, and
                // 31 Mar minus one month in MonthYear gives 28 or 29 Feb.
                e.Handled = true;

                if (this.Date == null)
                {
                    return;
                }

                switch (this.InputMode)
                {
                    case DateInputMode.DayMonth:
                    case DateInputMode.DayMonthYear:
                        this.Date = this.Date.Value.AddDays(-1.0);
                        break;
                    case DateInputMode.MonthYear:
                        this.Date = this.Date.Value.AddMonths(-1);
                        break;
                    case DateInputMode.Year:
                        this.Date = this.Date.Value.AddYears(-1);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                return;
            }
        }

        /// <summary>
        /// Acts only when the DateBox element itself receives focus, not when focus lands on one of
        /// its children. Focus goes to the calendar if the drop-down is open, otherwise to the text
        /// box with all text selected. Both parts must exist.
        /// </summary>
        private void DateBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (this.dateTextBox == null || this.calendar == null)
            {
                return;
            }

            if (e.NewFocus != null && e.NewFocus.Equals(this))
            {
                if (this.IsDropDownOpen)
                {
                    this.calendar.Focus();
                }
                else
                {
                    this.dateTextBox.Focus();
                    this.dateTextBox.SelectAll();
                }
            }
        }

        /// <summary>
        /// Resets the reopen flag for the next opening and releases any mouse capture still held
        /// when the popup closes.
        /// </summary>
        private void Popup_Closed(object sender, EventArgs e)
        {
            this.readyToReopen = true; // Fix keyboad css toggle click event issue
            Mouse.Capture(null);
        }

        /// <summary>
        /// Needs the popup, calendar and drop-down button. If the popup opened without the button
        /// holding capture, as with F5, StaysOpen is turned off now rather than on capture release.
        /// </summary>
        private void Popup_Opened(object sender, EventArgs e)
        {
            if (this.popupElement == null || this.calendar == null || this.dropDownButton == null)
            {
                return;
            }

            if (!this.dropDownButton.IsMouseCaptured)
            {
                this.popupElement.StaysOpen = false;
            }

            // Set the calendar to the current date, if is not, 
            if (this.calendar != null)
            {
                // SelectedDate is seeded from Date, and its change handler leaves Date alone while
                // the drop-down is open; without a Date the calendar shows the current month.
                this.calendar.Focus();
                if (this.Date.HasValue)
                {
                    this.SelectedDate = this.Date;
                    this.calendar.DisplayDate = this.Date.Value;
                }
                else
                {
                    this.calendar.DisplayDate = DateTime.Now;
                }
            }

            // Right-aligns a clearly narrower calendar with the text box. With a 300 wide text box
            // and a 200 wide calendar, 200 × 1.15 = 230 < 300, so the offset is 100. A 270 wide
            // calendar gives 310.5, which is not smaller, so the offset stays 0.
            if (this.calendar.ActualWidth * 1.15 < this.dateTextBox.ActualWidth)
            {
                this.popupElement.HorizontalOffset = this.dateTextBox.ActualWidth - this.calendar.ActualWidth;
            }
            else
            {
                this.popupElement.HorizontalOffset = 0;
            }
        }

        /// <summary>
        /// On closing, StaysOpen is restored to true for the next opening and focus returns to the
        /// text box with all text selected. On opening, readyToReopen is flipped as described at
        /// its field.
        /// </summary>
        private void PopUp_IsOpenChanged(object? d, EventArgs e)
        {
            if (!this.popupElement.IsOpen)
            {
                this.popupElement.StaysOpen = true;
                if (this.dateTextBox != null)
                {
                    this.dateTextBox.Focus();
                    this.dateTextBox.SelectAll();
                }
            }
            else
            {
                if (!this.readyToReopen) // Fix keyboad css toggle click event issue
                {
                    this.readyToReopen = true;
                    this.dropDownButton.IsChecked = false;
                }
                else
                {
                    this.readyToReopen = false;
                }

                // Outside Month view the mode is set to Month and back. Each assignment raises
                // DisplayModeChanged, so Calendar_DisplayModeChanged runs in between and may force
                // the view InputMode needs and set SelectedDate. The horizontal offset is then
                // recomputed as in Popup_Opened.
                if (this.calendar.DisplayMode != CalendarMode.Month)
                {
                    var currentMode = this.calendar.DisplayMode;
                    this.calendar.DisplayMode = CalendarMode.Month;
                    this.calendar.DisplayMode = currentMode;

                    if (this.dateTextBox != null && this.dropDownButton != null)
                    {
                        if (this.calendar.ActualWidth * 1.15 < this.dateTextBox.ActualWidth)
                        {
                            this.popupElement.HorizontalOffset = this.dateTextBox.ActualWidth - this.calendar.ActualWidth;
                        }
                        else
                        {
                            this.popupElement.HorizontalOffset = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the calendar on the view InputMode allows and turns a pick into SelectedDate. In
        /// Year mode, choosing a year in Decade view switches the calendar to Year view; this
        /// handler forces Decade back, which raises this event again, and selects 1 January of the
        /// display year. In MonthYear, any view other than Year is forced back to Year and the
        /// first of the display month is selected. DayMonth selects the display date on every mode
        /// change, and DayMonthYear does nothing.
        /// </summary>
        private void Calendar_DisplayModeChanged(object? sender, CalendarModeChangedEventArgs e)
        {
            switch (this.InputMode)
            {
                case DateInputMode.Year:
                    if (this.calendar.DisplayMode != CalendarMode.Decade)
                    {
                        this.calendar.DisplayMode = CalendarMode.Decade;
                        DateTime displayDate = this.calendar.DisplayDate;

                        // Example: DisplayDate 15 Jun 2021 becomes 1 Jun 2021 after subtracting 14
                        // days, then 1 Jan 2021 after subtracting 5 months.
                        displayDate = displayDate.AddDays(-displayDate.Day + 1);
                        displayDate = displayDate.AddMonths(-displayDate.Month + 1);

                        this.SelectedDate = displayDate;
                        return;
                    }

                    break;
                case DateInputMode.MonthYear:
                    if (this.calendar.DisplayMode != CalendarMode.Year)
                    {
                        this.calendar.DisplayMode = CalendarMode.Year;
                        DateTime displayDate = this.calendar.DisplayDate;
                        // Example: 15 Jun 2021 becomes 1 Jun 2021; the month is kept.
                        displayDate = displayDate.AddDays(-displayDate.Day + 1);

                        this.SelectedDate = displayDate;
                        return;
                    }

                    break;
                case DateInputMode.DayMonth:
                    this.SelectedDate = this.calendar.DisplayDate;
                    break;
            }
        }

        /// <summary>
        /// Return or Space in an open calendar commits, and the key is marked handled. The
        /// drop-down is closed first because SetDateFromCalendar copies SelectedDate into Date only
        /// when it is closed. In Year and MonthYear no day is clicked, so the calendar's
        /// DisplayDate is copied into its SelectedDate before the commit.
        /// </summary>
        private void Calendar_PreviewKeyDown(object? sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                if (this.IsDropDownOpen)
                {
                    this.IsDropDownOpen = false;
                    e.Handled = true;
                    if (this.InputMode == DateInputMode.Year || this.InputMode == DateInputMode.MonthYear)
                    {
                        if (this.calendar.SelectedDate != this.calendar.DisplayDate)
                        {
                            this.calendar.SelectedDate = this.calendar.DisplayDate;
                        }
                    }

                    this.SetDateFromCalendar();
                    if (this.dateTextBox != null)
                    {
                        this.dateTextBox.SelectAll();
                    }
                }
            }
        }

        /// <summary>
        /// A double-click commits only when DateProvider.FindParent finds a cell of the right kind
        /// from the clicked element: a CalendarButton for Year and MonthYear, a CalendarDayButton
        /// for the day modes. Double-clicks elsewhere leave the drop-down open and the event
        /// unhandled. On commit the drop-down closes before SetDateFromCalendar, for the same
        /// reason as in Calendar_PreviewKeyDown.
        /// </summary>
        private void Calendar_MouseDoubleClick(object? sender, MouseButtonEventArgs e)
        {
            if (this.IsDropDownOpen)
            {
                bool handled = false;
                var originalSource = e.OriginalSource as DependencyObject;

                if (originalSource != null)
                {
                    switch (this.InputMode)
                    {
                        case DateInputMode.Year:
                        case DateInputMode.MonthYear:
                            if (DateProvider.FindParent<CalendarButton>(originalSource) != null)
                            {
                                handled = true;
                            }

                            break;
                        case DateInputMode.DayMonthYear:
                        case DateInputMode.DayMonth:
                            if (DateProvider.FindParent<CalendarDayButton>(originalSource) != null)
                            {
                                handled = true;
                            }

                            break;
                    }
                }

                if (handled)
                {
                    this.IsDropDownOpen = false;
                    this.SetDateFromCalendar();
                    if (this.dateTextBox != null)
                    {
                        this.dateTextBox.SelectAll();
                    }

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// When the calendar loses mouse capture, the drop-down closes and focus returns to the
        /// text box. The exception is when the popup is still open and
        /// ElementHelpers.IsChildElement places the element focused in the popup's focus scope
        /// inside the popup.
        /// </summary>
        private void Calendar_IsMouseCaptureWithinChanged(object? sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null && (bool)e.NewValue == false)
            {
                if (this.popupElement.IsOpen)
                {
                    DependencyObject scope = FocusManager.GetFocusScope(this.popupElement);
                    if (scope != null)
                    {
                        IInputElement focusedElement = FocusManager.GetFocusedElement(scope);
                        if (focusedElement != null && focusedElement is FrameworkElement)
                        {
                            if (ElementHelpers.IsChildElement(this.popupElement, (FrameworkElement)focusedElement))
                            {
                                return;
                            }
                        }
                    }
                }

                this.IsDropDownOpen = false;
                if (this.dateTextBox != null)
                {
                    this.dateTextBox.Focus();
                    this.dateTextBox.SelectAll();
                }
            }
        }

        /// <summary>
        /// Declared async void because the leading-space branch awaits UpdateQuickSelect; text
        /// starting with a space is a quick-select search term and skips validation. Other text
        /// hides the quick-select adorner and is checked by IsValidInput: valid text becomes the
        /// new snapshot, invalid text is replaced by the snapshot. Example in Year mode: with saved
        /// text 202, typing a separator fails validation and the field reverts to 202.
        /// </summary>
        private async void DateTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.dateTextBox.Text.StartsWith(" "))
            {
                await UpdateQuickSelect(dateTextBox.Text);
                return;
            }
            //This is a efix because if the user clears the field the quick select window would be visible
            if (this.quickSelectAdorner != null)
            {
                this.quickSelectAdorner.Visibility = System.Windows.Visibility.Collapsed;
            }

            if (this.IsValidInput())
            {
                this.savedText = this.dateTextBox.Text;
                this.savedSelectionStart = this.dateTextBox.SelectionStart;
                this.savedSelectionLength = this.dateTextBox.SelectionLength;
            }
            else
            {
                // The selection is copied to locals first because assigning Text raises this
                // handler again. That nested run normally accepts the restored text and overwrites
                // the saved selection with the caret position after the reset, so the locals hold
                // the values to put back.
                int selectionStart = this.savedSelectionStart;
                int selectionLength = this.savedSelectionLength;

                this.dateTextBox.Text = this.savedText;
                this.dateTextBox.SelectionStart = selectionStart;
                this.dateTextBox.SelectionLength = selectionLength;
            }
        }

        /// <summary>
        /// Parses the text into Date. A recent item is added only while the drop-down is closed and
        /// a date is set that falls on another day than the one present on entering focus. The item
        /// key is the DayMonthYear form of Date, while its display text is the mode-specific text.
        /// </summary>
        private void DateField_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.dateTextBox == null)
            {
                return;
            }

            this.SetDate();

            // Add recent collection items
            if (!IsDropDownOpen)
            {
                if (Date != null)
                {
                    if (DateOnEnterFocus.GetValueOrDefault().Date != Date.Value.Date)
                    {
                        string format = DateProvider.GetFormat(DateInputMode.DayMonthYear); 
                        string dateKey = Date.Value.ToString(format); 
                        quickSelect.AddToRecentItems(dateTextBox.Text, dateKey);
                    }
                }
            }
        }

        /// <summary>
        /// For mouse focus the selection is cleared and select-all is deferred to
        /// DateField_PreviewMouseLeftButtonUp, since the ongoing click would otherwise place the
        /// caret over an immediate selection. Keyboard focus selects all at once. DateOnEnterFocus
        /// is recorded in every case, also when SelectOnFocus is false.
        /// </summary>
        private void DateField_GotFocus(object sender, RoutedEventArgs e)
        {
            if (this.dateTextBox == null)
            {
                return;
            }

            if (this.SelectOnFocus)
            {
                if (this.isMouseFocus)
                {
                    this.isMouseFocus = false;
                    this.selectionRequested = true;
                    this.dateTextBox.Select(0, 0);
                }
                else
                {
                    this.isMouseFocus = false;
                    this.dateTextBox.SelectAll();
                }
            }
            DateOnEnterFocus = Date;
        }

        /// <summary>
        /// Empty or missing text counts as valid. Any other text must consist of digits and
        /// DateProvider.DateSeparator, which is escaped with a backslash in the pattern. The
        /// separator count is limited per mode: none in Year, at most one in MonthYear and
        /// DayMonth, at most two in DayMonthYear. For example, a DayMonthYear text with three
        /// separators is rejected. Length is limited separately by MaxLength.
        /// </summary>
        private bool IsValidInput()
        {
            if (this.dateTextBox == null || this.dateTextBox.Text.Length == 0)
            {
                return true;
            }

            Regex regexIsValidInput = new Regex("^[0-9\\" + DateProvider.DateSeparator + "]*$");

            // no match at all
            if (!regexIsValidInput.IsMatch(this.dateTextBox.Text))
            {
                return false;
            }

            switch (this.InputMode)
            {
                case DateInputMode.Year:
                    if (!validYearCharacters.IsMatch(this.dateTextBox.Text))
                    {
                        return false;
                    }

                    break;
                case DateInputMode.MonthYear:
                case DateInputMode.DayMonth:
                    if (Regex.Matches(this.dateTextBox.Text, "\\" + DateProvider.DateSeparator).Count > 1)
                    {
                        return false;
                    }

                    break;
                case DateInputMode.DayMonthYear:
                    if (Regex.Matches(this.dateTextBox.Text, "\\" + DateProvider.DateSeparator).Count > 2)
                    {
                        return false;
                    }

                    break;
            }

            return true;
        }

        /// <summary>
        /// Clears any pending select-all. The click is marked as a focusing click only if the text
        /// box does not have focus yet, so a click in an already focused box keeps normal caret
        /// placement.
        /// </summary>
        private void DateField_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.dateTextBox == null)
            {
                return;
            }

            this.selectionRequested = false;
            if (!this.dateTextBox.IsFocused)
            {
                this.isMouseFocus = true;
            }
        }

        /// <summary>
        /// Completes the deferred select-all from DateField_GotFocus, but only if the click left no
        /// selection, so a drag-selection made with that click is kept.
        /// </summary>
        private void DateField_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.dateTextBox == null)
            {
                return;
            }
            
            this.isMouseFocus = false;
            if (this.selectionRequested)
            {
                this.selectionRequested = false;
                if (this.dateTextBox.SelectionLength == 0)
                {
                    this.dateTextBox.SelectAll();
                }
            }
        }

        #endregion

        #region Helpers
        /// <summary>
        /// Requires both the text box and the calendar. Year and MonthYear also fix the calendar
        /// view to Decade and Year; the day modes change only MaxLength and leave the current view.
        /// </summary>
        private void SetMaxLengthAndCalendarMode()
        {
            if (this.dateTextBox == null || this.calendar == null)
            {
                return;
            }

            switch (this.InputMode)
            {
                case DateInputMode.Year:
                    {
                        this.dateTextBox.MaxLength = 4;
                        this.calendar.DisplayMode = CalendarMode.Decade;
                        break;
                    }

                case DateInputMode.MonthYear:
                    {
                        this.dateTextBox.MaxLength = 7;
                        this.calendar.DisplayMode = CalendarMode.Year;
                        break;
                    }

                case DateInputMode.DayMonth:
                    {
                        this.dateTextBox.MaxLength = 5;
                        break;
                    }

                case DateInputMode.DayMonthYear:
                    {
                        this.dateTextBox.MaxLength = 10;
                        break;
                    }
            }
        }

        /// <summary>
        /// Turns the typed text into Date. A key chosen in quick select replaces the text first.
        /// Blank text, or text starting with a space (a pending quick-select search), clears Date.
        /// Otherwise the mode's provider analyses the text and its OutputDate replaces it. If the
        /// provider reports the text invalid, the text is emptied and HasError set. SetDateFromText
        /// then derives Date from the remaining text, giving null for emptied text.
        /// </summary>
        private void SetDate()
        {
            if (this.dateTextBox == null)
            {
                return;
            }

            var selectedValue = quickSelect.GetSelectedKey();
            var value = this.dateTextBox.Text;
            if (!string.IsNullOrWhiteSpace(selectedValue))
            {
                value = selectedValue;
                this.dateTextBox.Text = value;
            }
            quickSelectAdorner.Visibility = System.Windows.Visibility.Collapsed;

            if (string.IsNullOrWhiteSpace(value) ||value.StartsWith(" "))
            {
                this.Date = null;
                return;
            }

            this.HasError = false;

            switch (this.InputMode)
            {
                case DateInputMode.Year:
                    this.dateProvider = new YearModeProvider(value);
                    break;
                case DateInputMode.MonthYear:
                    this.dateProvider = new MonthYearModeProvider(value, this.DateBoxUsage);
                    break;
                case DateInputMode.DayMonth:
                    this.dateProvider = new DayMonthModeProvider(value, this.DateBoxUsage); 
                    break;
                case DateInputMode.DayMonthYear:
                    this.dateProvider = new DayMonthYearModeProvider(value, this.DateBoxUsage); 
                    break;
            }

            this.dateProvider.AnalyseDate();
            // Each Text assignment here raises DateTextBox_TextChanged, so the normalised text
            // also becomes the saved snapshot when it passes IsValidInput.
            this.dateTextBox.Text = this.dateProvider.OutputDate;

            if (!this.dateProvider.IsValid)
            {
                this.dateTextBox.Text = string.Empty;
                this.HasError = true;
            }

            this.SetDateFromText();
        }

        /// <summary>
        /// No date gives empty text. Year mode shows only the year number, and other modes use
        /// DateProvider.GetFormat. The written text passes through DateTextBox_TextChanged like
        /// typed input.
        /// </summary>
        private void SetTextFromDate()
        {
            if (this.dateTextBox == null)
            {
                return;
            }

            if (!this.Date.HasValue)
            {
                this.dateTextBox.Text = string.Empty;
                return;
            }
            if (this.InputMode==DateInputMode.Year)
            {
                this.dateTextBox.Text = this.Date.Value.Year.ToString();
            }
            else
            {
                string format = DateProvider.GetFormat(this.InputMode);
                this.dateTextBox.Text = this.Date.Value.ToString(format);
            }
        }

        /// <summary>
        /// Only a non-null Date is stored in oldDateValue, so clearing the field keeps the last
        /// real date for Escape and mode changes. Blank text sets Date to null. Otherwise a
        /// provider for the current mode is built from the text and oldDateValue, and its GetDate
        /// result becomes Date. Writing through SetValue raises DateChangedHandler, which reformats
        /// the text.
        /// </summary>
        private void SetDateFromText()
        {
            if (this.dateTextBox == null)
            {
                return;
            }

            if (this.Date.HasValue)
            {
                this.oldDateValue = this.Date;
            }

            if (string.IsNullOrWhiteSpace(this.dateTextBox.Text))
            {
                // set date only, if it's different than the one we know
                this.SetValue(DateProperty, null);
                return;
            }

            DateProvider? provider = null;

            switch (this.InputMode)
            {
                case DateInputMode.Year:
                    provider = new YearModeProvider(this.dateTextBox.Text, this.oldDateValue);
                    break;
                case DateInputMode.MonthYear:
                    provider = new MonthYearModeProvider(this.dateTextBox.Text, this.oldDateValue, this.DateBoxUsage);
                    break;
                case DateInputMode.DayMonth:
                    provider = new DayMonthModeProvider(this.dateTextBox.Text, this.oldDateValue, this.DateBoxUsage);
                    break;
                case DateInputMode.DayMonthYear:
                    provider = new DayMonthYearModeProvider(this.dateTextBox.Text, this.oldDateValue, this.DateBoxUsage);
                    break;
            }

            if (provider != null)
            {
                // set date only, if it's different than the one we know
                this.SetValue(DateProperty, provider.GetDate());
            }
        }

        private void SetPaddingbyDateTextBox()
        {
            if (this.dateTextBox == null || this.dropDownButton == null)
            {
                return;
            }

            var visibility = this.ButtonVisibility;
        }

        /// <summary>
        /// Copies SelectedDate into Date only while the drop-down is closed and the two differ.
        /// Nullable comparison is by value, and a null SelectedDate clears Date. The Date change
        /// then rewrites the text.
        /// </summary>
        private void SetDateFromCalendar()
        {
            if (!this.IsDropDownOpen)
            {
                if (this.SelectedDate != this.Date)
                {
                    this.Date = this.SelectedDate;
                }
            }
        }

        /// <summary>
        /// Copies Date into SelectedDate; a null Date leaves SelectedDate as it is.
        /// </summary>
        private void SetCalendarFromDateField()
        {
            if (this.Date.HasValue)
            {
                this.SelectedDate = this.Date;
            }
        }
        #endregion


		#region IsReadOnly
		/// <summary>
		/// Gets or sets a value that defines whether the input is read-only.
		/// </summary>
		public bool IsReadOnly
		{
			get { return (bool)GetValue(IsReadOnlyProperty); }
			set { SetValue(IsReadOnlyProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="IsReadOnly" /> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsReadOnlyProperty =
			DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(DateBox), new PropertyMetadata(false));
		#endregion
	}
}
#pragma warning restore IDE0052 // Remove unread private members
