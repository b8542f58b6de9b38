/*
 * Shows one shared splash window whose status line carries the client's marketing version and any
 * developer or test machine markers. The window is created lazily on first access and closed by
 * LoadCompleted.
 */
using Renbevia.Core;
using Renbevia.ShellInfrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace HybridShell
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : Window
    {
        private static SplashScreen CurrentSplashScreen;
        /// <summary>
        /// Each read creates a new window whenever none is held, including after LoadCompleted has
        /// cleared the previous one.
        /// </summary>
        public static SplashScreen Current => GetOrCreateSplashScreen(); 

        public static SplashScreen GetOrCreateSplashScreen()
        {
            if (CurrentSplashScreen == null)
            {
                CurrentSplashScreen = new SplashScreen();
            }
            return CurrentSplashScreen;
        }
        
        private SplashScreen()
        {
            DataContext = this;
            // The status text is built once the window loads. On a developer machine that is also
            // a test machine, the markers are appended in order, giving "Version … | ENTWICKLER |
            // TESTMACHINE".
            Loaded += (sender, args) =>
            {
                var sList = new List<string>();
                sList.Add("Version " + ClientVersionInfoFactory.GetClientVersionInfoLocal("").DisplayMarketingVersion());

                if (Helpers.IsDeveloperMachine())
                {
                    sList.Add("ENTWICKLER");
                }
				if (Helpers.IsTestingMachine())
                {
                    sList.Add("TESTMACHINE");
                }

                StatusText.Text = String.Join(" | ", sList);
            };
            
            InitializeComponent();
        }

        public static void LoadCompleted()
        {
            if (CurrentSplashScreen == null)
            {
                return;
            }
            
            CurrentSplashScreen.Close();
            // A closed WPF window cannot be shown again, so the field is cleared to let the next
            // access build a fresh instance.
            CurrentSplashScreen = null;
        }
    }
}
