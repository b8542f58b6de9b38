/*
 * Provides a styled content control that exposes three bindable properties, an async task object,
 * an error message and a status text, for its theme template to display, and it contains no
 * behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Renbevia.ModuleBase.Controls
{
    public class DisplayError : ContentControl
    {
        /// <summary>
        /// The property is typed object but defaults to the boxed value true when nothing is bound.
        /// </summary>
        public static readonly DependencyProperty AsyncTaskProperty = DependencyProperty.Register(nameof(AsyncTask), typeof(object), typeof(DisplayError), new PropertyMetadata(true));
        public static readonly DependencyProperty ErrorMessageProperty = DependencyProperty.Register(nameof(ErrorMessage), typeof(string), typeof(DisplayError));
        public static readonly DependencyProperty StatusTextProperty = DependencyProperty.Register(nameof(StatusText), typeof(string), typeof(DisplayError));

        static DisplayError()
        {
            // Makes WPF use the theme style keyed by this type as the default look.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DisplayError), new FrameworkPropertyMetadata(typeof(DisplayError)));
        }

        public object AsyncTask
        {
            get { return GetValue(AsyncTaskProperty); }
            set { SetValue(AsyncTaskProperty, value); }
        }
        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }
        public string StatusText
        {
            get { return (string)GetValue(StatusTextProperty); }
            set { SetValue(StatusTextProperty, value); }
        }
    }
}
