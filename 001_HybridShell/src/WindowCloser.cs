using System;
using System.Windows;

namespace HybridShell
{
    /// <summary>
    /// Closes the window that holds the element once CloseWhen becomes true; bound to the HasExited
    /// property of the view model of a dialog (login, install code).
    /// </summary>
    public static class WindowCloser
    {
        public static readonly DependencyProperty CloseWhenProperty = DependencyProperty.RegisterAttached(
            "CloseWhen", typeof(bool), typeof(WindowCloser), new PropertyMetadata(false, OnCloseWhenChanged));

        public static bool GetCloseWhen(DependencyObject element)
        {
            return (bool)element.GetValue(CloseWhenProperty);
        }

        public static void SetCloseWhen(DependencyObject element, bool value)
        {
            element.SetValue(CloseWhenProperty, value);
        }

        private static void OnCloseWhenChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            if (!(bool)args.NewValue)
            {
                return;
            }

            var window = element as Window ?? Window.GetWindow(element);
            if (window == null)
            {
                return;
            }

            if (window.IsLoaded)
            {
                window.Close();
                return;
            }

            // Not shown yet: the dialog closes as soon as it is shown.
            RoutedEventHandler closeOnLoaded = null;
            closeOnLoaded = (sender, loadedArgs) =>
            {
                window.Loaded -= closeOnLoaded;
                window.Dispatcher.BeginInvoke(new Action(window.Close));
            };
            window.Loaded += closeOnLoaded;
        }
    }
}
