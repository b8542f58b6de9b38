using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Renbevia.Win32;

namespace Renbevia.Core
{
    /// <summary>
    /// Helpers of the framework. The testing-machine role and the Grpc server switch are Winner values
    /// of the machine or user ("1"). The roles of the maker's own systems (developer machine, SimServ,
    /// home office) open beta modules without their activation, so no setting turns them on: no
    /// machine counts as one of them here.
    /// </summary>
    public static class Helpers
    {
        private const string TestingMachineSetting = "TestingMachine";
        private const string GrpcServerSetting = "GrpcServer";
        private const string SignatureSubjectName = "Renbevia";

        public static bool IsGrpcServerEnabled()
        {
            return IsSettingOn(GrpcServerSetting);
        }

        /// <summary>
        /// Whether this is a developer machine of at least the given level.
        /// </summary>
        public static bool IsDeveloperMachine(int level = 1)
        {
            return false;
        }

        public static bool IsTestingMachine()
        {
            return IsSettingOn(TestingMachineSetting);
        }

        public static bool IsSimServ()
        {
            return false;
        }

        public static bool IsHome()
        {
            return false;
        }

        /// <summary>
        /// Whether the program runs on an own (not a customer's) system.
        /// </summary>
        public static bool IsInternal()
        {
            return IsSimServ() || IsHome() || IsDeveloperMachine();
        }

        public static bool IsHybridShell()
        {
            return Assembly.GetEntryAssembly()?.GetName().Name == "HybridShell";
        }

        public static Task Delay(TimeSpan delay, string reason)
        {
            ClientServiceManager.Current.TryGetService(out ILoggingService logging);
            logging?.Log("Warte " + delay + " (" + reason + ")", ErrorSeverity.DebugMessage);
            return Task.Delay(delay);
        }

