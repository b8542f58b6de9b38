using System;
using System.Collections.Generic;
using System.Linq;
using Renbevia.Win32;

namespace Renbevia.Core
{
    /// <summary>
    /// Logging options (e.g. "Debug") of the program. They are stored as the comma separated
    /// Winner value "LoggingOptions", so the processes of the program log alike.
    /// </summary>
    public class LoggingOptionsService : ILoggingOptionsService
    {
        public const string DebugOption = "Debug";
        private const string LoggingOptionsSetting = "LoggingOptions";

        private readonly HashSet<string> options = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private bool isMainProcess;

        public void Connect(bool isMainProcess)
        {
            this.isMainProcess = isMainProcess;
            string stored;
            try
            {
                stored = RegistryAccess.GetWinnerValue(LoggingOptionsSetting);
            }
            catch (RegistryAccessFailedException)
            {
                stored = null;
            }

            this.Apply((stored ?? string.Empty).Split(','));
        }

        public void SetLoggingOptions(string[] options)
        {
            this.Apply(options ?? new string[0]);
            if (this.isMainProcess)
            {
                RegistryAccess.SetWinnerValue(LoggingOptionsSetting, string.Join(",", this.options));
            }
        }

        public bool IsOptionSet(string option)
        {
            lock (this.options)
            {
                return this.options.Contains(option);
            }
        }

        private void Apply(IEnumerable<string> newOptions)
        {
            lock (this.options)
            {
                this.options.Clear();
                this.options.UnionWith(newOptions.Select(option => option.Trim()).Where(option => option.Length > 0));
            }
        }
    }
}
