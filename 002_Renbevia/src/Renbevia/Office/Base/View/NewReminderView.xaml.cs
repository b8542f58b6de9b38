using System.Windows;
using System.Windows.Controls;

namespace Renbevia.Office.Base.View
{
    /// <summary>
    /// Interaktionslogik für NewReminderView.xaml
    /// </summary>
    public partial class NewReminderView : Window
    {
        public NewReminderView()
        {
            InitializeComponent();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Hidden;
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Hidden;
        }
    }
}
