using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Opens the program's help (Hilfe\Renbevia.chm beside the program) at a topic or with a search.
    /// </summary>
    public static class ContextSensitiveHelp
    {
        private static string HelpFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Hilfe", "Renbevia.chm");

        /// <summary>Opens the help at the topic with the id; 0 opens its start page.</summary>
        public static void ShowHelp(uint helpId)
        {
            if (AssureHelpFileExists())
            {
                if (helpId == 0)
                {
                    Help.ShowHelp(null, HelpFile);
                }
                else
                {
                    Help.ShowHelp(null, HelpFile, HelpNavigator.TopicId, helpId.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>Opens the help's index at the search term, e.g. a module name.</summary>
        public static void ShowHelpWithSearch(string searchTerm)
        {
            if (AssureHelpFileExists())
            {
                Help.ShowHelp(null, HelpFile, HelpNavigator.KeywordIndex, searchTerm);
            }
        }

        private static bool AssureHelpFileExists()
        {
            if (File.Exists(HelpFile))
            {
                return true;
            }

            ClientServiceManager.Current.GetService<IMessageService>().ShowBlockingMessage(null, "Die Hilfe ist nicht installiert (" + HelpFile + ").", MessageIntention.Warning);
            return false;
        }
    }
}
