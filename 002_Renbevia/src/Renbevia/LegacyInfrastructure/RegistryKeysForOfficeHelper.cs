using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Renbevia.ModuleBase.Resources;
using Renbevia.Win32;

namespace Renbevia.LegacyInfrastructure
{
    /// <summary>
    /// The registry keys of Microsoft Office for the program (current user): the program's add-ins of Excel, Outlook and
    /// Word, the folder of the files taken from the document server as a trusted location, and the bitness of the
    /// installed Office for the legacy program (Winner value Office32Bit).
    /// </summary>
    public static class RegistryKeysForOfficeHelper
    {
        private const string OfficeKey = @"Software\Microsoft\Office";

        private static readonly string[] OfficeProgIds = { "Word.Application", "Excel.Application", "Outlook.Application" };

        public static bool IsOfficeInstalled()
        {
            return OfficeProgIds.Any(progId =>
            {
                using (var key = Registry.ClassesRoot.OpenSubKey(progId))
                {
                    return key != null;
                }
            });
        }

        /// <summary>
        /// Makes the folder of the files taken from the document server a trusted location of Word and Excel in every
        /// Office version the user has run, so that they open its templates without the protected view.
        /// </summary>
        public static void SetRegistryKeysForOffice()
        {
            var folder = Path.Combine(Path.GetTempPath(), Constants.DmsTempFolderName);
            using (var office = Registry.CurrentUser.OpenSubKey(OfficeKey))
            {
                foreach (var version in office?.GetSubKeyNames().Where(name => Regex.IsMatch(name, @"^\d+\.\d+$")) ?? Enumerable.Empty<string>())
                {
                    foreach (var application in new[] { "Word", "Excel" })
                    {
                        using (var location = Registry.CurrentUser.CreateSubKey($@"{OfficeKey}\{version}\{application}\Security\Trusted Locations\Renbevia"))
                        {
                            location.SetValue("Path", folder + Path.DirectorySeparatorChar);
                            location.SetValue("AllowSubfolders", 1, RegistryValueKind.DWord);
                            location.SetValue("Description", "Renbevia Dokumente");
                        }
                    }
                }
            }
        }

        public static void SetRegistryKeysForExcelAddIn(bool isActive)
        {
            SetAddIn("Excel", "Renbevia.Office.ExcelAddIn", isActive);
        }

        public static void SetRegistryKeysForOutlookAddIn()
        {
            SetAddIn("Outlook", "Renbevia.Office.OutlookAddIn", true);
        }

        public static void SetRegistryKeysForWordAddIn(bool isActive)
        {
            SetAddIn("Word", "Renbevia.Office.WordAddIn", isActive);
        }

        /// <summary>
        /// Whether the installed Office is a 32 bit one; the answer is kept for the legacy program.
        /// </summary>
        public static bool CheckOffice32Bit()
        {
            using (var machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var configuration = machine.OpenSubKey($@"{OfficeKey}\ClickToRun\Configuration"))
            {
                var is32Bit = (configuration?.GetValue("Platform") as string) == "x86";
                RegistryAccess.SetWinnerValue("Office32Bit", is32Bit ? "1" : "0");
                return is32Bit;
            }
        }

        /// <summary>
        /// An active add-in loads when the application starts (LoadBehavior 3), an inactive one does not (0).
        /// </summary>
        private static void SetAddIn(string application, string progId, bool isActive)
        {
            using (var addIn = Registry.CurrentUser.CreateSubKey($@"{OfficeKey}\{application}\Addins\{progId}"))
            {
                addIn.SetValue("FriendlyName", "Renbevia");
                addIn.SetValue("Description", "Renbevia für " + application);
                addIn.SetValue("LoadBehavior", isActive ? 3 : 0, RegistryValueKind.DWord);
            }
        }
    }
}
