// Stand-in for the DMS module's file selection view (see SelectFileDialogView.xaml).
using System;
using System.Windows;
using System.Windows.Controls;

namespace Renbevia.Dms.Library
{
    public partial class SelectFileDialogView : UserControl
    {
        public SelectFileDialogView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Whether the view offers a button that leaves it without a choice.
        /// </summary>
        public bool RequestExitViaBackButton
        {
            get { return this.BackButton.Visibility == Visibility.Visible; }
            set { this.BackButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Closes the window once the button's command has run.
        /// </summary>
        private void CloseClick(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() => Window.GetWindow(this)?.Close()));
        }
    }
}
