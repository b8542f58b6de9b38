using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Renbevia.Core;
using Renbevia.LegacyInfrastructure;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// The database server keeps its hot fixes (HotfixAusgabe) and its patch level (server parameter
    /// CTRL/VERSION/PatchVersion) and installs patches itself (ApplyOnlinePatch). The update server names the
    /// newest patch of a client version in CurrentRenbeviaUpdate/Patches/ServerPatch{version}.txt.
    /// </summary>
    public class PatchService : IPatchService
    {
        private const string HotFixRoutine = "SYS.STRG.ManagerIntern.HotfixAusgabe";

        private const string ServerParameterRoutine = "Allgemein.Ausgabe.duplexPAR";

        private const string ApplyPatchRoutine = "SYS.STRG.ManagerIntern.ApplyOnlinePatch";

        public List<HotFix> GetInstalledHotFixes(object callingViewModel)
        {
            try
            {
                var answer = CacheLegacyAccessHelpers.PerformCacheCall(HotFixRoutine);
                return (string.IsNullOrWhiteSpace(answer) ? null : JsonConvert.DeserializeObject<List<HotFix>>(answer)) ?? new List<HotFix>();
            }
            catch (Exception exception) when (exception is CacheLegacyCallException || exception is JsonException)
            {
                ClientServiceManager.Current.GetService<ILoggingService>().Log(exception.Message, ErrorSeverity.Warning);
                return new List<HotFix>();
            }
        }

        public string GetPatchVersionFromDbServer(object callingViewModel)
        {
            return CacheLegacyAccessHelpers.PerformCacheCall(ServerParameterRoutine, "CTRL", "VERSION", "PatchVersion").Trim();
        }

        public async Task<bool?> IsNewPatchAvailableAsync(object callingViewModel)
        {
            bool? isAvailable;
            try
            {
                var newestPatch = await this.GetNewestPatchAsync().ConfigureAwait(false);
                int.TryParse(this.GetPatchVersionFromDbServer(callingViewModel), NumberStyles.None, CultureInfo.InvariantCulture, out var installedPatch);
                isAvailable = newestPatch > installedPatch;
            }
            catch (WebException exception) when ((exception.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
            {
                isAvailable = false;
            }
            catch (Exception exception) when (exception is WebException || exception is CacheLegacyCallException || exception is FormatException
                                              || exception is System.IO.IOException)
            {
                isAvailable = null;
            }

            ClientServiceManager.Current.GetService<IEventAggregatorService>().Publish(new PatchAvailableStateChanged { State = isAvailable });
            return isAvailable;
        }

        public async Task ApplyOnlinePatchAndCheckForDllPatchAsync(object callingViewModel, string patchVersion, bool silent)
        {
            var messageService = ClientServiceManager.Current.GetService<IMessageService>();
            try
            {
                if (string.IsNullOrWhiteSpace(patchVersion))
                {
                    patchVersion = (await this.GetNewestPatchAsync().ConfigureAwait(false)).ToString(CultureInfo.InvariantCulture);
                }

                var jId = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(callingViewModel).LegacyContext.JId;
                var result = await CacheLegacyAccessHelpers.PerformCacheCommonResultCallAsync(ApplyPatchRoutine, jId, patchVersion).ConfigureAwait(false);
                if (result.ErrorCode != 0)
                {
                    if (!silent)
                    {
                        messageService.ShowBlockingErrorMessage(callingViewModel, result.ErrorText);
                    }

                    return;
                }
            }
            catch (Exception exception) when (exception is WebException || exception is CacheLegacyCallException || exception is FormatException
                                              || exception is System.IO.IOException)
            {
                if (!silent)
                {
                    messageService.ShowException(callingViewModel, "Der Patch konnte nicht eingespielt werden:", exception);
                }

                return;
            }

            ClientVersionInfoFactory.PatchVersion = this.GetPatchVersionFromDbServer(callingViewModel);
            var eventAggregator = ClientServiceManager.Current.GetService<IEventAggregatorService>();
            eventAggregator.Publish(new PatchAvailableStateChanged { State = false });
            await eventAggregator.PublishProcessIndependent(new PatchApplied { IsDllPatch = false }).ConfigureAwait(false);
        }

        private async Task<int> GetNewestPatchAsync()
        {
            var clientVersion = ClientVersionInfoFactory.GetClientVersionInfoLocal().ClientVersion;
            var address = NetworkHelper.GetFtpBaseAddress() + "CurrentRenbeviaUpdate/Patches/ServerPatch" + clientVersion.ToString(CultureInfo.InvariantCulture) + ".txt";
            using (var webClient = NetworkHelper.GetWebClientWithConfiguredProxy())
            {
                var answer = await webClient.DownloadStringTaskAsync(new Uri(address)).ConfigureAwait(false);
                return int.Parse(answer.Trim(), NumberStyles.None, CultureInfo.InvariantCulture);
            }
        }
    }
}
