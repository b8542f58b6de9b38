using System;
using System.ComponentModel;
using System.Diagnostics;
using Renbevia.Win32;

namespace Renbevia.LegacyInfrastructure
{
    /// <summary>
    /// Helpers for module instances that run in their own (legacy) process.
    /// </summary>
    public static class LegacyInstanceHelper
    {
        private const int ShowWindowRestore = 9;

        /// <summary>
        /// Whether the process runs; null when there is no process id.
        /// </summary>
        public static bool? IsProcessActive(int? processId)
        {
            if (processId == null)
            {
                return null;
            }

            try
            {
                using (var process = Process.GetProcessById(processId.Value))
                {
                    return !process.HasExited;
                }
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (Exception exception) when (exception is InvalidOperationException || exception is Win32Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Brings the main window of a module instance's process to the front.
        /// </summary>
        /// <param name="module">The running module (a ModuleCore IModuleLifecycleInfo); its ProcessId names the process.</param>
        public static void ActivateExistingInstanceWindow(dynamic module)
        {
            int? processId = module?.ProcessId;
            if (IsProcessActive(processId) != true)
            {
                return;
            }

            using (var process = Process.GetProcessById(processId.Value))
            {
                var windowHandle = process.MainWindowHandle;
                if (windowHandle == IntPtr.Zero)
                {
                    return;
                }

                if (Win32Api.IsIconic(windowHandle))
                {
                    Win32Api.ShowWindow(windowHandle, ShowWindowRestore);
                }

                Win32Api.SetForegroundWindow(windowHandle);
            }
        }
    }
}
