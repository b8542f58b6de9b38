/*
 * Decides whether the client or the server installation needs an update and starts the matching
 * external installer, either a setup bundle, an MSI, or a chain of MSP patches run through
 * msiexec. The public entry points check versions from the database server, the local client and
 * files under the server's cache path, then hand off to private helpers. If the cache path's
 * Update folder cannot be read, an internet fallback checks for and downloads patches or a bundle
 * instead. Most helpers start the installer without waiting for it and then end the normal flow by
 * throwing UpdateFailedException("Shutdown") rather than returning.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using CacheObjectSubstitute;
using HybridShell.Resources;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Renbevia.Core;
using Renbevia.DataTypes;
using Renbevia.LegacyInfrastructure;
using Renbevia.Module.TaxComfort;
using Renbevia.ModuleBase;
using Renbevia.ShellInfrastructure;
using Renbevia.Win32;
using BaseException = Renbevia.Core.BaseException;
using CacheLegacyAccessHelpers = Renbevia.LegacyInfrastructure.CacheLegacyAccessHelpers;
using VersionDownloadInformation = Renbevia.ShellInfrastructure.VersionDownloadInformation;
using Win32Api = Renbevia.Win32.Win32Api;

namespace HybridShell
{
    /// <summary>
    /// Holds no instance state: every method looks up its services from
    /// ClientServiceManager.Current on each call, so calls can come in any order.
    /// </summary>
    public class UpdateService : IUpdateService, IClientService
    {
        /// <summary>
        /// Name of the version descriptor inside the Update folder; its presence also decides which
        /// update route UpdateClientVersion takes.
        /// </summary>
        private const string CLIENT_UPDATE_FILE_NAME = "ClientUpdateVersion.xml";
        /// <summary>
        /// Subfolder of the cache path that holds update files: the emergency DLL, SBVCHECK.EXE,
        /// hotfix .msp files, patches and the setup MSI.
        /// </summary>
        private const string UPDATER_FOLDER = "Update";

        /// <summary>
        /// Offers a server bundle update, but only when all three hold: the cache host is this
        /// machine, the user is the administrator account, and automatic download is switched on in
        /// the database.
        /// </summary>
        public void HandleServerUpdate(object callingViewModel)
        {
            IModuleContext moduleContext = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(callingViewModel);

            string renbeviaUserName = moduleContext.LegacyContext.RenbeviaUserName;
            
            if (NetworkHelper.IsLocalHost(moduleContext.LegacyContext.CacheHost) && string.Equals(renbeviaUserName,ShellConstants.AdministratorUsername) && IsAutomaticDownloadActive())
            {
                // A null cache path ends the check silently; unlike HandleClientUpdate, no
                // exception is raised here.
                string cachePath = StartupHelper.DetermineCachePath(callingViewModel);
                if (cachePath == null)
                {
                    return;
                }

                string jsonPath = Path.Combine(cachePath, "UpdateHelper", "Updates", "renbevia.json");
                // The server version is passed as a string because IsValidUpdateAvailable compares
                // it against the entries of renbevia.json.
                string serverVersionNumber = ClientVersionInfoFactory.GetServerVersion().ToString();
                string bundleFilename;

                bool isNewerVersionAvailable = VersionDownloadInformation.IsValidUpdateAvailable(jsonPath, serverVersionNumber, out bundleFilename);

                if (!isNewerVersionAvailable)
                {
                    return;
                }

                // The JSON is read a second time here only to show its VersionNumber in the
                // question; the bundle file name comes from the earlier out parameter.
                VersionDownloadInformation versionDownloadInformation = VersionDownloadInformation.FromJsonFile(jsonPath);

                bool? updateNow = ClientServiceManager.Current.GetService<IMessageService>().
                                    GetBlockingYesNoFeedback(callingViewModel, string.Format(ShellTexts.InstallUpdateQuestionText, versionDownloadInformation.VersionNumber, bundleFilename),
                                    FeedbackMessageIntention.Warning, DefaultButton.Yes);
                // A null answer (dialog dismissed) counts the same as No.
                if (updateNow != true)
                {
                    return;
                }

                bool successful = InstallBundle(callingViewModel, bundleFilename, " /autostart /LaunchClient");
                if (successful)
                {
                    // On a successful start the method does not return normally: it throws
                    // UpdateFailedException("Shutdown"), and callers must let it pass so the
                    // installer can replace the running files.
                    throw new UpdateFailedException("Shutdown");
                }
            }
        }

        /// <summary>
        /// Reads the AutoDownloadUpdate flag through a database call; only the exact string "1"
        /// enables it, so "1 ", "true" or an empty result all count as off.
        /// </summary>
        private static bool IsAutomaticDownloadActive()
        {
            string queryResult = CacheLegacyAccessHelpers.PerformCacheCall("Allgemein.Ausgabe.duplexPAR", "CTRL", "UPDATE", "AutoDownloadUpdate");
            return queryResult == "1";
        }

        /// <summary>
        /// Runs the client-side update check at login and returns whether startup may go on; a
        /// successful installer start throws UpdateFailedException("Shutdown") from the helpers
        /// instead of returning.
        /// </summary>
        public async Task<bool> HandleClientUpdate(object callingViewModel)
        {
            var msgService = ClientServiceManager.Current.GetService<IMessageService>();

            string cachePath = StartupHelper.DetermineCachePath(callingViewModel);

            // A missing or blank cache path is fatal here, because every update file is looked up
            // below it.
            if (string.IsNullOrWhiteSpace(cachePath))
            {
                throw new UpdateFailedException(ExceptionTexts.CouldNotDetermineCachePathInvalidPort);
            }

            try
            {
                // Stores the resolved cache path for the current user before any update work; if
                // that write fails, the whole update is abandoned with an error message.
                RegistryAccess.SetCurrentUserValue(Renbevia.ShellInfrastructure.Resources.ShellRegistrySettings.PrimaryCachePathSetting, cachePath);
            }
            catch (RegistryAccessFailedException ex)
            {
                ClientServiceManager.Current.GetService<ILoggingService>().Log(ex.Message);
                msgService.ShowBlockingMessage(callingViewModel, string.Format(ExceptionTexts.CouldNotInstallClientUpdate, ex.Message), MessageIntention.Error);
                return false;
            }

            // Runs before any version comparison, so a repair DLL placed in the Update folder can
            // act even on a client that is otherwise up to date.
            ApplyEmergencyRoutineIfNeeded(cachePath);

            // Three-state result: true means nothing to do or done, false means failed or
            // declined, and null means the Update folder could not be reached, which triggers the
            // internet fallback below.
            bool? updateSuccessful = true;

            if (IsClientVersionCheckingEnabled())
            {
                try
                {
                    ClientVersionInfo clientVersionInfo = ClientVersionInfoFactory.GetClientVersionInfoLocal("");
                    ClientVersionInfo serverClientVersionInfo = ClientVersionInfoFactory.GetClientVersionInfoOnServer(cachePath);

                    // Only an older local client leads to an update; a newer local client passes
                    // this method and is left to the version checks done elsewhere.
                    if (clientVersionInfo.ClientVersion < serverClientVersionInfo.ClientVersion)
                    {
                        ClientServiceManager.Current.GetService<ILoggingService>().Log(
                            $"Clientversion { clientVersionInfo.ClientVersion} != Serverversion {serverClientVersionInfo.ClientVersion}");

                        // Equal RequiredDbVersion means the newer client still works with the same
                        // database, so the update is optional and asked with default No; a
                        // different value makes the update mandatory without a question.
                        if (clientVersionInfo.RequiredDbVersion == serverClientVersionInfo.RequiredDbVersion)
                        {
                            // The option key joins the resource name with the server client
                            // version, so each target version gets its own key.
                            if (msgService.GetBlockingYesNoFeedbackWithCacheOption(callingViewModel,
                                ShellTexts.RunOptionalClientVersionUpdateQuestionText,
                                ShellTexts.RunOptionalClientVersionUpdateQuestionTitle,
                                FeedbackMessageIntention.Warning, nameof(ShellTexts.RunOptionalClientVersionUpdateQuestionText) + serverClientVersionInfo.ClientVersion, DefaultButton.No))
                            {
                                updateSuccessful = UpdateClientVersion(callingViewModel, cachePath, clientVersionInfo.ClientVersion,
                                    serverClientVersionInfo.ClientVersion, true);
                            }
                        }
                        else
                        {
                            updateSuccessful = UpdateClientVersion(callingViewModel, cachePath, clientVersionInfo.ClientVersion,
                                serverClientVersionInfo.ClientVersion, false);
                        }
                    }
                }
                catch (FileNotFoundException fe)
                {
                    msgService.ShowBlockingErrorMessage(callingViewModel, string.Format(Renbevia.ModuleBase.Resources.ExceptionTexts.CriticalFileNotFound, fe.FileName));
                    updateSuccessful = false;
                }
                catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
                {
                    updateSuccessful = null;
                }
            }

            if (updateSuccessful == null)
            {
                updateSuccessful = await HandleClientUpdateWithoutAccessToSBCacheDirectory(callingViewModel);
            }

            // By this point updateSuccessful can no longer be null, because a null value has just
            // been replaced by the fallback's bool.
            return updateSuccessful.Value;
        }        

        /// <summary>
        /// Fallback used when the server's Update folder is unreachable: it compares the local
        /// client version with the server version and fetches the missing patches or a full bundle
        /// over the internet.
        /// </summary>
        private async Task<bool> HandleClientUpdateWithoutAccessToSBCacheDirectory(object callingViewModel)
        {
            var msgService = ClientServiceManager.Current.GetService<IMessageService>();

            try
            {
                int clientVersion = ClientVersionInfoFactory.GetClientVersionInfoLocal("").ClientVersion;
                int requiredClientVersion = ClientVersionInfoFactory.GetServerVersion();

                if (clientVersion < requiredClientVersion)
                {
                    if (!NetworkHelper.IsConnectedToInternet())
                    {
                        // Thrown as FileNotFoundException only so the general catch below shows it
                        // to the user together with the other download errors.
                        throw new FileNotFoundException("Der Rechner hat keinen Zugriff auf das Internet, daher kann ein benötigtes Update nicht heruntergeladen werden.");
                    }

                    ClientServiceManager.Current.GetService<ILoggingService>().Log(
                        $"Clientversion { clientVersion} != Serverversion {requiredClientVersion}");
                    List<string> allPatchFiles = new List<string>();
                    // Walks downward from the required version to just above the installed one;
                    // e.g. client 2301 and server 2303 probe ClientPatch2303.msp and then
                    // ClientPatch2302.msp. The guard above ensures the loop ends.
                    for (int version = requiredClientVersion; version != clientVersion; version--)
                    {
                        string patchFilename = $"ClientPatch{version}.msp";
                        var patchOnFtpServer = await IsPatchOnFtpServer(callingViewModel, patchFilename);

                        // A single missing patch abandons the patch chain and switches to
                        // installing a complete bundle, which returns from the method directly.
                        if (!patchOnFtpServer)
                        {
                            VersionDownloadInformation versionDownloadInformation = await GetRenbeviaVersionDownloadInformation();

                            if (versionDownloadInformation == null)
                            {
                                throw new BaseException("Ein Zugriff auf die Datei renbevia.json war nicht möglich.");
                            }

                            if (!versionDownloadInformation.Equals(version.ToString()))
                            {
                                throw new FileNotFoundException("Die benötigte Datei " + patchFilename + " konnte nicht vom Renbevia-Ftp-Server heruntergeladen werden.");
                            }

                            if (!msgService.GetBlockingYesNoFeedback(callingViewModel, $"Ihr Server benötigt eine aktuellere Clientversion {clientVersion} vs. {version}. Ein Zugriff auf die Updatedateien im SBCache-Verzeichnis des Server ist nicht möglich. Soll die benötigte Datei vom Renbevia-Ftp-Server heruntergeladen und installiert werden? Dies kann je nach Internetgeschwindigkeit lange dauern.",
                                FeedbackMessageIntention.Warning, DefaultButton.No))
                            {
                                return false;
                            }

                            // The status texts are published to the login view; the boolean
                            // differs between the download and the verification step.
                            ClientServiceManager.Current.GetService<IEventAggregatorService>().Publish(new UpdateLoginProperties("Installationsdatei wird heruntergeladen...", false));
                            var filename = DownloadBundleToTempFolder(callingViewModel, versionDownloadInformation);

                            ClientServiceManager.Current.GetService<IEventAggregatorService>().Publish(new UpdateLoginProperties("Überprüfe Installationsdatei...", true));
                            // The downloaded bundle is installed only if
                            // VersionDownloadInformation accepts the file; a rejected file returns
                            // false without a message here.
                            if (!versionDownloadInformation.IsFileValid(filename))
                            {
                                return false;
                            }
                            
                            return InstallBundleAsClient(callingViewModel, filename);
                        }

                        allPatchFiles.Add(patchFilename);
                    }
                    
                    if (!msgService.GetBlockingYesNoFeedback(callingViewModel, $"Ihr Server benötigt eine aktuellere Clientversion {clientVersion} vs. {requiredClientVersion}. Ein Zugriff auf die Patchdateien im SBCache-Verzeichnis des Server ist nicht möglich. Sollen die benötigten Dateien vom Renbevia-Ftp-Server heruntergeladen und installiert werden? Dies kann je nach Internetgeschwindigkeit lange dauern.",
                             FeedbackMessageIntention.Warning, DefaultButton.No))
                    {
                        return false;
                    }

                    // The list was filled from newest to oldest, so reversing it gives ascending
                    // order, e.g. [ClientPatch2302, ClientPatch2303], for msiexec.
                    allPatchFiles.Reverse();

                    var downloadedFiles = new List<string>();
                    foreach (var filename in allPatchFiles)
                    {
                        ClientServiceManager.Current.GetService<IEventAggregatorService>().Publish(new UpdateLoginProperties("Patchdatei wird heruntergeladen...", false));
                        // A null return means the download failed; the user is told which file
                        // failed and nothing is installed.
                        string filenameOfDownload = DownloadMspFromFtpServer(callingViewModel, filename);
                        if (string.IsNullOrEmpty(filenameOfDownload))
                        {
                            msgService.ShowBlockingErrorMessage(callingViewModel, "Die Datei " + filename + " konnte nicht heruntergeladen werden.");
                            return false;
                        }

                        downloadedFiles.Add(filenameOfDownload);
                    }

                    string logFile = Path.Combine(Path.GetTempPath(),$"RenbeviaClientPatch{requiredClientVersion}.log");

                    // All patches go into one msiexec /update call as a semicolon-separated list,
                    // with a verbose log in the temp folder named after the target version.
                    if (CreateMsiProcess(" /update " + Helpers.EscapePath(String.Join(";", downloadedFiles))
                                                     + " /qb /l*v " + Helpers.EscapePath(logFile)
                                                     + " LAUNCHCLIENT=true"))
                    {
                        throw new UpdateFailedException("Shutdown");
                    }
                }
                else if (clientVersion != requiredClientVersion)
                {
                    return false;
                }
            }
            catch (Exception ex) when (ex is not UpdateFailedException)
            {
                msgService.ShowBlockingErrorMessage(callingViewModel,"Das Clientupdate über den Renbevia-Ftp-Server konnte nicht durchgeführt werden: " 
                                                                        + CommonHelpers.GetExceptionMessageIncludingInnerExceptions(ex));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads Renbevia.EmergencyProcedure.dll from the Update folder, only if its signature
        /// check passes, and calls its static parameterless Repair method.
        /// </summary>
        private void ApplyEmergencyRoutineIfNeeded(string cachePath)
        {
            try
            {
                string emergencyProcedurePath = Path.Combine(cachePath, UPDATER_FOLDER, "Renbevia.EmergencyProcedure.dll");

                if (File.Exists(emergencyProcedurePath) && Helpers.IsRenbeviaSignatureInFile(emergencyProcedurePath))
                {
                    // The assembly is loaded from a byte array rather than from the path, so the
                    // file on the share is not held open by the loaded assembly.
                    var assembly = AppDomain.CurrentDomain.Load(File.ReadAllBytes(emergencyProcedurePath));
                    var emergencyType = assembly.GetType("Renbevia.EmergencyProcedure.RepairClass");
                    var repairMethod = emergencyType.GetMethod("Repair");
                    repairMethod?.Invoke(null, null);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs the database environment checks in order, system check, optional engine version
        /// check, then client/server version check, and maps the outcome to a
        /// CacheEnvironmentResult.
        /// </summary>
        public async Task<CacheEnvironmentResult> CheckCacheEnvironmentAsync(object viewModel, string jId)
        {
            IMessageService msgService = ClientServiceManager.Current.GetService<IMessageService>();
            try
            {
                CacheContainerBase cacheResult;
                cacheResult = await CacheLegacyAccessHelpers.PerformCacheCommonResultCallAsync(CacheLegacyCalls.CheckCacheSystem).ConfigureAwait(false);

                if (cacheResult.ErrorCode.Value != 0)
                {
                    msgService.ShowBlockingMessage(viewModel, cacheResult.ErrorText, MessageIntention.Error);
                    // Even when the system check reports an error, the ReturnCode value 1000000039
                    // is treated as Passed after the message is shown; any other return code gives
                    // CacheError.
                    return cacheResult.ReturnCode == 1000000039 ? CacheEnvironmentResult.Passed : CacheEnvironmentResult.CacheError;
                }

                // Can be switched off through a registry setting; a registry read failure leaves
                // the check on.
                if (IsDatabaseEngineVersionCheckingEnabled())
                {
                    cacheResult = await CacheLegacyAccessHelpers.PerformCacheCommonResultCallAsync(CacheLegacyCalls.GetCacheSystemParameters, jId).ConfigureAwait(false);

                    if (cacheResult.ErrorCode.Value != 0)
                    {
                        msgService.ShowBlockingMessage(viewModel, cacheResult.ErrorText, MessageIntention.Error);
                        return CacheEnvironmentResult.CacheError;
                    }

                    // Takes the first run of four digits from the engine version text, e.g.
                    // "2022.1.3" gives 2022, and compares it with the minimum. If there is no
                    // match the empty string makes int.Parse throw FormatException, which is
                    // handled by the last catch.
                    if (
                        int.Parse(
                            Regex.Match((string)((dynamic)cacheResult).CacheVersion, @"\d{4}").ToString()) <
                        int.Parse(ShellConstants.MinRequiredIrisVersion))
                    {
                        msgService.ShowBlockingMessage(viewModel, ExceptionTexts.UnsupportedCacheVersion,
                            MessageIntention.Error);
                        return CacheEnvironmentResult.EnvironmentFailed;
                    }
                }

                return HandleClientVersionCheck(viewModel);
            }
            catch (RuntimeBinderException ex)
            {
                throw new ShellException(ExceptionTexts.ErrorCheckingCache, ex);
            }
            catch (FileNotFoundException fe)
            {
                msgService.ShowBlockingErrorMessage(viewModel, string.Format(Renbevia.ModuleBase.Resources.ExceptionTexts.CriticalFileNotFound, fe.FileName));
                return CacheEnvironmentResult.CacheError;
            }
            catch when (!AssureAnnualUpdateIsInstalled(viewModel))
            {
                return CacheEnvironmentResult.Cancelled;
            }
        }

        /// <summary>
        /// Loads the server's version info from the cache path and applies the annual rule; any
        /// failure while reading only shows a warning with the expected version.xml path and still
        /// returns true.
        /// </summary>
        public static bool AssureAnnualUpdateIsInstalled(object callingViewModel)
        {
            string cachePath = StartupHelper.DetermineCachePath(callingViewModel);

            try
            {
                var annualVersionInfo = ClientVersionInfoFactory.GetClientVersionInfoOnServer(cachePath);

                if (!AssureAnnualUpdateIsInstalled(callingViewModel, annualVersionInfo))
                {
                    return false;
                }
            }
            catch (Exception)
            {
                string xmlPath = Path.Combine(cachePath, UPDATER_FOLDER, "version.xml");
                IModuleContext moduleContext = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(callingViewModel);
                // The moduleContext fetched just above is not used by this message.
                ClientServiceManager.Current.GetService<IMessageService>().ShowBlockingMessageWithCacheOption(callingViewModel, string.Format(ShellTexts.AnnualUpdateNoValidCachePathText, xmlPath), "Pfadfreigabe überprüfen", "InvalidCachePathAnnualCheckMessage");
            }

            return true;
        }

        /// <summary>
        /// Compares the first dot-separated part of the required database version with the current
        /// calendar year. A mismatch is tolerated from January to March; from April on it blocks
        /// with an expiry message and returns false.
        /// </summary>
        public static bool AssureAnnualUpdateIsInstalled(object callingViewModel, ClientVersionInfo versionInfo)
        {
            if (versionInfo.DisplayRequiredDbVersion().Split('.').First() != DateTime.Today.Year.ToString())
            {
                // Example: with a required version whose year part is one behind the current year,
                // this returns true in March and false in May.
                if (DateTime.Today.Month >= 4)
                {
                    ClientServiceManager.Current.GetService<IMessageService>().ShowBlockingErrorMessage(callingViewModel,ShellTexts.VersionExpiredText);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs the hotfix patch {hotFixId}.msp from the Update folder through msiexec /update with
        /// a passive UI and a temp log. If the file exists and msiexec starts, the application is
        /// shut down and true is returned.
        /// </summary>
        public bool InstallGuiHotFix(object callingViewModel, string hotFixId)
        {
            string cachePath = StartupHelper.DetermineCachePath(callingViewModel);

            if (string.IsNullOrWhiteSpace(cachePath))
            {
                throw new UpdateFailedException(ExceptionTexts.CouldNotDetermineCachePathInvalidPort);
            }
                        
            string hotFixPath = Path.Combine(Path.Combine(cachePath, UPDATER_FOLDER), hotFixId + ".msp");

            string logFile = Path.Combine(Path.GetTempPath(),$"RenbeviaClientHotFix{hotFixId}.log");

            string arguments = " /update " + Helpers.EscapePath(hotFixPath)
                                             + " /passive /l*v " + Helpers.EscapePath(logFile)
                                             + " LAUNCHCLIENT=true";

            // File.Exists is checked first, so msiexec is never started for a missing patch and
            // false is returned without a message.
            if (File.Exists(hotFixPath) && CreateMsiProcess(arguments))
            {
                System.Windows.Application.Current.Shutdown();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the hotfix list as JSON from a database call; an empty result or any failure while
        /// calling or parsing yields an empty list.
        /// </summary>
        public List<HotFix> GetInstalledHotFixes(object callingViewModel)
        {
            try
            {
                string queryResult = CacheLegacyAccessHelpers.PerformCacheCall("SYS.STRG.ManagerIntern.HotfixAusgabe");
                if (!string.IsNullOrEmpty(queryResult))
                {
                    return JsonConvert.DeserializeObject<List<HotFix>>(queryResult);
                }                
            }
            catch (Exception)
            {
            }
            return new List<HotFix>();
        }

        /// <summary>
        /// For each hotfix that applies to the GUI and to the running version, asks whether to
        /// install it, skipping hotfixes already recorded in {HotFixId}.json in the application
        /// folder with an equal or higher build id.
        /// </summary>
        public void HandleAvailableGuiHotFixes(object callingViewModel, List<HotFix> hotFixes)
        {
            try
            {
                foreach (var availableHotFix in hotFixes)
                {
                    ClientServiceManager.Current.GetService<ILoggingService>().Log($"Checking HotFix: {availableHotFix}");
                    // The allowed version range runs from Version to Version.PatchVersion, e.g.
                    // 2303 to 2303.2.
                    if (availableHotFix.BuildIdGui != null && ClientVersionInfoFactory.IsCurrentVersionInRange(availableHotFix.Version,availableHotFix.Version + "." +availableHotFix.PatchVersion))
                    {
                        // The install marker is looked up via the module context of
                        // Application.Current, not of the calling view model.
                        string installPath = Path.Combine(ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(Application.Current).LegacyContext.RenbeviaApplicationPath,availableHotFix.HotFixId + ".json");

                        if (File.Exists(installPath))
                        {
                            var installedHotFix = JsonConvert.DeserializeObject<HotFix>(File.ReadAllText(installPath));
                            ClientServiceManager.Current.GetService<ILoggingService>().Log($"Installed HotFix found: {installedHotFix.BuildIdGui}");

                            if (installedHotFix.BuildIdGui >= availableHotFix.BuildIdGui)
                            {
                                continue;
                            }
                        }

                        string msgText = "Es wurde ein noch nicht eingespielter Gui-Hotfix '" +
                                         availableHotFix.HotFixId + "' gefunden." + Environment.NewLine +
                                         "Soll dieser eingespielt werden?" + Environment.NewLine +
                                         availableHotFix.Information;

                        // In a terminal server session other users may run the same installed
                        // client, so the question gets an extra warning.
                        if (System.Windows.Forms.SystemInformation.TerminalServerSession)
                        {
                            msgText += Environment.NewLine + Environment.NewLine + "!!! WARNUNG !!!" +
                                       Environment.NewLine +
                                       "Bitte stellen Sie vorher sicher, dass aktuell kein anderer Anwender den Renbevia-Client auf diesem Rechner geöffnet hat.";
                        }

                        if (ClientServiceManager.Current.GetService<IMessageService>().GetBlockingYesNoFeedback(callingViewModel,
                                msgText,
                                FeedbackMessageIntention.Question, DefaultButton.No))
                        {
                            // On a successful start InstallGuiHotFix shuts the application down,
                            // so the later hotfixes in the list are normally not offered in this
                            // run.
                            InstallGuiHotFix(callingViewModel, availableHotFix.HotFixId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ClientServiceManager.Current.GetService<IMessageService>().ShowException(callingViewModel,
                    "Der folgende Fehler ist beim überprüfen auf vorhandene Hotfixes aufgetreten:", ex);
            }
        }

        /// <summary>
        /// Chooses the update route: SimServ installations, and Home installations without
        /// ClientUpdateVersion.xml, use SBVCHECK.EXE; all others go through the bundle or Windows
        /// Installer path. Only the route helpers decide the result.
        /// </summary>
        private bool? UpdateClientVersion(object viewModel,string cachePath, int currentVersion, int requiredClientVersion, bool isUpdateOptional)
        {
            string clientUpdateVersion = GetClientUpdateVersionFile(cachePath, out _);

            if (Helpers.IsSimServ() || (Helpers.IsHome() && !File.Exists(clientUpdateVersion)))
            {
                return UpdateClientVersionWithSbvCheck(viewModel, cachePath);
            }

            return UpdateClientVersionWithWindowsInstaller(viewModel, cachePath, currentVersion, requiredClientVersion);
        }

        /// <summary>
        /// Starts SBVCHECK.EXE from the Update folder with that folder as working directory and
        /// does not wait for it. It returns false when the start fails and otherwise throws the
        /// shutdown exception.
        /// </summary>
        private bool UpdateClientVersionWithSbvCheck(object viewModel, string cachePath)
        {
            IMessageService msgService = ClientServiceManager.Current.GetService<IMessageService>();
            ILoggingService loggingService = ClientServiceManager.Current.GetService<ILoggingService>();
            Win32Api.STARTUPINFO m_sTartinfo = new Win32Api.STARTUPINFO();
            Win32Api.SECURITY_ATTRIBUTES sa = new Win32Api.SECURITY_ATTRIBUTES();
            Win32Api.SECURITY_ATTRIBUTES sap = new Win32Api.SECURITY_ATTRIBUTES();
            sa.nLength = Marshal.SizeOf(sa);
            sap.nLength = Marshal.SizeOf(sap);

            string workingDirectory = cachePath + "\\" + UPDATER_FOLDER;

            bool swSuccess;

            string updateProcessFilename;
            Win32Api.PROCESS_INFORMATION m_SProcessInfo = new Win32Api.PROCESS_INFORMATION();

            try
            {
                updateProcessFilename = Path.Combine(cachePath, UPDATER_FOLDER, "SBVCHECK.EXE");
                swSuccess =
                Win32Api.CreateProcess(updateProcessFilename, "", ref sa, ref sap, false,
                    0x20, IntPtr.Zero, workingDirectory, ref m_sTartinfo, ref m_SProcessInfo);

                if (!swSuccess)
                {
                    loggingService.Log("Perform Update failed: " + updateProcessFilename);

                    // GetLastWin32Error must be read right after CreateProcess, before other calls
                    // can overwrite it.
                    var exception = new Win32Exception(Marshal.GetLastWin32Error());

                    // Native error 2 becomes FileNotFoundException, which HandleClientUpdate
                    // reports as a missing critical file.
                    if (exception.NativeErrorCode == 2)
                    {
                        throw new FileNotFoundException(exception.Message,updateProcessFilename);
                    }
                    
                    // For native error 740 the user is asked to start the client as administrator,
                    // and the shutdown exception ends the session even though nothing was
                    // installed.
                    if (exception.NativeErrorCode == 740)
                    {
                        string errorMessage = exception.Message + Environment.NewLine +
                                              "Bitte starten Sie Renbevia als Administrator.";
                        msgService.ShowBlockingMessage(viewModel, errorMessage, MessageIntention.Error);
                        throw new UpdateFailedException("Shutdown");
                    }

                    // Other error codes are only logged here; the failure message is shown by the
                    // swSuccess check below.
                    loggingService.Log($"NativeErrorCode: {exception.NativeErrorCode} ErrorCode: {exception.ErrorCode}");
                    loggingService.Log("Message: " + exception.Message);
                }
            }
            catch (Win32Exception ex)
            {
                loggingService.Log(ex.Message);
                msgService.ShowBlockingMessage(viewModel, string.Format(ExceptionTexts.CouldNotInstallClientUpdate, ex.Message), MessageIntention.Error);
                return false;
            }

            if (!swSuccess)
            {
                msgService.ShowBlockingMessage(viewModel, string.Format(ExceptionTexts.CouldNotInstallClientUpdate, string.Empty), MessageIntention.Error);
                return false;
            }

            throw new UpdateFailedException("Shutdown");
        }

        /// <summary>
        /// Tries a full bundle first and falls back to patches or the MSI; the bundle path only
        /// comes back here when it did not start, because a started bundle leaves through the
        /// shutdown exception.
        /// </summary>
        private bool? UpdateClientVersionWithWindowsInstaller(object viewModel,string cachePath, int currentVersion, int requiredClientVersion)
        {
            ClientServiceManager.Current.GetService<IEventAggregatorService>().Publish(new UpdateLoginProperties("Überprüfe Installationsdatei...", true));

            if (CheckAndInstallBundle(viewModel, cachePath, currentVersion, requiredClientVersion))
            {
                return true;
            }

            return CheckAndInstallClientUpdate(viewModel, cachePath, currentVersion, requiredClientVersion);
        }

        /// <summary>
        /// A version gap below 10 counts as a patch step, e.g. 2301 to 2305 (gap 4); 2301 to 2401
        /// (gap 100) calls for a full bundle. Math.Abs makes the direction irrelevant.
        /// </summary>
        private static bool IsPatchIncrement(int currentVersion,int requiredClientVersion)
        {
            return Math.Abs(requiredClientVersion - currentVersion) < 10;
        }

        /// <summary>
        /// The bundle route is used only when the database server runs on another host, the
        /// installation type is not "full" (compared ignoring case), and the gap is not a patch
        /// increment. It also needs renbevia.json in the cache path to offer a valid update for the
        /// current version.
        /// </summary>
        private bool CheckAndInstallBundle(object viewModel, string cachePath, int currentVersion, int requiredClientVersion)
        {
            if (NetworkHelper.IsLocalHost(ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(viewModel).LegacyContext.CacheHost))
            {
                return false;
            }

            if (string.Equals(GetBundleInstallationType(),"full",StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            if (IsPatchIncrement(currentVersion, requiredClientVersion))
            {
                return false;
            }

            string json = Path.Combine(cachePath, "UpdateHelper", "Updates", "renbevia.json");

            bool isUpdateAvailable = VersionDownloadInformation.IsValidUpdateAvailable(json, currentVersion.ToString(), out var updateFile);
            if (!isUpdateAvailable)
            {
                return false;
            }
            
            return InstallBundleAsClient(viewModel, updateFile);            
        }

        /// <summary>
        /// Reads the installer's InstallationType from HKLM; a missing value does not equal "full",
        /// so the bundle route stays possible.
        /// </summary>
        private static string GetBundleInstallationType()
        {
            return RegistryAccess.GetLocalMachineStringValue(@"SOFTWARE\Renbevia\Installer\InstallationType");
        }

        /// <summary>
        /// Starts the bundle in client mode, installing into the current application folder and
        /// relaunching the client. Returns false when the file is missing, has the wrong bitness or
        /// fails to start; a successful start throws the shutdown exception.
        /// </summary>
        private bool InstallBundleAsClient(object viewModel, string updateFilename)
        {
            var msgService = ClientServiceManager.Current.GetService<IMessageService>();

            try
            {
                if (IsUpdateFileValidForCurrentOperationSystem(updateFilename))
                {
                    string absoluteInstallPath = ClientServiceManager.Current.GetService<IModuleService>()
                        .GetModuleContext(viewModel).LegacyContext.RenbeviaApplicationPath;

                    string arguments = " /passive /client CLIENTINSTALLFOLDER=" + Helpers.EscapePath(absoluteInstallPath) + " /launchclient ";

                    if (!InstallBundle(viewModel, updateFilename, arguments))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Win32Exception ex)
            {
                msgService.ShowBlockingMessage(viewModel,
                    string.Format(ExceptionTexts.SetupFailedToInstall, updateFilename, ex.Message), MessageIntention.Error);
                return false;
            }

            throw new UpdateFailedException("Shutdown");
        }

        private bool IsUpdateFileValidForCurrentOperationSystem(string updateFilename)
        {
            if (!File.Exists(updateFilename))
            {
                ClientServiceManager.Current.GetService<ILoggingService>().Log("Die benötigte Installationsdatei (" + updateFilename + ") für das Bundleupdate wurde nicht gefunden.");
                return false;
            }

            // The bitness is read only from the file name: "x64" needs a 64-bit Windows and "x86"
            // a 32-bit one, and a name with neither marker is rejected.
            if ((updateFilename.Contains("x64") && Environment.Is64BitOperatingSystem) ||
                (updateFilename.Contains("x86") && !Environment.Is64BitOperatingSystem))
            {
                ClientServiceManager.Current.GetService<ILoggingService>().Log("Die Installationsdatei (" + updateFilename + ") ist gültig.");
                return true;
            }

            ClientServiceManager.Current.GetService<ILoggingService>().Log("Die Installationsdatei (" + updateFilename + ") hat die falsche BitVersion.");
            return false;
        }

        /// <summary>
        /// Runs the bundle executable itself with the given arguments in the temp folder and does
        /// not wait; on a failed start the Win32 error is shown and false is returned.
        /// </summary>
        private static bool InstallBundle(object viewModel, string updateFilename, string arguments)
        {
            Win32Api.STARTUPINFO m_sTartinfo = new Win32Api.STARTUPINFO();
            Win32Api.SECURITY_ATTRIBUTES sa = new Win32Api.SECURITY_ATTRIBUTES();
            Win32Api.SECURITY_ATTRIBUTES sap = new Win32Api.SECURITY_ATTRIBUTES();
            sa.nLength = Marshal.SizeOf(sa);
            sap.nLength = Marshal.SizeOf(sap);

            string workingDirectory = Path.GetTempPath();

            ClientServiceManager.Current.GetService<ILoggingService>().Log("Installiere Bundle " + updateFilename + arguments);

            Win32Api.PROCESS_INFORMATION m_SProcessInfo = new Win32Api.PROCESS_INFORMATION();

            bool success = Win32Api.CreateProcess(updateFilename, arguments, ref sa, ref sap, false,
                0x20, IntPtr.Zero, workingDirectory, ref m_sTartinfo, ref m_SProcessInfo);

            if (!success)
            {
                Win32Exception win32Exception = new Win32Exception(Marshal.GetLastWin32Error());
                ClientServiceManager.Current.GetService<IMessageService>().ShowBlockingMessage(viewModel,
                    string.Format(ExceptionTexts.SetupFailedToInstall, updateFilename, win32Exception),
                    MessageIntention.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Both paths point into the Update folder: the return value is ClientUpdateVersion.xml and
        /// the out parameter is HybridShell.Setup.msi. Neither is checked for existence here.
        /// </summary>
        private static string GetClientUpdateVersionFile(string cachePath, out string msiFilename)
        {
            var updateFolder = Path.Combine(cachePath, UPDATER_FOLDER);

            var result = Path.Combine(updateFolder, CLIENT_UPDATE_FILE_NAME);
            msiFilename = Path.Combine(updateFolder, "HybridShell.Setup.msi");

            return result;
        }

        /// <summary>
        /// Starts msiexec.exe from the system directory and returns as soon as the process has
        /// started, so true means msiexec was launched, not that the installation succeeded.
        /// </summary>
        private static bool CreateMsiProcess(string arguments)
        {
            string msiExecExe = Path.Combine(Environment.SystemDirectory, "msiexec.exe");
            
            ClientServiceManager.Current.GetService<ILoggingService>().Log("Starte MsiProcess: " + msiExecExe + " " + arguments);

            string directory = Path.GetDirectoryName(msiExecExe);
            Win32Api.STARTUPINFO m_sTartinfo = new Win32Api.STARTUPINFO();
            Win32Api.SECURITY_ATTRIBUTES sa = new Win32Api.SECURITY_ATTRIBUTES();
            Win32Api.SECURITY_ATTRIBUTES sap = new Win32Api.SECURITY_ATTRIBUTES();
            sa.nLength = Marshal.SizeOf(sa);
            sap.nLength = Marshal.SizeOf(sap);
            
            Win32Api.PROCESS_INFORMATION m_SProcessInfo = new Win32Api.PROCESS_INFORMATION();

            bool swSuccess =
                Win32Api.CreateProcess(msiExecExe, arguments, ref sa, ref sap, false,
                    0x20, IntPtr.Zero, directory, ref m_sTartinfo, ref m_SProcessInfo);
            
            if (!swSuccess)
            {
                Win32Exception win32Exception = new Win32Exception(Marshal.GetLastWin32Error());
                ClientServiceManager.Current.GetService<ILoggingService>().Log("Win32Error: " + win32Exception.Message);
            }
            else
            {
                // The process and thread handles are closed at once because nothing waits on the
                // installer.
                Win32Api.CloseHandle(m_SProcessInfo.hProcess);
                Win32Api.CloseHandle(m_SProcessInfo.hThread);
            }
            return swSuccess;
        }

        /// <summary>
        /// Collects existing ClientPatch{n}.msp files from the required version downward; at the
        /// first missing patch it switches to a full MSI install. Returns null when the MSI or its
        /// version file is missing, so HandleClientUpdate falls back to the internet route.
        /// </summary>
        private bool? CheckAndInstallClientUpdate(object viewModel, string cachePath, int currentVersion, int requiredClientVersion)
        {
            IMessageService msgService = ClientServiceManager.Current.GetService<IMessageService>();

            string updateFolder = Path.Combine(cachePath, UPDATER_FOLDER);

            try
            {
                bool swSuccess = false;
                bool msiInstallationStarted = false;

                // Despite its name, this list holds patch file paths, not log files.
                var logFilesList = new List<string>();

                for (int version = requiredClientVersion; version != currentVersion; version--)
                {
                    var patchFile = Path.Combine(updateFolder, $"ClientPatch{version}.msp");
                    if (File.Exists(patchFile))
                    {
                        logFilesList.Add(patchFile);
                        continue;
                    }

                    string clientUpdateVersion = GetClientUpdateVersionFile(cachePath, out var msiFilename);

                    if (!File.Exists(clientUpdateVersion))
                    {
                        // null rather than false, so a missing version file sends the caller to
                        // the internet fallback instead of failing.
                        return null;
                    }

                    if (!File.Exists(msiFilename))
                    {
                        return null;
                    }

                    ClientVersionInfo clientUpdateVersionInfo = ClientVersionInfoFactory.GetClientVersionInfoLocal(clientUpdateVersion);

                    // The full MSI is used only if it is newer than the installed client;
                    // otherwise the update counts as failed.
                    if (currentVersion >= clientUpdateVersionInfo.ClientVersion)
                    {
                        return false;
                    }

                    // A valid signature only leads to an info message; without one the user must
                    // confirm, and declining returns false.
                    if (Helpers.IsRenbeviaSignatureInFile(msiFilename))
                    {
                        msgService.ShowBlockingMessage(viewModel, string.Format("Ihre Clientversion wird auf die Clientversion {0} aktualisiert.", requiredClientVersion),
                            MessageIntention.Info);
                    }
                    else if (
                        !msgService.GetBlockingYesNoFeedback(viewModel,
                            string.Format(
                                "Ihre Clientversion soll auf die Clientversion {0} aktualisiert werden, aber das Zertifikat konnte nicht überprüft werden. Bitte stellen Sie sicher, dass es sich bei der Datei {1} um eine Datei von Renbevia Computer Systeme GmbH handelt. Möchten Sie mit dem Clientupdate fortfahren?",
                                clientUpdateVersionInfo.ClientVersion, msiFilename),
                            FeedbackMessageIntention.Warning, DefaultButton.Yes))
                    {
                        return false;
                    }

                    string parameters = "";

                    logFilesList.Reverse();
                    string installFolder = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(viewModel).LegacyContext.RenbeviaApplicationPath;

                    string logFile = Path.Combine(Path.GetTempPath(),$"RenbeviaClientUpdate{requiredClientVersion}.log");

                    swSuccess = CreateMsiProcess(" /i " + Helpers.EscapePath(msiFilename) + " /passive /l*v " + Helpers.EscapePath(logFile)
                                                         + " INSTALLFOLDER=" + Helpers.EscapePath(installFolder) + " "
                                                         + parameters + " LAUNCHCLIENT=true");

                    msiInstallationStarted = true;
                    // After one full MSI start the loop ends, because that install replaces every
                    // patch still missing.
                    break;
                }

                // Reached only when every patch between the two versions was found; they are
                // reversed into ascending order and applied in one msiexec /update run.
                if (!msiInstallationStarted)
                {
                    msgService.ShowBlockingMessage(viewModel, ShellTexts.RunRequiredUpdateText, MessageIntention.Warning);
                    logFilesList.Reverse();
                    string logFile = Path.Combine(Path.GetTempPath(), $"RenbeviaClientPatch{requiredClientVersion}.log");

                    swSuccess = CreateMsiProcess(" /update " + Helpers.EscapePath(string.Join(";", logFilesList))
                                                     + " /qb /l*v " + Helpers.EscapePath(logFile)
                                                     + " LAUNCHCLIENT=true");
                }

                if (!swSuccess)
                {
                    msgService.ShowBlockingMessage(viewModel,
                        string.Format(ExceptionTexts.CouldNotInstallClientUpdate, string.Empty), MessageIntention.Error);
                    return false;
                }
            }
            catch (Win32Exception ex)
            {
                msgService.ShowBlockingMessage(viewModel, string.Format(ExceptionTexts.CouldNotInstallClientUpdate, ex.Message), MessageIntention.Error);
                return false;
            }

            // After msiexec has started, the method ends by throwing UpdateFailedException with
            // the CouldNotCompareToServerVersion text instead of returning.
            throw new UpdateFailedException(ExceptionTexts.CouldNotCompareToServerVersion);
        }

        /// <summary>
        /// Downloads one patch into the temp folder under its own file name; any failure returns
        /// null, which the caller turns into an error message.
        /// </summary>
        private static string DownloadMspFromFtpServer(object callingViewModel, string filename)
        {
            try
            {
                string updatePath = NetworkHelper.GetFtpBaseAddress() + "CurrentRenbeviaUpdate/Patches/" + filename;

                string destinationFile = Path.Combine(Path.GetTempPath(), Path.GetFileName(updatePath));
                ClientServiceManager.Current.GetService<IDownloadFileService>().DownloadFile(callingViewModel, updatePath, destinationFile);

                return destinationFile;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Fetches renbevia.json from the FTP base address, choosing the "Bundle" or "Bundle_x86"
        /// folder by the OS bitness. Returns null on any failure, including a null download
        /// location.
        /// </summary>
        private static async Task<VersionDownloadInformation> GetRenbeviaVersionDownloadInformation()
        {
            VersionDownloadInformation versionDownloadInformation = null;

            try
            {
                string serverBitOperatingSystemVersion = Environment.Is64BitOperatingSystem ? "Bundle" : "Bundle_x86";
                string infoAddress = NetworkHelper.GetFtpBaseAddress() + "CurrentRenbeviaUpdate/" + serverBitOperatingSystemVersion + "/renbevia.json";

                using (WebClientWithHeadOnly webClient = NetworkHelper.GetWebClientWithConfiguredProxy())
                {
                    versionDownloadInformation =
                        JsonConvert.DeserializeObject<VersionDownloadInformation>(
                            await webClient.DownloadStringTaskAsync(new Uri(infoAddress)));

                    versionDownloadInformation.DownloadLocation =
                        versionDownloadInformation.DownloadLocation.Replace("ftp://", "http://");
                }
            }
            catch (Exception)
            {
            }

            return versionDownloadInformation;
        }

        /// <summary>
        /// Downloads from PreferedDownloadLocation into the temp folder under the last segment of
        /// that address; download errors propagate to the caller's catch.
        /// </summary>
        private static string DownloadBundleToTempFolder(object callingViewModel, VersionDownloadInformation versionDownloadInformation)
        {
            string sourceAddress = versionDownloadInformation.PreferedDownloadLocation;
            string filename = Path.Combine(Path.GetTempPath(), Path.GetFileName(sourceAddress));

            ClientServiceManager.Current.GetService<IDownloadFileService>()
                .DownloadFile(callingViewModel, sourceAddress, filename);
            return filename;
        }

        /// <summary>
        /// Checks that a patch exists with a HEAD-only request; any exception, such as a 404 or a
        /// network error, is read as "not present".
        /// </summary>
        private static async Task<bool> IsPatchOnFtpServer(object callingViewModel, string filename)
        {
            try
            {
                string updatePath = NetworkHelper.GetFtpBaseAddress() + "CurrentRenbeviaUpdate/Patches/" + filename;

                using (WebClientWithHeadOnly httpClient = NetworkHelper.GetWebClientWithConfiguredProxy())
                {
                    httpClient.HeadOnly = true;
                    await httpClient.DownloadDataTaskAsync(updatePath);
                }
                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Client version checks are off only when the setting, after trimming, is exactly "1",
        /// e.g. " 1 " turns them off while "true" or an empty value leaves them on. A registry
        /// failure also leaves them on.
        /// </summary>
        public bool IsClientVersionCheckingEnabled()
        {
            try
            {
                string deactivationStatus = RegistryAccess.GetWinnerValue(Renbevia.ShellInfrastructure.Resources.ShellRegistrySettings.DeactivateClientVersionCheckSetting);

                if (!string.IsNullOrWhiteSpace(deactivationStatus) && deactivationStatus.Trim().Equals("1"))
                {
                    return false;
                }
            }
            catch (RegistryAccessFailedException)
            {
                return true;
            }

            return true;
        }

        /// <summary>
        /// Runs an msiexec /fva repair of the installed client product, taking its product code
        /// from HKLM, with a basic UI and a temp log. The launch result is not returned.
        /// </summary>
        public void RepairClient(object callingViewModel)
        {
            string msiLogFile = Path.Combine(Path.GetTempPath(), "RenbeviaClientRepair.log");
            string applicationCode = RegistryAccess.GetLocalMachineStringValue(@"Software\Renbevia\Installer\ClientProductCode");

            // A missing product code, for example when reading HKLM is not allowed, stops the
            // repair before msiexec is started.
            if (applicationCode == null)
            {
                throw new ArgumentNullException("Keine gültige Clientinstallation gefunden. Eventuell fehlt Ihnen die benötigte Berechtigung von Windows.");
            }

            CreateMsiProcess(" /fva " + applicationCode + " /qb /l*v " + Helpers.EscapePath(msiLogFile) + " LAUNCHCLIENT=true");
        }

        /// <summary>
        /// Compares the server version with the database version the local client requires; e.g.
        /// server 2305 against required 2304 gives LaterServerVersion, and 2303 against 2304 gives
        /// LaterClientVersion. Equal values, or disabled checking, give Passed.
        /// </summary>
        private CacheEnvironmentResult HandleClientVersionCheck(object viewModel)
        {
            if (IsClientVersionCheckingEnabled())
            {
                var viewService = ClientServiceManager.Current.GetService<IMessageService>();

                int serverVersion = ClientVersionInfoFactory.GetServerVersion();
                ClientVersionInfo clientVersionInfo = ClientVersionInfoFactory.GetClientVersionInfoLocal("");

                if (serverVersion > clientVersionInfo.RequiredDbVersion)
                {
                    viewService.ShowBlockingMessage(viewModel,
                        string.Format(ExceptionTexts.CannotStartServerHasLaterVersion, serverVersion,
                            clientVersionInfo.RequiredDbVersion), MessageIntention.Error);
                    return CacheEnvironmentResult.LaterServerVersion;
                }

                if (serverVersion < clientVersionInfo.RequiredDbVersion)
                {
                    viewService.ShowBlockingMessage(viewModel,
                        string.Format(ExceptionTexts.CannotStartClientHasLaterVersion, serverVersion,
                            clientVersionInfo.RequiredDbVersion), MessageIntention.Error);
                    return CacheEnvironmentResult.LaterClientVersion;
                }
            }

            return CacheEnvironmentResult.Passed;
        }

        /// <summary>
        /// Same rule as IsClientVersionCheckingEnabled but for the engine version check: only a
        /// trimmed "1" disables it, and registry failures are ignored so the check stays on.
        /// </summary>
        private static bool IsDatabaseEngineVersionCheckingEnabled()
        {
            try
            {
                string deactivationStatus = RegistryAccess.GetWinnerValue(
                    Renbevia.ShellInfrastructure.Resources.ShellRegistrySettings.DeactivateDatabaseEngineVersionCheckSetting);

                if (!string.IsNullOrWhiteSpace(deactivationStatus) && deactivationStatus.Trim().Equals("1"))
                {
                    return false;
                }
            }
            catch (RegistryAccessFailedException)
            {
            }

            return true;
        }
    }
}
