using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace Renbevia.Core
{
    /// <summary>
    /// Writes the log of this process to a daily file under the user's local application data
    /// (Renbevia\Logs\{process}_{date}.log). Debug messages are written only while the logging
    /// option "Debug" is set (see <see cref="LoggingOptionsService"/>).
    /// </summary>
    public class MasterLoggingService : ILoggingService
    {
        private readonly object writeLock = new object();
        private readonly string processName;
        private readonly int processId;

        public MasterLoggingService()
        {
            var process = Process.GetCurrentProcess();
            this.processName = process.ProcessName;
            this.processId = process.Id;
        }

        public static string LogFolder =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Renbevia", "Logs");

        public void Log(string message, ErrorSeverity severity = ErrorSeverity.Normal, string callerMemberName = "")
        {
            if (severity == ErrorSeverity.DebugMessage
                && !(ClientServiceManager.Current.TryGetService(out ILoggingOptionsService options)
                     && options is LoggingOptionsService loggingOptions && loggingOptions.IsOptionSet(LoggingOptionsService.DebugOption)))
            {
                return;
            }

            var now = DateTime.Now;
            var line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] [{2}] {3}: {4}",
                now, severity, this.processId, callerMemberName, message);
            var file = Path.Combine(LogFolder, string.Format(CultureInfo.InvariantCulture, "{0}_{1:yyyyMMdd}.log", this.processName, now));

            try
            {
                lock (this.writeLock)
                {
                    Directory.CreateDirectory(LogFolder);
                    File.AppendAllText(file, line + Environment.NewLine);
                }
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
                Trace.WriteLine(line);
            }
        }
    }
}
