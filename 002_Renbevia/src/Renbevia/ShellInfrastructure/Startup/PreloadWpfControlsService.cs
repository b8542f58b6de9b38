using System;
using System.Windows.Controls;
using System.Windows.Threading;
using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    public class PreloadWpfControlsService : IPreloadWpfControlsService
    {
        private bool isPreloaded;

        public void Preload()
        {
            if (this.isPreloaded)
            {
                return;
            }

            this.isPreloaded = true;
            Helpers.GetDispatcher().BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                var panel = new StackPanel();
                panel.Children.Add(new TextBox());
                panel.Children.Add(new PasswordBox());
                panel.Children.Add(new ComboBox());
                panel.Children.Add(new ListBox());
                panel.Children.Add(new Button());
                panel.Children.Add(new CheckBox());
                panel.Children.Add(new DataGrid());
                panel.Children.Add(new TreeView());
                panel.Measure(new System.Windows.Size(800, 600));
            }));
        }
    }
}
