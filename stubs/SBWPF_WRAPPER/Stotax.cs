/*
 * Stand-in for the COM class SBWPF_WRAPPER.Stotax, the host of the tax program Stotax, which cannot be had here.
 * The shell starts Stotax' local network service (CheckNetzLocal/StartNetzLocal), puts the Stotax server into the
 * local intranet zone of the Internet settings (SetIEZoneMapSettingsForStotax), and asks for the licence before it
 * initialises Stotax. No Stotax licence is held here: HasLicence answers false and Initialize refuses.
 */
namespace SBWPF_WRAPPER
{
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;

    [ComVisible(true)]
    [ProgId("SBWPF_WRAPPER.Stotax")]
    public class Stotax
    {
        private const string ZoneMapKey = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap\Domains\localhost";

        private const int LocalIntranetZone = 1;

        private static readonly object Sync = new object();

        private static bool isNetzLocalRunning;

        /// <summary>Whether the local network service of Stotax still has to be started.</summary>
        public bool CheckNetzLocal()
        {
            lock (Sync)
            {
                return !isNetzLocalRunning;
            }
        }

        public void StartNetzLocal()
        {
            lock (Sync)
            {
                isNetzLocalRunning = true;
            }
        }

        /// <summary>Puts the Stotax server (on this machine) into the local intranet zone; false when the setting cannot be written.</summary>
        public bool SetIEZoneMapSettingsForStotax()
        {
            try
            {
                using (var key = Registry.CurrentUser.CreateSubKey(ZoneMapKey))
                {
                    key.SetValue("http", LocalIntranetZone, RegistryValueKind.DWord);
                }

                return true;
            }
            catch (Exception exception) when (exception is UnauthorizedAccessException || exception is System.Security.SecurityException || exception is System.IO.IOException)
            {
                return false;
            }
        }

        public bool HasLicence()
        {
            return false;
        }

        public void Initialize(string host, int port, string jId, string userName)
        {
            throw new InvalidOperationException("Stotax ist für diese Installation nicht lizenziert.");
        }

        public string GetServerVersion()
        {
            return typeof(Stotax).Assembly.GetName().Version.ToString();
        }

        public void Terminate(bool force)
        {
            lock (Sync)
            {
                isNetzLocalRunning = false;
            }
        }
    }
}
