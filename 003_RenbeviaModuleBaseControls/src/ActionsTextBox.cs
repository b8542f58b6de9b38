/*
 * Free-text entry box that mirrors the template's inner text box into a bindable Text property. It
 * commits on Enter, on losing focus, or on every keystroke when IsUpdatedOnPropertyChanged is set.
 * Changes to Text flow back into the inner box through TextChangedHandler and RefreshText, and
 * each direction compares the two strings first, so a round trip stops after one pass. Input is
 * checked against the ValidTextTemplate regex, or else against the base's InvalidChars. Enter on
 * an empty box, or F5 at any time, runs the base action command and raises the bubbling
 * ActionTriggered event with the current text.
 */
using Renbevia.Core.Extensions;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace Renbevia.ModuleBase.Controls
{
    public class ActionsTextBox : ActionsBox
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ActionsTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal, new PropertyChangedCallback(TextChangedHandler), null, false, UpdateSourceTrigger.PropertyChanged));
        /// <summary>
        /// When set, this regex replaces the InvalidChars check in IsValidInput.
        /// </summary>
        public static readonly DependencyProperty ValidTextTemplateProperty = DependencyProperty.Register("ValidTextTemplate", typeof(Regex), typeof(ActionsTextBox));

        public delegate void ActionTriggeredEventHandler(object sender, ActionEventArgs e);
        /// <summary>
        /// Bubbling routed event, so handlers on ancestor elements also receive it; the args carry
        /// the inner box's text at the moment of triggering.
        /// </summary>
        public static readonly RoutedEvent ActionTriggeredEvent = EventManager.RegisterRoutedEvent("ActionTriggered", RoutingStrategy.Bubble, typeof(ActionTriggeredEventHandler), typeof(ActionsTextBox));

        /// <summary>
        /// When true, every edit of the inner box is committed to Text and its source, not just on
        /// Enter or focus loss.
        /// </summary>
        public static readonly DependencyProperty IsUpdatedOnPropertyChangedProperty = DependencyProperty.Register("IsUpdatedOnPropertyChanged", typeof(bool), typeof(ActionsTextBox), new PropertyMetadata(false));

        /// <summary>
        /// When the enter button is pressed while both the input and the text property are empty, the action command will be executed.
        /// </summary>
        public static readonly DependencyProperty IsActionOnEnterExecuteProperty = DependencyProperty.Register("IsActionOnEnterExecute", typeof(bool), typeof(ActionsTextBox), new PropertyMetadata(true));


        static ActionsTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionsTextBox), new FrameworkPropertyMetadata(typeof(ActionsTextBox)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (inputTextBox != null)
            {
                // Key presses and focus loss on the inner box drive committing Text; RefreshText
                // then copies any existing Text into the newly templated box.
                inputTextBox.KeyDown += InputTextBox_KeyDown;
                inputTextBox.LostFocus += InputTextBox_LostFocus;
            }

            RefreshText();
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private static void TextChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != e.NewValue)
            {
                ((ActionsTextBox)source).RefreshText();
            }
        }

        public Regex ValidTextTemplate
        {
            get { return (Regex)GetValue(ValidTextTemplateProperty); }
            set { SetValue(ValidTextTemplateProperty, value); }
        }

        public event ActionTriggeredEventHandler ActionTriggered
        {
            add { AddHandler(ActionTriggeredEvent, value); }
            remove { RemoveHandler(ActionTriggeredEvent, value); }
        }

        private void RaiseActionTriggeredEvent(string actionContent)
        {
            RoutedEventArgs e = new ActionEventArgs(ActionTriggeredEvent, actionContent);
            RaiseEvent(e);
        }

        public bool IsUpdatedOnPropertyChanged
        {
            get { return (bool)GetValue(IsUpdatedOnPropertyChangedProperty); }
            set { SetValue(IsUpdatedOnPropertyChangedProperty, value); }
        }

        public bool IsActionOnEnterExecute
        {
            get { return (bool)GetValue(IsActionOnEnterExecuteProperty); }
            set { SetValue(IsActionOnEnterExecuteProperty, value); }
        }

        protected override void InputTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            base.InputTextBox_TextChanged(sender, e);

            // Committing on every keystroke is opt-in; otherwise Text only changes on Enter or
            // focus loss.
            if (IsUpdatedOnPropertyChanged)
                if (inputTextBox != null)
                    // check equality to prevent an overflow
                    if (inputTextBox.Text != Text)
                        UpdateTextPropertyValue();
        }

        protected override void InputTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    {
                        // Enter first commits pending edits. The action runs only when there is
                        // nothing to commit and both sides are empty, so Enter on non-empty,
                        // already committed text does nothing.
                        if (inputTextBox.Text != Text)
                        {
                            UpdateTextPropertyValue();
                        }
                        else if (string.IsNullOrEmpty(inputTextBox.Text) &&
                                 string.IsNullOrEmpty(Text) &&
                                 IsActionOnEnterExecute)
                        {
                            ExecuteActionCommand();
                            RaiseActionTriggeredEvent(inputTextBox.Text);
                            // Marking the event handled stops this Enter press from reaching later
                            // handlers that skip handled events.
                            e.Handled = true;
                            // Focus returns to the inner box at Background priority, after work
                            // queued at higher dispatcher priorities has run.
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                inputTextBox.Focus();
                            }), DispatcherPriority.Background);
                        }
                        break;
                    }

                case Key.F5:
                    {
                        // F5 runs the action whether or not edits are committed, and passes the
                        // uncommitted box text.
                        ExecuteActionCommand();
                        RaiseActionTriggeredEvent(inputTextBox.Text);
                        e.Handled = true;
                        break;
                    }
            }
        }

        protected override void InputTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (inputTextBox != null)
            {
                // check equality to prevent an overflow
                if (inputTextBox.Text != Text)
                    UpdateTextPropertyValue();
            }
        }

        private void UpdateTextPropertyValue()
        {
            // SetCurrentValue keeps any binding on Text in place; the explicit UpdateSource then
            // pushes the new text to the binding source.
            SetCurrentValue(TextProperty, inputTextBox.Text);

            BindingExpression exp = GetBindingExpression(TextProperty);
            if (exp != null)
                exp.UpdateSource();
        }

        protected override bool IsValidInput()
        {
            // Without an inner text box, the input counts as invalid.
            if (inputTextBox != null)
            {
                if (ValidTextTemplate != null)
                {
                    // Empty text skips the regex and counts as valid.
                    if (inputTextBox.Text.Length > 0)
                    {
                        // IsMatch succeeds on a match anywhere in the string, so only a pattern
                        // anchored with ^ and $ constrains all of the text; for example, [0-9]+
                        // accepts "a1".
                        return ValidTextTemplate.IsMatch(inputTextBox.Text);
                    }
                }
                else if (InvalidChars?.Chars?.Length > 0 &&
                            inputTextBox.Text.IndexOfAny(InvalidChars.Chars) != -1)
                {
                    // A single listed character rejects the text; for example, with '/' listed,
                    // "a/b" is invalid.
                    return false;
                }
                return true;
            }
            return false;
        }

        protected override void RefreshText()
        {
            // check equality to prevent an overflow
            if (inputTextBox != null)
                if (inputTextBox.Text != Text)
                    inputTextBox.Text = Text;
        }
    }
}
