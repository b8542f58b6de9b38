/*
 * Gives COM callers access to DMS file operations: picking, opening, printing and inspecting DMS
 * files, launching modules, and turning Word text templates into HTML mail bodies or one-line
 * subjects. Callers are expected to run PrepareEnvironment first. It prepares the shell, binds
 * this object to a module context holding the cache host and port, stores the mandator and
 * registers a private DMS context. Several later methods wrap CallingViewModel in a DummyViewModel
 * and register their own private context on it before they call the DMS services. Dialogs are
 * owned by FormOwner or, failing that, by the native handle in Formhwnd, and GlobalMandator is
 * shared state set by PrepareEnvironment and by the subscription from StartGetGlobalMandator.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Reflection;
using System.Net;
using Microsoft.Win32;
using Renbevia.Core;
using Renbevia.ShellInfrastructure;
using Renbevia.Dms.Core;
using Renbevia.Dms.Library;
using Renbevia.ModuleBase.Resources;
using Renbevia.ModuleBase;
using Newtonsoft.Json;
using Renbevia.ModuleToModal;
using Renbevia.ModuleCore;
using CacheObjectSubstitute;
using Renbevia.LegacyInfrastructure;
using Renbevia.Office.Base.View;
using Renbevia.Office.Base.ViewModel;
using Renbevia.Dms.Office15;
using Word = Microsoft.Office.Interop.Word;

namespace Renbevia.Office.Base.FileManagement
{
    /// <summary>
    /// Interop-Zugriff auf den DMS-Teil zur Datei-Verwaltung aus Office-Modulen
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("5917583E-E6FB-4F57-9785-C0115A730962")]
    public class FileManager : IFileManager
    {
        /// <summary>
        /// Logging service picked up in Init when the client service manager already has one;
        /// WriteToLog looks it up again on each call, so it can still be filled later.
        /// </summary>
        private ILoggingService logService;

        /// <summary>
        /// Backing field for CallingViewModel; while it is null the property getter falls back to
        /// other owner objects.
        /// </summary>
        private object callingViewModel;

        /// <summary>
        /// Win32 imports used by GetOpenWindowsFromPID to walk the top-level windows and read each
        /// window's owning process, visibility and title.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        [DllImport("USER32.DLL")]
        private static extern bool EnumWindows(EnumWindowsProc enumFunc, int lParam);

        [DllImport("USER32.DLL")]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("USER32.DLL")]
        private static extern int GetWindowTextLength(IntPtr hWnd);

        [DllImport("USER32.DLL")]
        private static extern bool IsWindowVisible(IntPtr hWnd);

        /// Function Prototype
        private delegate bool EnumWindowsProc(IntPtr hWnd, int lParam);

        /// <summary>
        /// Handle of the desktop shell window, which the enumeration skips so it never counts as a
        /// window of a searched process.
        /// </summary>
        [DllImport("USER32.DLL")]
        private static extern IntPtr GetShellWindow();

        /// <summary>
        /// WPF window used as owner for the dialogs opened by ShowProperties and SelectFile; when
        /// set it takes precedence over Formhwnd.
        /// </summary>
        public Window FormOwner { get; set; }

        public object CallingViewModel
        {
            get
            {
                // Falls back from the explicit view model to FormOwner and then to the running WPF
                // Application object, so DMS calls that need a context object get one whenever a
                // WPF application is running.
                return (callingViewModel ?? FormOwner) ?? Application.Current;
            }
            set { callingViewModel = value; }
        }

        /// <summary>
        /// Native window handle of the caller's form, stored as a long so COM clients can pass it;
        /// used as dialog owner only when FormOwner is null and the value is not 0.
        /// </summary>
        public long Formhwnd { get; set; }

        /// <summary>
        /// Returns the visible, titled top-level windows of one process, keyed by window handle
        /// with the title as value; an empty dictionary means the process has none.
        /// </summary>
        public IDictionary<IntPtr, string> GetOpenWindowsFromPID(int processID)
        {
            var hShellWindow = GetShellWindow();
            var dictWindows = new Dictionary<IntPtr, string>();
            // EnumWindows calls this callback synchronously once per top-level window; returning
            // true every time keeps the enumeration going, so each filter below skips a window
            // instead of stopping the walk.
            var funcEnum = new EnumWindowsProc((hWnd, lParam) =>
            {
                if (hWnd == hShellWindow) return true;
                if (!IsWindowVisible(hWnd)) return true;
                var length = GetWindowTextLength(hWnd);
                // Windows without title text are skipped, since callers match on titles.
                if (length == 0) return true;

                uint windowPid;
                GetWindowThreadProcessId(hWnd, out windowPid);
                // The process id read from the window handle is compared with the requested one;
                // windows of other processes are ignored.
                if (windowPid != processID)
                {
                    return true;
                }

                // GetWindowTextLength excludes the terminating null character, hence length + 1 as
                // the maximum count passed to GetWindowText.
                var builder = new StringBuilder(length);
                GetWindowText(hWnd, builder, length + 1);

                dictWindows.Add(hWnd, builder.ToString());
                return true;
            });
            // Runs the enumeration to completion before the filled dictionary is returned.
            EnumWindows(funcEnum, 0);

            return dictWindows;
        }

        /// <summary>
        /// Folder read from the registry for assembly resolution; it is static and overwritten by
        /// every Init, so all instances share the value read last.
        /// </summary>
        static private string assemblyFolder;

        /// <summary>
        /// AssemblyResolve handler that loads a requested assembly from assemblyFolder when a
        /// matching .dll file exists there. Returning null tells the runtime this handler could not
        /// resolve it; any exception, such as a requested name without a comma making Substring
        /// fail, ends in the same null result.
        /// </summary>
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                // Takes the simple name before the first comma and appends .dll, so a request for
                // "Foo.Bar, Culture=neutral" yields "Foo.Bar.dll", lowercased below to
                // "foo.bar.dll".
                var assemblyFileName = args.Name.Substring(0, args.Name.IndexOf(",")) + ".dll";
                var lowerCaseFileName = assemblyFileName?.ToLower();
                if (lowerCaseFileName == null)
                    return null;
                var pathToTarget = Path.Combine(assemblyFolder, lowerCaseFileName);
                if (File.Exists(pathToTarget))
                {
                    return Assembly.LoadFrom(pathToTarget);
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Mandator of the caller as text; empty until PrepareEnvironment assigns it or a
        /// GlobalMandatorChanged event arrives after StartGetGlobalMandator.
        /// </summary>
        public string GlobalMandator = string.Empty;

        /// <summary>
        /// ctor
        /// </summary>
        public FileManager(object callingViewModel)
        {
            // The caller's view model becomes the context on which later DummyViewModel instances
            // are built.
            CallingViewModel = callingViewModel;

            Init();
        }

        /// <summary>
        /// Parameterless constructor, as needed for COM activation; CallingViewModel then falls
        /// back to FormOwner or the application object.
        /// </summary>
        public FileManager()
        {
            Init();
        }

        private void Init()
        {
            // Reads the program folder from the per-user registry settings; within this class the
            // folder is used only by the assembly resolver.
            assemblyFolder = (string)Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\VB and VBA Program Settings\RENBEVIA\WiN-ner", "WINnerPfad", string.Empty);

            // The resolver is attached only outside the hybrid shell. Removing before adding keeps
            // a single registration of the static handler no matter how many FileManager instances
            // are created.
            if (Helpers.IsHybridShell() == false)
            {
                AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            }

            // The logging service is optional at this point; if it is not registered yet,
            // logService stays null and WriteToLog retries the lookup later.
            if (ClientServiceManager.Current.HasService<ILoggingService>())
            {
                logService = ClientServiceManager.Current.GetService<ILoggingService>();
            }
        }

        /// <summary>
        /// prüft, ob ein sichtbares Fenster geöffnet ist, dessen Titel mit dem übergebenen Namen beginnt
        /// </summary>
        /// <returns></returns>
        public bool FindProcessWithName(string name)
        {
            // Matching ignores spaces and case: the search name and every window title are
            // stripped of spaces, lowercased and compared as a prefix. For example the name "My
            // App" becomes "myapp" and matches the title "My Application - Start", which becomes
            // "myapplication-start".
            name = name.Replace(" ", string.Empty).ToLower();
            try
            {
                // Every process on the local machine is checked window by window, and the first
                // matching title ends the search with true.
                foreach (var process in Process.GetProcesses(Environment.MachineName))
                {
                    var dictWindow = GetOpenWindowsFromPID(process.Id);
                    foreach (var window in dictWindow)
                    {
                        if (window.Value.Replace(" ", string.Empty).ToLower().StartsWith(name))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any exception during the scan ends the whole search with false instead of
                // propagating to the COM caller.
                return false;
            }
        }

        /// <summary>
        /// Konvertieren IP Address to Hostname
        /// </summary>
        /// <returns></returns>
        public string ConvertIPAddressToHostname(string ipAddress)
        {
            try
            {
                // Performs a reverse DNS lookup and returns the host name lowercased.
                var hostname = Dns.GetHostEntry(ipAddress).HostName.ToLower();
                return hostname;
            }
            catch (Exception ex)
            {
                // On lookup failure the user is told and an empty string is returned;
                // PrepareEnvironment uses that empty result to keep the original host.
                MessageBox.Show("Hostname für IP Adresse: " + ipAddress + " nicht gefunden!", "Renbevia");
            }
            return string.Empty;
        }

        public bool StartBanking(long mandatorNumber)
        {
            try
            {
                // Asks the module launcher to start the Banking module showing its Payments view
                // for the given mandator; true only means the launch was triggered without an
                // exception.
                var param = RenbeviaBankingStartupParameters.CreateShowViewStartup(mandatorNumber, "Payments");
                ClientServiceManager.Current.GetService<IModuleLauncherService>().TriggerModuleLaunch(this, UniqueStartupId.Banking, param);

                return true;
            }
            catch (Exception ex)
            {
                // Launch errors are shown to the user and reported as false.
                MessageBox.Show(ex.Message, "Renbevia", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        public void SetRegistryKeysForOffice()
        {
            try
            {
                // Writes the Office registry entries, then the Excel, Outlook and Word add-in keys
                // in this order; an exception in any step shows its message and skips the
                // remaining steps.
                RegistryKeysForOfficeHelper.SetRegistryKeysForOffice();
                RegistryKeysForOfficeHelper.SetRegistryKeysForExcelAddIn(true);
                RegistryKeysForOfficeHelper.SetRegistryKeysForOutlookAddIn();
                RegistryKeysForOfficeHelper.SetRegistryKeysForWordAddIn(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public string EscapeUrl(string file)
        {
            // Only UNC paths starting with two backslashes are converted; anything else is
            // returned unchanged.
            if (!file.StartsWith(@"\\"))
                return file;

            // The index of the first '@' is handed to ReplaceAt together with ':'; after that
            // every backslash becomes a slash and http: is prefixed, so the two leading
            // backslashes turn into the // of the URL.
            int posOfContactIdToken = file.IndexOf("@", StringComparison.InvariantCultureIgnoreCase);
            string converted = file.ReplaceAt(posOfContactIdToken, ':');
            converted = @"http:" + converted.Replace(@"\", @"/");

            // EscapeUriString percent-encodes characters not allowed in a URI, a space becoming
            // %20, while keeping slashes and the colon.
            return Uri.EscapeUriString(converted);
        }

        /// <summary>
        /// Shell-executes the file with the open verb, so the program associated with its type
        /// handles it; returns true once the start succeeded and false after showing the error.
        /// </summary>
        public bool OpenFile(string path, string fileName)
        {
            try
            {
                // Disposing the Process object at the end of the using scope releases only the
                // handle held here; the started program keeps running.
                using var process = new Process
                {
                    StartInfo =
                    {
                        WorkingDirectory = path,
                        Verb="open",
                        FileName = fileName,
                        UseShellExecute = true
                    }
                };
                process.Start();
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        public void OpenFilename(string fileName)
        {
            var dmsService =
                ClientServiceManager.Current.GetService<IDmsFileService>();
            // Opening by file name is delegated to the DMS file service with CallingViewModel as
            // context; exceptions are not caught here.
            dmsService.OpenFile(CallingViewModel, fileName);
        }

        public string ShowReminder(long formhwnd, string date, string name)
        {
            // Shows the new-reminder dialog prefilled with date and name and returns the chosen
            // date as two-digit day, two-digit month and four-digit year joined by dots, so day 7
            // of month 3 starts with "07.03."; cancelling returns an empty string.
            var viewModel = new NewReminderViewModel(date, name);
            var view = new NewReminderView();
            if (formhwnd > 0)
            {
                // A positive native handle becomes the owner of the WPF dialog through
                // WindowInteropHelper, which keeps the dialog in front of the caller's form; with
                // 0 or less the dialog has no owner.
                WindowInteropHelper wih = new WindowInteropHelper(view) {Owner = new IntPtr(formhwnd)};
            }
            view.DataContext = viewModel;
            // ShowDialog blocks until the dialog closes, so the view model already holds the final
            // Date and IsCanceled when they are read below.
            view.ShowDialog();
            return viewModel.IsCanceled ? string.Empty : string.Format("{0}.{1}.{2}",
                viewModel.Date.Day.ToString("00"),
                viewModel.Date.Month.ToString("00"),
                viewModel.Date.Year.ToString("0000"));
        }

        public void PrepareEnvironment(string host, string port, string mandator, string programType)
        {
            // Startup helpers run in the order PrepareApplication1, shell PrepareEnvironment,
            // PrepareApplication2, before this object is bound to a module context.
            Dms.Office15.StartupHelper.PrepareApplication1();
            ShellInfrastructure.StartupHelper.PrepareEnvironment(false);
            Dms.Office15.StartupHelper.PrepareApplication2();

            IModuleContext dmsContext = null;

            // If this object is already registered with a module context, that context is reused
            // and the host and port stored in it are left as they are.
            ClientServiceManager.Current.GetService<IModuleService>().TryGetModuleContext(this, out dmsContext);
            if (dmsContext == null)
            {
                // Otherwise this object joins the module context of CallingViewModel and stores
                // cache host and port there; ushort.Parse throws for a non-numeric port or one
                // above 65535, and that exception is not caught in this method.
                dmsContext = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(CallingViewModel);
                ClientServiceManager.Current.GetService<IModuleService>().RegisterViewModel(this, dmsContext);

                dmsContext.LegacyContext.CacheHost = host;
                dmsContext.LegacyContext.CacheLegacyPort = ushort.Parse(port);
            }

            // A host containing a dot is resolved through reverse DNS to its lowercased host name,
            // but only when WebDAV is active; if the lookup fails the empty result keeps the
            // original host.
            if (host.Contains('.') && ClientServiceManager.Current.GetService<IDmsService>()
                    .DetermineWebDavIsActive(this, false))
            {
                var hostname = ConvertIPAddressToHostname(host);
                dmsContext.LegacyContext.CacheHost = string.IsNullOrEmpty(hostname) ? host : hostname;
            }

            // The shell environment is prepared a second time, now after the module context and
            // host are settled.
            ShellInfrastructure.StartupHelper.PrepareEnvironment(false);

            // Stored so GetGlobalMandator returns it even before any mandator change event
            // arrives.
            GlobalMandator = mandator;

            // Program type "CB" registers an SBERP context; any other value, null included,
            // registers SBDMS.
            if (programType == "CB")
            {
                ClientServiceManager.Current.GetService<IDmsService>().RegisterPrivateContextToViewModel(CallingViewModel, ProgramType.SBERP);
            }
            else
            {
                ClientServiceManager.Current.GetService<IDmsService>().RegisterPrivateContextToViewModel(CallingViewModel, ProgramType.SBDMS);
            }

            RegistryKeysForOfficeHelper.CheckOffice32Bit();
        }

        public bool Belegverknuepfung(string[] files, string port)
        {
            ShellInfrastructure.StartupHelper.PrepareEnvironment(false);
            ClientServiceManager.Current.GetService<ILoggingService>().Log("Start Belegverknuepfung");
            // The file list travels as a JSON array inside an OpenModule event for the DMS viewer,
            // published across processes; the method returns true unless one of these calls
            // throws.
            var jsonSerializedFiles = JsonConvert.SerializeObject(files);
            ClientServiceManager.Current.GetService<IEventAggregatorService>().PublishProcessIndependent(new OpenModule { ModuleKey = (int)UniqueStartupId.DmsViewer, SerializedData = jsonSerializedFiles });

            return true;
        }

        /// <summary>
        /// Shell-prints the file with the print verb without creating a window; returns the result
        /// of Process.Start, and false on any exception without telling the user.
        /// </summary>
        public bool PrintFile(string path, string fileName)
        {
            try
            {
                using var process = new Process
                {
                    StartInfo =
                    {
                        WorkingDirectory = path,
                        Verb = "print",
                        CreateNoWindow = true,
                        FileName = fileName
                    }
                };
                return process.Start();
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// Holds the subscription created by StartGetGlobalMandator.
        /// </summary>
        IDisposable globalMandatorSubscribe;
        /// <summary>
        /// StartGetGlobalMandator
        /// </summary>
        public void StartGetGlobalMandator()
        {
            // Each GlobalMandatorChanged event overwrites GlobalMandator with the new mandator
            // number as text, so GetGlobalMandator afterwards reports the latest value.
            globalMandatorSubscribe = ClientServiceManager.Current.GetService<IEventAggregatorService>()
                            .WhenChanged<GlobalMandatorChanged>().Subscribe(c => { GlobalMandator = c.Mandator.ToString(); });
        }

        /// <summary>
        /// GetGlobalMandator
        /// </summary>
        /// <returns></returns>
        public string GetGlobalMandator()
        {
            // Returns whichever came last, the mandator from PrepareEnvironment or the one from
            // the latest change event; empty if neither happened.
            return GlobalMandator;
        }

        /// <summary>
        /// GetTempPath
        /// </summary>
        /// <returns></returns>
        public string GetTempPath()
        {
            // Returns the current user's temp folder as reported by .NET, ending with a directory
            // separator.
            return Path.GetTempPath();
        }

        /// <summary>
        /// ShowProperties
        /// </summary>
        /// <param name="mandator"></param>
        /// <param name="files"></param>
        /// <param name="selectedIndex"></param>
        /// <param name="isDms"></param>
        /// <param name="selectedTabIndex"></param>
        public void ShowProperties(string mandator, string[] files, long selectedIndex, bool isDms, bool isPreviewActive, int selectedTabIndex = 1)
        {
            // Opens the DMS properties view for the given files in a module window. Each entry of
            // files holds a long path and a file id separated by U+0016; selectedIndex picks the
            // entry shown first and selectedTabIndex the starting tab. Exceptions are caught and
            // shown, BaseException as a blocking message and others with details.
            try
            {
                // A non-numeric mandator leaves mandatorNumber at 0 and isValid false; the number
                // is still handed to the launcher, but the mandator context update further down is
                // skipped.
                var isValid = long.TryParse(mandator, out long mandatorNumber);

                var viewModel = new DummyViewModel(CallingViewModel);
                ClientServiceManager.Current.GetService<IDmsService>()
                    .RegisterPrivateContextToViewModel(viewModel, isDms ? ProgramType.SBDMS : ProgramType.SBERP, true);
                var view = new PropertiesLegacyView();
                var selectedFiles = new List<DmsFileModel>();
                // With an empty file list the method returns silently, after the context was
                // already registered.
                if (files.Length == 0) return;
                {
                    foreach (var file in files)
                    {
                        // Empty entries are skipped; an entry made of A#B, the U+0016 separator
                        // and 123 yields long path A#B and file id 123.
                        if (string.IsNullOrEmpty(file)) continue;

                        var values = file.Split('\u0016');
                        // Either part empty throws DmsFileNotFoundException; an entry without
                        // separator has no second part, so indexing values[1] throws instead, and
                        // both end in the catch blocks below.
                        if (string.IsNullOrEmpty(values[0]) || string.IsNullOrEmpty(values[1]))
                        {
                            throw new DmsFileNotFoundException(ExceptionTexts.IllegalFolderReference);
                        }
                        selectedFiles.Add(new DmsFileModel(new DmsLongPath(values[0]), new DmsFileId(values[1])));
                    }

                    // The same module key is passed to the properties view model and to the
                    // launcher.
                    var moduleKey = "Renbevia.Module.Dms.FilePropertiesView";

                    var viewModelLifecycle = new PropertiesViewModel(viewModel, selectedFiles,
                        (int)selectedIndex, isPreviewActive, true, moduleKey,
                        false)
                    {
                        SelectedTabIndex = selectedTabIndex
                    };

                    var moduleLauncherProvider = new ModuleLauncherProvider(null,
                        mandatorNumber,
                        UniqueStartupId.DmsModal) { ModuleKey = moduleKey };
                    // PrepareView creates the launcher window before the owner is set, because a
                    // native owner can only be attached to that window instance.
                    var moduleLauncherWindow = moduleLauncherProvider.PrepareView();

                    StandardModuleHelper.SetModuleSpecificResources(view, moduleLauncherProvider.ClonedLifecycleInfo);

                    // Owner rule: a WPF FormOwner is passed to the launcher; otherwise a non-zero
                    // Formhwnd is attached as native owner; with neither the window has no owner.
                    if (FormOwner != null)
                    {
                        moduleLauncherProvider.WindowOwner = FormOwner;
                    }
                    else
                    if (Formhwnd != 0)
                    {
                        var wih = new WindowInteropHelper(moduleLauncherWindow);
                        wih.Owner = new IntPtr(Formhwnd);
                    }

                    if (isValid)
                    {
                        // Only with a numeric mandator is the number turned into a unique legacy
                        // key and pushed into the module context of the dummy view model, so the
                        // view opens for that mandator.
                        var uid = ClientServiceManager.Current.GetService<ILegacyHelperService>().CreateUniqueIdForLegacyKey(mandatorNumber, LegacyKeyKind.Mandator);
                        ClientServiceManager.Current.GetService<IMandatorChooserService>().UpdateModuleContext(viewModel, uid);
                    }

                    // The view is shown last, after resources, owner and mandator context are in
                    // place.
                    moduleLauncherProvider.ShowView(moduleLauncherWindow, view, viewModelLifecycle, true);
                }
            }
            catch (BaseException ex)
            {
                ClientServiceManager.Current.GetService<IMessageService>().ShowBlockingMessage(this, ex.Message);
            }
            catch (Exception ex)
            {
                ClientServiceManager.Current.GetService<IMessageService>().ShowException(this, ex.Message, ex);
            }
        }

        /// <summary>
        /// GetFilesInformationList
        /// </summary>
        /// <param name="jId"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public List<string> GetFilesInformationList(string jId, string path)
        {
            // Lists the files of one DMS folder as strings made of id, body and name.extension,
            // separated by U+0016.
            var result = new List<string>();
            try
            {
                var viewModel = new DummyViewModel(CallingViewModel);
                ClientServiceManager.Current.GetService<IDmsService>()
                    .RegisterPrivateContextToViewModel(viewModel, ProgramType.SBDMS, true);

                var dmsLongPath = new DmsLongPath(path);

                // Reads the file entries of the folder given as a long path with '#' separators.
                var messages = ClientServiceManager.Current.GetService<IDmsFileService>().GetFiles(viewModel, dmsLongPath);
                foreach (var message in messages)
                {
                    var id = message.Get(DmsPropertyTypes.IDX).Value;
                    var body = message.Get(DmsPropertyTypes.DMS_BODY).Value;
                    var name = message.Get(DmsPropertyTypes.NAME).Value;
                    // The extension loses its dots and is lowercased, so ENDING ".DOCX" with NAME
                    // "Offer" ends the entry with "Offer.docx".
                    var ending = message.Get(DmsPropertyTypes.ENDING).Value.Replace(".", string.Empty).ToLower();


                    result.Add(id + '\u0016' + body + '\u0016' + name + "." + ending);
                }
            }
            catch (BaseException ex)
            {
            }
            catch (Exception ex)
            {
                // A BaseException is swallowed silently while other exceptions are shown; in both
                // cases the entries collected before the failure are returned.
                ClientServiceManager.Current.GetService<IMessageService>().ShowException(this, ex.Message, ex);
            }
            return result;
        }
        public List<String> GetAccountingAreaMailList(string jId)
        {
            // Fixed DMS folder of user text blocks for invoices; the Content and Subject variants
            // below use its Nachricht and Betreff subfolders.
            var path = "OM#Textbausteine#Benutzer#Rechnung";


            return GetFilesInformationList(jId, path);
        }
        public List<String> GetAccountingAreaContentList(string jId)
        {
            var path = "OM#Textbausteine#Benutzer#Rechnung#Nachricht";


            return GetFilesInformationList(jId, path);
        }
        public List<String> GetAccountingAreaSubjectList(string jId)
        {
            var path = "OM#Textbausteine#Benutzer#Rechnung#Betreff";

            return GetFilesInformationList(jId, path);
        }

        public List<String> GetDonationMailList(string jId)
        {
            // Same pattern for donation receipts: this base folder, then its Nachricht and Betreff
            // subfolders in the next two methods.
            var path = "OM#Textbausteine#Benutzer#Zuwendungsbestätigungen";


            return GetFilesInformationList(jId, path);
        }
        public List<String> GetDonationContentList(string jId)
        {
            var path = "OM#Textbausteine#Benutzer#Zuwendungsbestätigungen#Nachricht";

            return GetFilesInformationList(jId, path);
        }
        public List<String> GetDonationSubjectList(string jId)
        {
            var path = "OM#Textbausteine#Benutzer#Zuwendungsbestätigungen#Betreff";

            return GetFilesInformationList(jId, path);
        }

        /// <summary>
        /// ConvertToHtml
        /// </summary>
        private static string ConvertToHtml(object callingObject, Microsoft.Office.Interop.Word.Application winWord, DmsLongPath path, DmsFileId id, bool isSubject)
        {
            // Renders one DMS Word template either as a one-line subject or as an HTML mail body,
            // using the hidden Word instance supplied by the caller. In both cases the result is
            // stored in the legacy cache under the file id before it is returned, which lets
            // GetAccountingAreaMailHtml answer later calls from that cache.
            ClientServiceManager.Current.GetService<ILoggingService>().Log("ConvertToHtml");

            // Resolves the DMS file to a local file path that Word can open.
            var filePath = ClientServiceManager.Current.GetService<IDmsFileService>().GetPath(
                callingObject, path, id, true, string.Empty, string.Empty);
            ClientServiceManager.Current.GetService<ILoggingService>()
                .Log("filePath:" + filePath);

            object fileName = filePath;

            var docs = winWord.Documents;

            // All optional Open parameters are left as Type.Missing, so Word applies its defaults.
            var doc = docs.Open(ref fileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            // For a subject with more than one paragraph everything after the first line is
            // removed: the whole document is selected, the selection start moves down one line and
            // the remaining selection is deleted.
            if (isSubject && doc.Paragraphs.Count > 1)
            {
                winWord.ActiveWindow.ActivePane.View.Type = Microsoft.Office.Interop.Word.WdViewType.wdNormalView;
                doc.Select();

                object unit = Microsoft.Office.Interop.Word.WdUnits.wdLine;
                object count = 1;
                winWord.Selection.MoveStart(ref unit, ref count);
                winWord.Selection.Delete(Type.Missing, Type.Missing);
            }

            ClientServiceManager.Current.GetService<ILoggingService>().Log("Part1");

            IWordFieldService wordFieldService = new WordFieldService();
            wordFieldService.CheckFieldsInRange(doc, doc.Content, true, false);

            ClientServiceManager.Current.GetService<ILoggingService>().Log("Update CustomDocumentProperties");

            // Every custom document property gets its own name wrapped in single quotes as value,
            // so a property named Customer then holds 'Customer'; the field update below shows
            // these quoted names wherever fields display the properties.
            foreach (var customDocumentProperty in doc.CustomDocumentProperties)
            {
                customDocumentProperty.Value = "'" +
                                               customDocumentProperty.Name + "'";

                // The runtime callable wrapper of each property is released as soon as the loop is
                // done with it.
                if (Marshal.IsComObject((object)customDocumentProperty)) Marshal.FinalReleaseComObject(customDocumentProperty);
            }
            // Updates all fields in the whole document range after the property values changed.
            doc.Range(Type.Missing, Type.Missing).Fields.Update();
            ClientServiceManager.Current.GetService<ILoggingService>().Log("After Update CustomDocumentProperties");

            if (isSubject)
            {
                // Word ends paragraphs with carriage returns; removing them gives the subject as a
                // single string.
                var resultText = doc.Content.Text.Replace("\r", string.Empty);
                ClientServiceManager.Current.GetService<ILoggingService>()
                    .Log("resultText:" + resultText);

                CacheLegacyAccessHelpers.PerformCacheCall(
                    "OM.Manager.PutEmailInfo", ProgramType.SBDMS, id.Value,
                    resultText);

                // The document is closed without saving, so the file on disk keeps its original
                // content.
                doc.Close(Word.WdSaveOptions.wdDoNotSaveChanges);
                if (Marshal.IsComObject(doc)) Marshal.ReleaseComObject(doc);
                doc = null;
                ClientServiceManager.Current.GetService<ILoggingService>().Log("return resultText:" + resultText);
                return resultText;
            }

            ClientServiceManager.Current.GetService<ILoggingService>().Log("WebOptions");

            // Web options for the HTML export: UTF-8 encoding, CSS and VML, no PNG, long file
            // names and supporting files organised in a folder next to the .htm file.
            doc.Application.DefaultWebOptions().SaveNewWebPagesAsWebArchives = true;
            doc.WebOptions.RelyOnCSS = true;
            doc.WebOptions.OptimizeForBrowser = true;
            doc.WebOptions.OrganizeInFolder = true;
            doc.WebOptions.UseLongFileNames = true;
            doc.WebOptions.RelyOnVML = true;
            doc.WebOptions.AllowPNG = false;
            doc.WebOptions.ScreenSize = Microsoft.Office.Core.MsoScreenSize.msoScreenSize1280x1024;
            doc.WebOptions.Encoding = Microsoft.Office.Core.MsoEncoding.msoEncodingUTF8;
            doc.Application.DefaultWebOptions().SaveNewWebPagesAsWebArchives = true;

            // The HTML goes into the DMS temp folder under the user's temp path, created on first
            // use.
            var tempPath = Path.Combine(Path.GetTempPath(), Constants.DmsTempFolderName);
            ClientServiceManager.Current.GetService<ILoggingService>().Log("tempPath:" + tempPath);

            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            // The output name is the source file name with .htm, so Offer.docx becomes Offer.htm
            // and the same template always maps to the same temp file.
            var temp = Path.Combine(tempPath, Path.GetFileNameWithoutExtension(filePath) + ".htm");
            ClientServiceManager.Current.GetService<ILoggingService>().Log("temp:" + temp);

            // A previous export with that name is deleted first; if deletion fails the error is
            // ignored.
            if (File.Exists(temp))
            {
                try
                {
                    File.Delete(temp);
                }
                catch (Exception ex)
                {
                }
            }

            ClientServiceManager.Current.GetService<ILoggingService>().Log("SaveAs2");

            object fileFormat = Word.WdSaveFormat.wdFormatHTML;
            // Saves the document in Word's HTML format; the remaining parameters keep their
            // defaults.
            doc.SaveAs2(temp, fileFormat, System.Type.Missing, System.Type.Missing, System.Type.Missing,
                System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing,
                System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing,
                System.Type.Missing, System.Type.Missing,
                System.Type.Missing);

            doc.Close(Word.WdSaveOptions.wdDoNotSaveChanges);
            if (Marshal.IsComObject(doc)) Marshal.ReleaseComObject(doc);
            doc = null;
            // Only the .htm text is read back; supporting files in the side folder are not part of
            // the result.
            var result = File.ReadAllText(temp);
            ClientServiceManager.Current.GetService<ILoggingService>().Log("result.Length" + result.Length.ToString());
            // Bodies above 2,000,000 characters are rejected with a DmsException before anything
            // is cached; the calling method shows it as a blocking message.
            if (result.Length > 2000000)
            {
                throw new DmsException("Der Mailtext ist zu groß, bitte kürzen Sie den Inhalt");
            }

            ClientServiceManager.Current.GetService<ILoggingService>().Log("OM.Manager.PutEmailInfo");

            CacheLegacyAccessHelpers.PerformCacheCall(
                "OM.Manager.PutEmailInfo",
                ProgramType.SBDMS, id.Value,
                result);

            ClientServiceManager.Current.GetService<ILoggingService>().Log("return result:" + result);

            return result;
        }

        /// <summary>
        /// GetAccountingAreaMailHtml
        /// </summary>
        /// <param name="jId"></param>
        /// <param name="path"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetAccountingAreaMailHtml(string jId, string path, string id, bool isSubject)
        {
            
            // Returns the subject text or HTML body for one template, from the legacy cache when
            // possible and otherwise by converting it with a hidden Word instance; returns null
            // after showing the error when conversion fails.
            ClientServiceManager.Current.GetService<ILoggingService>().Log("jId:" + jId);
            ClientServiceManager.Current.GetService<ILoggingService>().Log("path:" + path);
            ClientServiceManager.Current.GetService<ILoggingService>().Log("id:" + id);
            ClientServiceManager.Current.GetService<ILoggingService>().Log("isSubject:" + isSubject.ToString());

            ObjectCheck.ThrowIfObjectIsNull(path, "path");
            ObjectCheck.ThrowIfObjectIsNull(id, "id");
            ObjectCheck.ThrowIfObjectIsNull(jId, "jId");

            // A cache entry shows its kind by its start: text beginning with <html is a stored
            // body, anything else a stored subject. A hit is returned only when its kind matches
            // the request, so a cached "Invoice 12" answers isSubject true, while a body request
            // with that entry still converts the document.
            var checkResult = CacheLegacyAccessHelpers.PerformCacheCall(
                "OM.Manager.GetEmailInfo", ProgramType.SBDMS, id);
            ClientServiceManager.Current.GetService<ILoggingService>().Log("OM.Manager.GetEmailInfo:" + checkResult);
            if (!string.IsNullOrEmpty(checkResult))
            {
                if (checkResult.StartsWith("<html") && !isSubject)
                {
                    return checkResult;
                }
                if (!checkResult.StartsWith("<html") & isSubject)
                {
                    return checkResult;
                }
            }

            var viewModel = new DummyViewModel(CallingViewModel);
            ClientServiceManager.Current.GetService<IDmsService>()
                .RegisterPrivateContextToViewModel(viewModel, ProgramType.SBDMS, true);

            Microsoft.Office.Interop.Word.Application winWord = null;

            try
            {
                // A new, invisible Word instance with alerts switched off is started for each
                // conversion that misses the cache.
                winWord = new Microsoft.Office.Interop.Word.Application();
                winWord.Visible = false;
                winWord.DisplayAlerts = Microsoft.Office.Interop.Word.WdAlertLevel.wdAlertsNone;
                var dmsLongPath = new DmsLongPath(path);
                var dmsFileId = new DmsFileId(id);
                return ConvertToHtml(viewModel, winWord, dmsLongPath, dmsFileId, isSubject);
            }
            catch (BaseException ex)
            {
                ClientServiceManager.Current.GetService<IMessageService>().ShowBlockingMessage(viewModel, ex.Message);
            }
            catch (Exception ex)
            {
                ClientServiceManager.Current.GetService<IMessageService>().ShowException(viewModel, ex.Message, ex);
            }
            finally
            {
                // Word is quit without saving and its COM object released whether conversion
                // succeeded or failed, so no hidden Word instance from this call is left running.
                if (winWord != null)
                {
                    winWord.Quit(Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges);

                    if (Marshal.IsComObject(winWord)) Marshal.ReleaseComObject(winWord);
                    winWord = null;
                }
            }

            // Reached only after a failure was shown; callers get null.
            return null;
        }

        /// <summary>
        /// SelectFile
        /// </summary>
        /// <param name="mandator"></param>
        /// <param name="type"></param>
        /// <param name="preSelectedFolder"></param>
        /// <param name="preSelectedFile"></param>
        /// <param name="isDms"></param>
        /// <returns></returns>
        public string SelectFile(string mandator, string type, string preSelectedFolder, string preSelectedFile,
            bool isDms = true)
        {
            // Maps the text type to a SelectFileType and its start folders. For each known type an
            // empty preSelectedFolder falls back to fixed DMS folders; otherwise the given folder
            // is converted from backslash to '#' separators, so OM\Dokumente\Steuer becomes
            // OM#Dokumente#Steuer. An unknown type returns an empty string without opening any
            // dialog.
            SelectFileType selectFileType;
            var preSelectedFolders = new List<IDmsLongPath>();
            switch (type)
            {
                case "TEXTBAUSTEIN":
                    selectFileType = SelectFileType.Template;
                    if (string.IsNullOrEmpty(preSelectedFolder))
                    {
                        // Text blocks start in two folders, the Benutzer one and a second one
                        // beside it.
                        preSelectedFolders.Add(new DmsLongPath("OM#Textbausteine#Benutzer"));
                        preSelectedFolders.Add(new DmsLongPath("OM#Textbausteine#Renbevia"));
                    }
                    else
                    {
                        preSelectedFolders.Add(new DmsLongPath(preSelectedFolder.Replace("\\", "#")));
                    }
                    break;
                case "FBQTG":
                    selectFileType = SelectFileType.FBQTG_Folder;
                    if (string.IsNullOrEmpty(preSelectedFolder))
                    {
                        preSelectedFolders.Add(new DmsLongPath(
                            "OM#Vorlagen#Benutzer#Mandant#Quittungen#Kasse"));
                        preSelectedFolders.Add(new DmsLongPath(
                            "OM#Vorlagen#Renbevia#Mandant#Quittungen#Kasse"));
                    }
                    else
                    {
                        preSelectedFolders.Add(new DmsLongPath(preSelectedFolder.Replace("\\", "#")));
                    }

                    break;
                case "XBRL":
                    selectFileType = SelectFileType.XBRLTemplate;
                    if (string.IsNullOrEmpty(preSelectedFolder))
                    {
                        preSelectedFolders.Add(new DmsLongPath(
                            "OM#Dokumente"));
                    }
                    else
                    {
                        preSelectedFolders.Add(new DmsLongPath(preSelectedFolder.Replace("\\", "#")));
                    }

                    break;
                case "PE":
                    selectFileType = SelectFileType.FileIdIsRequired;
                    if (string.IsNullOrEmpty(preSelectedFolder))
                    {
                        preSelectedFolders.Add(new DmsLongPath(
                            "OM#Posteingang"));
                    }
                    else
                    {
                        preSelectedFolders.Add(new DmsLongPath(preSelectedFolder.Replace("\\", "#")));
                    }

                    break;
                case "PA":
                    selectFileType = SelectFileType.MailSaved;
                    if (string.IsNullOrEmpty(preSelectedFolder))
                    {
                        preSelectedFolders.Add(new DmsLongPath(
                            "OM#Postausgang"));
                    }
                    else
                    {
                        preSelectedFolders.Add(new DmsLongPath(preSelectedFolder.Replace("\\", "#")));
                    }

                    break;
                default:
                    return string.Empty;
            }

            var dmsFileModel = SelectFile(mandator, selectFileType, preSelectedFolders,
                preSelectedFile, isDms);

            // A selected file comes back as name with type, U+0016, the long path with '#' turned
            // into backslashes plus a trailing backslash, U+0016, file id; a.docx in
            // OM#Posteingang thus gives a.docx, separator, OM\Posteingang\, separator, id. A null
            // result gives an empty string.
            return dmsFileModel == null
                ? string.Empty
                : (dmsFileModel.NameWithFileType + '\u0016' +
                    dmsFileModel.LongPath.Value.Replace("#", "\\") + "\\" +
                    '\u0016' + dmsFileModel.FileId.Value);
        }

        /// <summary>
        /// SelectFile
        /// </summary>
        /// <param name="mandator"></param>
        /// <param name="type"></param>
        /// <param name="isDms"></param>
        /// <returns></returns>
        public DmsFileModel SelectFile(string mandator, SelectFileType type, List<IDmsLongPath> preSelectedFolders,
            string preSelectedFile, bool isDms = true)
        {
            // Shows the DMS file selection dialog and returns the view model's SelectedFile
            // afterwards, or null after an exception was shown.
            try
            {
                var viewModel = new DummyViewModel(CallingViewModel);

                long mandatorNumber;
                // A numeric mandator opens a private context scope bound to that mandator,
                // otherwise a scope without one; in the second case TryParse leaves mandatorNumber
                // at 0, which is still passed to the launcher.
                IDisposable subscription = long.TryParse(mandator, out mandatorNumber)
                    ? DmsPrivateContextScope.Create(viewModel, mandatorNumber)
                    : DmsPrivateContextScope.Create(viewModel);

                using (subscription)
                {
                    var view = new SelectFileDialogView();
                    view.RequestExitViaBackButton = false;
                    DmsFileId dmsFileId = null;
                    // A null preSelectedFile means no file is preselected.
                    if (preSelectedFile != null)
                    {
                        dmsFileId = new DmsFileId(preSelectedFile);
                    }

                    var viewModelLifecycle = new SelectFileViewModel(viewModel, type, "SelectFileView",
                        preSelectedFolders, dmsFileId);

                    // Unlike ShowProperties, this launcher is told it has a window owner.
                    var moduleLauncherProvider =
                        new ModuleLauncherProvider(null, mandatorNumber,
                            UniqueStartupId.DmsModal) { HasWindowOwner = true, ModuleKey = "SelectFileView" };
                    var moduleLauncherWindow = moduleLauncherProvider.PrepareView();

                    StandardModuleHelper.SetModuleSpecificResources(view, moduleLauncherProvider.ClonedLifecycleInfo);

                    // Same owner rule as in ShowProperties: WPF FormOwner first, else a non-zero
                    // native Formhwnd.
                    if (FormOwner != null)
                    {
                        moduleLauncherProvider.WindowOwner = FormOwner;
                    }
                    else
                    if (Formhwnd != 0)
                    {
                        var wih = new WindowInteropHelper(moduleLauncherWindow);
                        wih.Owner = new IntPtr(Formhwnd);
                    }

                    moduleLauncherProvider.ShowView(moduleLauncherWindow, view, viewModelLifecycle, true);

                    // The selection is read after ShowView returns and before the using block
                    // disposes the context scope.
                    return viewModelLifecycle.SelectedFile;
                }
            }
            catch (BaseException ex)
            {
                ClientServiceManager.Current.GetService<IMessageService>().ShowBlockingMessage(this, ex.Message);
            }
            catch (Exception ex)
            {
                ClientServiceManager.Current.GetService<IMessageService>().ShowException(this, ex.Message, ex);
            }

            return null;
        }

        /// <summary>
        /// Open a dms file
        /// </summary>
        /// <param name="path"></param>
        /// <param name="fileId"></param>
        public void Open(string path, string fileId, bool isDms)
        {
            // Opens a DMS file after registering an SBDMS or SBERP context, depending on isDms, on
            // a fresh DummyViewModel.
            try
            {
                var viewModel = new DummyViewModel(CallingViewModel);

                if (isDms)
                {
                    ClientServiceManager.Current.GetService<IDmsService>().RegisterPrivateContextToViewModel(viewModel,
                        ProgramType.SBDMS, true);
                }
                else
                {
                    ClientServiceManager.Current.GetService<IDmsService>().RegisterPrivateContextToViewModel(viewModel,
                    ProgramType.SBERP, true);
                }

                try
                {
                    // The lock check only informs: a DmsLockedException is shown with the file id
                    // and the lock message, and the file is opened afterwards anyway.
                    ClientServiceManager.Current.GetService<IDmsFileService>().IsLocked(viewModel, new DmsFileId(fileId));
                }
                catch (DmsLockedException ex)
                {
                    ClientServiceManager.Current.GetService<IMessageService>().ShowBlockingMessage(viewModel, string.Format(ExceptionTexts.FileIsLocked, fileId, ex.Message));
                }

                // Other exceptions from the lock check or from opening reach the outer handlers,
                // BaseException as a blocking message and anything else with details.
                ClientServiceManager.Current.GetService<IDmsFileService>().Open(viewModel, new DmsLongPath(path), new DmsFileId(fileId), string.Empty);
            }
            catch (BaseException ex)
            {
                ClientServiceManager.Current.GetService<IMessageService>().ShowBlockingMessage(this, ex.Message);
            }
            catch (Exception ex)
            {
                ClientServiceManager.Current.GetService<IMessageService>().ShowException(this, ex.Message, ex);
            }
        }

        public void WriteToLog(string message, string callerMemberName)
        {
            // The host creates the helper before PrepareEnvironment registers the logging service.
            ClientServiceManager.Current.TryGetService(out logService);
            // TryGetService refreshes the field on every call; when no logging service is
            // registered, the null-conditional call drops the message.
            logService?.Log(message, callerMemberName: callerMemberName);
        }
    }
}
