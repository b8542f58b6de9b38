/*
 * Stand-in for the COM class SBWPF_START.clsSTART of the legacy program library: ShowGMAND lets the user choose the
 * global mandator (client) among those the database server holds. The shell hands over its connection (JId, host,
 * port ...) and the proposal (GMDNR, GMANR, GTIMER, GWARNSYS, GMANRAktiv) and reads the choice from Auswertung:
 * "mandator␖employee␖timer status␖MID status", with "#" appended when the user asks to create a new mandator.
 */
namespace SBWPF_START
{
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using CacheObjectSubstitute;
    using Newtonsoft.Json.Linq;
    using Renbevia.LegacyInfrastructure.Resources;

    [ComVisible(true)]
    [ProgId("SBWPF_START.clsSTART")]
    public class clsSTART
    {
        private const char Delimiter = '\u0016';
        private const string SetGlobalMandatorRoutine = "SYS.START.RenbeviaStart.SetGlobalMandator";

        public string JId { get; set; }

        public string CacheHost { get; set; }

        public int CacheLegacyPort { get; set; }

        public int CacheWebServicePort { get; set; }

        public string CachePath { get; set; }

        public string RenbeviaApplicationPath { get; set; }

        public string RenbeviaUserName { get; set; }

        public long MandatorNumber { get; set; }

        /// <summary>Proposed mandator number.</summary>
        public string GMDNR { get; set; }

        /// <summary>Employee number.</summary>
        public string GMANR { get; set; }

        /// <summary>Timer status, handed back unchanged.</summary>
        public string GTIMER { get; set; }

        /// <summary>Status of the employee information module, handed back unchanged.</summary>
        public string GWARNSYS { get; set; }

        /// <summary>Whether the user may choose the employee.</summary>
        public bool GMANRAktiv { get; set; }

        /// <summary>The result of <see cref="ShowGMAND"/>.</summary>
        public string Auswertung { get; set; }

        /// <summary>
        /// Shows the chooser. A mandator is taken when the server accepts it as the user's global mandator.
        /// </summary>
        public void ShowGMAND()
        {
            var mandatorBox = new TextBox { Text = this.GMDNR ?? string.Empty, Margin = new Thickness(0, 0, 0, 6) };
            var employeeBox = new TextBox { Text = this.GMANR ?? string.Empty, IsEnabled = this.GMANRAktiv, Margin = new Thickness(0, 0, 0, 6) };
            var messageText = new TextBlock { Foreground = System.Windows.Media.Brushes.DarkRed, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 6) };
            var okButton = new Button { Content = "OK", IsDefault = true, MinWidth = 80, Margin = new Thickness(0, 0, 6, 0) };
            var newButton = new Button { Content = "Neuer Mandant ...", MinWidth = 80, Margin = new Thickness(0, 0, 6, 0) };
            var cancelButton = new Button { Content = "Abbrechen", IsCancel = true, MinWidth = 80 };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(okButton);
            buttons.Children.Add(newButton);
            buttons.Children.Add(cancelButton);
            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = "Mandantennummer:" });
            panel.Children.Add(mandatorBox);
            panel.Children.Add(new TextBlock { Text = "Mitarbeiter:" });
            panel.Children.Add(employeeBox);
            panel.Children.Add(messageText);
            panel.Children.Add(buttons);
            var window = new Window
            {
                Title = "Globalen Mandanten wählen",
                Content = panel,
                SizeToContent = SizeToContent.WidthAndHeight,
                MinWidth = 320,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
            };

            this.Auswertung = this.CreateResult("0", this.GMANR);
            okButton.Click += (sender, args) =>
            {
                string error = this.SetGlobalMandator(mandatorBox.Text.Trim());
                if (error != null)
                {
                    messageText.Text = error;
                    return;
                }

                this.Auswertung = this.CreateResult(mandatorBox.Text.Trim(), employeeBox.Text.Trim());
                window.DialogResult = true;
            };
            newButton.Click += (sender, args) =>
            {
                this.Auswertung = this.CreateResult("0", employeeBox.Text.Trim()) + "#";
                window.DialogResult = true;
            };
            mandatorBox.Loaded += (sender, args) => mandatorBox.Focus();
            window.ShowDialog();
        }

        private string CreateResult(string mandatorNumber, string employeeNumber)
        {
            return string.Join(Delimiter.ToString(), mandatorNumber, employeeNumber ?? string.Empty, this.GTIMER ?? string.Empty, this.GWARNSYS ?? string.Empty);
        }

        /// <summary>
        /// Makes the number the user's global mandator at the server; the server's refusal as text, else null.
        /// </summary>
        private string SetGlobalMandator(string mandatorNumber)
        {
            if (!long.TryParse(mandatorNumber, NumberStyles.None, CultureInfo.InvariantCulture, out long number) || number <= 0)
            {
                return "Bitte geben Sie eine Mandantennummer ein.";
            }

            // The shell's rule: a server port below 5535 is served at that port + 60000.
            var port = this.CacheLegacyPort < 5535 ? this.CacheLegacyPort + 60000 : this.CacheLegacyPort;
            var factory = new Factory();
            if (!factory.Connect(string.Format(CultureInfo.InvariantCulture, Constants.CacheLegacyConnectionString, this.CacheHost, port)))
            {
                return "Der Datenbankserver " + this.CacheHost + " ist nicht erreichbar.";
            }

            try
            {
                var result = JObject.Parse(factory.CallRoutine(SetGlobalMandatorRoutine, this.JId, number));
                return (int)result["ErrorCode"] == 0 ? null : (string)result["ErrorText"];
            }
            catch (System.Exception exception) when (exception is System.InvalidOperationException || exception is System.IO.IOException || exception is Newtonsoft.Json.JsonException)
            {
                return exception.Message;
            }
            finally
            {
                factory.Disconnect();
            }
        }
    }
}
