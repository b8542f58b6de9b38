using System;
using System.Diagnostics;
using System.Linq;
using Renbevia.Core;
using Renbevia.ShellInfrastructure;
using Renbevia.Win32;

namespace HybridShell
{
    /// <summary>
    /// Helper class to handle cases if dms shell is already opened (or was not closed).
    /// </summary>
    internal class ExistingInstanceHandling
    {
        private const string DebuggerProcessName = ".vshost";

        private const int SwRestore = 9;

        /// <summary>
        /// Returns whether another instance of that application is already running.
        /// </summary>
        /// <returns>True, if another instance is already running; otherwise false.</returns>
        internal static bool IsAnotherInstanceRunning()
        {
            Process runningInstance = GetRunningDuplicateInstance();

            if (runningInstance != null)
            {
                try
                {
                    return runningInstance.HasExited == false;
                }
                catch (Exception ex)
                {
                    throw new ShellException(Resources.ShellTexts.InstructionKillHybridShellProcess, ex);
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the process of a running instance of the application.
        /// </summary>
        /// <returns>Returns the process of a existing instance of the same application.</returns>
        private static Process GetRunningDuplicateInstance()
        {
            int currentSessionId;
            Process currentProcess = Process.GetCurrentProcess();

            try
            {
                currentSessionId = currentProcess.SessionId;
            }
            catch (NullReferenceException exception)
            {
                throw new ShellException(Resources.ExceptionTexts.CouldNotGetCurrentSessionId, exception);
            }

            int currentProcessId = currentProcess.Id;
            string filename = currentProcess.MainModule.ModuleName;
            string exeFileName = currentProcess.ProcessName;

            // Skip the check when running inside the debugger host
            if (exeFileName.Contains(DebuggerProcessName))
            {
                return null;
            }

            // Get a list of all the other instances of this application.
            Process[] otherInstances = null;

            try
            {
                otherInstances = Process.GetProcessesByName(exeFileName);
            }
            catch (InvalidOperationException exception)
            {
                throw new ShellException(Resources.ExceptionTexts.CouldNotQueryProcessList, exception);
            }

            try
            {
                return otherInstances.FirstOrDefault(
                    process => process.SessionId == currentSessionId && process.Id != currentProcessId);
            }
            catch (Exception ex) when (ex is System.NotSupportedException || ex is System.PlatformNotSupportedException
                                       || ex is System.InvalidOperationException
                                       || ex is System.ComponentModel.Win32Exception)
            {
                throw new ShellException(Resources.ExceptionTexts.ErrorAccessingProcesses, ex);
            }
            catch (NullReferenceException exception)
            {
                throw new ShellException(Resources.ExceptionTexts.ErrorAccessingProcessSessionId, exception);
            }
        }

        /// <summary>
        /// Restores the window if it is minimized and brings it to the foreground.
        /// </summary>
        /// <param name="windowHandle">The handle of the window to activate.</param>
        private static void ActivateWindowByHandle(IntPtr windowHandle)
        {
            if (Win32Api.IsIconic(windowHandle))
            {
                // If the window is minimized, restore it
                Win32Api.ShowWindowAsync(windowHandle, SwRestore);
            }

            if (ClientServiceManager.Current.TryGetService(out ILoggingService logging))
            {
                logging.Log("SetForegroundWindow");
            }

            Win32Api.SetForegroundWindow(windowHandle);
        }

        /// <summary>
        /// Activates a running instance of the application.
        /// </summary>
        internal static void ActivateRunningInstance()
        {
            var otherInstance = GetRunningDuplicateInstance();

            if (otherInstance != null)
            {
                try
                {
                    IntPtr mainWindowHandle = otherInstance.MainWindowHandle;

                    if (mainWindowHandle != IntPtr.Zero)
                    {
                        ActivateWindowByHandle(mainWindowHandle);
                    }
                }
                catch (InvalidOperationException exception)
                {
                    throw new ShellException(Resources.ExceptionTexts.ErrorAccessingProcesses, exception);
                }
                catch (NotSupportedException exception)
                {
                    throw new ShellException(Resources.ExceptionTexts.ErrorAccessingProcesses, exception);
                }
            }
        }
    }
}
