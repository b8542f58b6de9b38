// Stand-in for Xceed.Wpf.Controls.DatePicker (Xceed WPF controls v7.2): WPF's DatePicker with a
// "today" button under the drop-down calendar that picks the current date.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Xceed.Wpf.Controls
{
    public class DatePicker : System.Windows.Controls.DatePicker
    {
        public static readonly DependencyProperty TodayContentProperty =
            DependencyProperty.Register("TodayContent", typeof(object), typeof(DatePicker));

        private readonly Button todayButton;
        private StackPanel dropDownPanel;

        public DatePicker()
        {
            this.todayButton = new Button { Margin = new Thickness(0, 2, 0, 0), HorizontalAlignment = HorizontalAlignment.Stretch };
            this.todayButton.SetBinding(ContentControl.ContentProperty, new System.Windows.Data.Binding(nameof(this.TodayContent))
            {
                Source = this,
                // Without content the button shows the date it picks.
                TargetNullValue = DateTime.Today.ToShortDateString(),
            });
            this.todayButton.Click += this.TodayButton_Click;
        }

        /// <summary>
        /// The content of the button under the calendar that selects today's date (default: that date).
        /// </summary>
        public object TodayContent
        {
            get => this.GetValue(TodayContentProperty);
            set => this.SetValue(TodayContentProperty, value);
        }

        public override void OnApplyTemplate()
        {
            // A new template gets the calendar back from the base control; it must be free of the old panel.
            this.dropDownPanel?.Children.Clear();
            this.dropDownPanel = null;

            base.OnApplyTemplate();

            // The base control puts its calendar into the drop-down; the button goes below it.
            if (this.GetTemplateChild("PART_Popup") is Popup popup && popup.Child is UIElement calendar)
            {
                popup.Child = null;
                this.dropDownPanel = new StackPanel();
                this.dropDownPanel.Children.Add(calendar);
                this.dropDownPanel.Children.Add(this.todayButton);
                popup.Child = this.dropDownPanel;
            }
        }

        private void TodayButton_Click(object sender, RoutedEventArgs e)
        {
            this.SetCurrentValue(SelectedDateProperty, DateTime.Today);
            this.SetCurrentValue(DisplayDateProperty, DateTime.Today);
            this.SetCurrentValue(IsDropDownOpenProperty, false);
        }
    }
}
