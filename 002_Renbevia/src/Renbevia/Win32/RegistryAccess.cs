using System;
using System.IO;
using System.Security;
using Microsoft.Win32;

namespace Renbevia.Win32
{
    /// <summary>
    /// String values of the program in the registry. Winner values (shared with the legacy
    /// program) live under Software\Renbevia\Winner: the current user's value wins over the
    /// machine's. Current user values live under HKCU\Software\Renbevia. A name holding a
    /// backslash is a key path whose last part names the value.
    /// </summary>
    public static class RegistryAccess
    {
        private const string ProgramKey = @"Software\Renbevia";
        private const string WinnerKey = ProgramKey + @"\Winner";

        public static string GetWinnerValue(string name)
        {
            return Access(name, () => ReadString(Registry.CurrentUser, WinnerKey, name) ?? ReadString(Registry.LocalMachine, WinnerKey, name));
        }

        public static void SetWinnerValue(string name, string value)
        {
            Access(name, () => Write(Registry.CurrentUser, WinnerKey, name, value));
        }

        public static void RemoveWinnerValue(string name)
        {
            Access(name, () =>
            {
                using (var key = Registry.CurrentUser.OpenSubKey(WinnerKey, true))
                {
                    key?.DeleteValue(name, false);
                }

                return null;
            });
        }

        public static string GetCurrentUserStringValue(string name)
        {
            return Access(name, () => ReadString(Registry.CurrentUser, ProgramKey, name));
        }

        public static void SetCurrentUserValue(string name, string value)
        {
            Access(name, () => Write(Registry.CurrentUser, ProgramKey, name, value));
        }

        /// <param name="name">A value name under HKLM\Software\Renbevia, or a key path and value name.</param>
        /// <param name="use64BitView">Read the 64 bit view of the registry also from a 32 bit process.</param>
        public static string GetLocalMachineStringValue(string name, bool use64BitView = false)
        {
            return Access(name, () =>
            {
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, use64BitView ? RegistryView.Registry64 : RegistryView.Default))
                {
                    return ReadString(baseKey, ProgramKey, name);
                }
            });
        }

        private static string ReadString(RegistryKey baseKey, string defaultKeyPath, string name)
        {
            SplitName(defaultKeyPath, name, out var keyPath, out var valueName);
            using (var key = baseKey.OpenSubKey(keyPath))
            {
                return key?.GetValue(valueName)?.ToString();
            }
        }

        private static string Write(RegistryKey baseKey, string defaultKeyPath, string name, string value)
        {
            SplitName(defaultKeyPath, name, out var keyPath, out var valueName);
            using (var key = baseKey.CreateSubKey(keyPath))
            {
                key.SetValue(valueName, value ?? string.Empty, RegistryValueKind.String);
            }

            return value;
        }

        private static void SplitName(string defaultKeyPath, string name, out string keyPath, out string valueName)
        {
            var separator = name.LastIndexOf('\\');
            keyPath = separator < 0 ? defaultKeyPath : name.Substring(0, separator);
            valueName = name.Substring(separator + 1);
        }

        private static string Access(string name, Func<string> access)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            try
            {
                return access();
            }
            catch (Exception exception) when (exception is SecurityException || exception is UnauthorizedAccessException || exception is IOException || exception is ObjectDisposedException)
            {
                throw new RegistryAccessFailedException("Auf den Registrierungswert " + name + " konnte nicht zugegriffen werden: " + exception.Message, exception);
            }
        }
    }
}