        /// <summary>
        /// The release number of the installed .NET Framework 4.x, 0 when unknown.
        /// </summary>
        public static int GetDotNetRelease()
        {
            try
            {
                return int.TryParse(RegistryAccess.GetLocalMachineStringValue(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\Release"), out var release) ? release : 0;
            }
            catch (RegistryAccessFailedException)
            {
                return 0;
            }
        }

        /// <summary>
        /// The DPI of the screen (96 at 100 %).
        /// </summary>
        public static int GetAppliedDpi()
        {
            var deviceContext = NativeMethods.GetDC(IntPtr.Zero);
            try
            {
                return NativeMethods.GetDeviceCaps(deviceContext, NativeMethods.LogPixelsX);
            }
            finally
            {
                NativeMethods.ReleaseDC(IntPtr.Zero, deviceContext);
            }
        }

        public static Dispatcher GetDispatcher()
        {
            return Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Lets the dispatcher run everything queued above the given priority.
        /// </summary>
        public static void ClearDispatcherQueue(DispatcherPriority priority)
        {
            GetDispatcher().Invoke(() => { }, priority);
        }

        /// <summary>
        /// Quotes a path for a command line.
        /// </summary>
        public static string EscapePath(string path)
        {
            if (string.IsNullOrEmpty(path) || (path.StartsWith("\"", StringComparison.Ordinal) && path.EndsWith("\"", StringComparison.Ordinal)))
            {
                return path;
            }

            return "\"" + path + "\"";
        }

        /// <summary>
        /// Whether the file carries a valid Authenticode signature whose certificate is issued to
        /// Renbevia.
        /// </summary>
        public static bool IsRenbeviaSignatureInFile(string file)
        {
            try
            {
                if (!NativeMethods.IsSignatureValid(file))
                {
                    return false;
                }

                var certificate = X509Certificate.CreateFromSignedFile(file);
                return certificate.Subject.IndexOf(SignatureSubjectName, StringComparison.OrdinalIgnoreCase) >= 0;
            }
            catch (Exception exception) when (exception is CryptographicException || exception is DllNotFoundException || exception is EntryPointNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// Follows a dotted property path ("A.B.C") from the source; null when a step is missing.
        /// </summary>
        public static object GetValueFromPath(object source, string path)
        {
            var current = source;
            foreach (var propertyName in path.Split('.'))
            {
                var property = current?.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
                if (property == null)
                {
                    return null;
                }

                current = property.GetValue(current);
            }

            return current;
        }

        /// <summary>
        /// Shows the exception on own systems; on a customer's system it is only logged.
        /// </summary>
        public static void ShowExceptionIfNoCustomer(this Exception exception)
        {
            if (IsInternal() && ClientServiceManager.Current.TryGetService(out IMessageService messageService))
            {
                messageService.ShowException(null, exception.Message, exception, true);
                return;
            }

            ClientServiceManager.Current.TryGetService(out ILoggingService logging);
            logging?.Log(exception.ToString(), ErrorSeverity.Error);
        }

        public static T FindVisualAncestor<T>(this DependencyObject element)
            where T : DependencyObject
        {
            for (var current = element == null ? null : VisualTreeHelper.GetParent(element); current != null; current = VisualTreeHelper.GetParent(current))
            {
                if (current is T match)
                {
                    return match;
                }
            }

            return null;
        }

        /// <summary>
        /// The first descendant of the type, searched breadth first.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject element)
            where T : DependencyObject
        {
            if (element == null)
            {
                return null;
            }

            var queue = new System.Collections.Generic.Queue<DependencyObject>();
            queue.Enqueue(element);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(current); i++)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    if (child is T match)
                    {
                        return match;
                    }

                    queue.Enqueue(child);
                }
            }

            return null;
        }

        private static bool IsSettingOn(string name)
        {
            return ReadSetting(name)?.Trim() == "1";
        }

        private static string ReadSetting(string name)
        {
            try
            {
                return RegistryAccess.GetWinnerValue(name);
            }
            catch (RegistryAccessFailedException)
            {
                return null;
            }
        }

        private static class NativeMethods
        {
            public const int LogPixelsX = 88;

            private static readonly Guid GenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

            public static bool IsSignatureValid(string file)
            {
                var filePath = Marshal.StringToCoTaskMemUni(file);
                var fileInfo = new WinTrustFileInfo { Size = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo)), FilePath = filePath };
                var fileInfoPointer = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(WinTrustFileInfo)));
                try
                {
                    Marshal.StructureToPtr(fileInfo, fileInfoPointer, false);
                    var data = new WinTrustData
                    {
                        Size = (uint)Marshal.SizeOf(typeof(WinTrustData)),
                        UiChoice = 2, // no UI
                        UnionChoice = 1, // a file
                        File = fileInfoPointer,
                    };
                    return WinVerifyTrust(new IntPtr(-1), GenericVerifyV2, ref data) == 0;
                }
                finally
                {
                    Marshal.FreeCoTaskMem(fileInfoPointer);
                    Marshal.FreeCoTaskMem(filePath);
                }
            }

            [DllImport("user32.dll")]
            public static extern IntPtr GetDC(IntPtr hWnd);

            [DllImport("user32.dll")]
            public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

            [DllImport("gdi32.dll")]
            public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

            [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
            private static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid actionId, ref WinTrustData data);

            [StructLayout(LayoutKind.Sequential)]
            private struct WinTrustFileInfo
            {
                public uint Size;
                public IntPtr FilePath;
                public IntPtr File;
                public IntPtr KnownSubject;
            }

            [StructLayout(LayoutKind.Sequential)]
            private struct WinTrustData
            {
                public uint Size;
                public IntPtr PolicyCallbackData;
                public IntPtr SipClientData;
                public uint UiChoice;
                public uint RevocationChecks;
                public uint UnionChoice;
                public IntPtr File;
                public uint StateAction;
                public IntPtr StateData;
                public IntPtr UrlReference;
                public uint ProviderFlags;
                public uint UiContext;
                public IntPtr SignatureSettings;
            }
        }
    }
}
