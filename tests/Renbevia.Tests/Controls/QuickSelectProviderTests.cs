using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Renbevia.Core;
using Renbevia.ModuleBase.Controls;
using Xunit;

namespace Renbevia.Tests.Controls
{
    public class QuickSelectProviderTests : IDisposable
    {
        private readonly string settingsFolder = Path.Combine(Path.GetTempPath(), "RenbeviaQuickSelect" + Guid.NewGuid().ToString("N"));

        public QuickSelectProviderTests()
        {
            ClientServiceManager.Current.ReplaceService<IUserSettingsService>(new UserSettingsService(this.settingsFolder));
            ClientServiceManager.Current.ReplaceService<ILoggingService>(new MasterLoggingService());
        }

        public void Dispose()
        {
            if (Directory.Exists(this.settingsFolder))
            {
                Directory.Delete(this.settingsFolder, true);
            }
        }

        /// <summary>
        /// Offers a fixed list through the base class filter.
        /// </summary>
        private class ListProvider : QuickSelectProviderBase
        {
            private readonly List<KeyValuePair<string, string>> items;

            public ListProvider(params string[] values)
            {
                this.items = values.Select((value, index) => new KeyValuePair<string, string>(index.ToString(), value)).ToList();
            }

            public override string MandatorNumber { get; set; }

            public override Task<List<KeyValuePair<string, string>>> GetValuesAsync(object viewModel, string filterString, int maxResults)
            {
                return Task.FromResult(this.FilterKeyValueStringList(viewModel, this.items, filterString, maxResults));
            }

            public override void UpdateCache(object viewModel)
            {
            }
        }

        private static async Task<string[]> Values(QuickSelectProviderBase provider, string filter, int maxResults = 20)
        {
            return (await provider.GetValuesAsync(null, filter, maxResults)).Select(item => item.Value).ToArray();
        }

        private static async Task<string[]> Keys(QuickSelectProviderBase provider, string filter, int maxResults = 20)
        {
            return (await provider.GetValuesAsync(null, filter, maxResults)).Select(item => item.Key).ToArray();
        }

        [Fact]
        public async Task ValuesStartingWithTheFilterComeBeforeValuesContainingIt()
        {
            var provider = new ListProvider("Abc Müller", "Müller Abc", "Xyz", "Mülheim");

            Assert.Equal(new[] { "Müller Abc", "Mülheim", "Abc Müller" }, await Values(provider, "mü"));
            Assert.Equal(new[] { "Müller Abc", "Mülheim" }, await Values(provider, "mü", 2));
        }

        [Fact]
        public async Task LowerCaseFilterIgnoresCaseAFilterWithCapitalsDoesNot()
        {
            var provider = new ListProvider("Abc", "abc", "xABC");

            Assert.Equal(new[] { "Abc", "abc", "xABC" }, await Values(provider, "abc"));
            Assert.Equal(new[] { "xABC" }, await Values(provider, "ABC"));
        }

        [Fact]
        public async Task ChosenClientsAreOfferedNewestFirstAfterTheActivationKey()
        {
            var provider = new MandatorQuickSelectProvider();

            provider.AddToRecentItems(null, "100", "Alpha GmbH");
            provider.AddToRecentItems(null, "200", "Beta AG");
            provider.AddToRecentItems(null, "100", "Alpha GmbH");

            Assert.Equal(new[] { "100", "200" }, await Keys(provider, " "));
            Assert.Equal(new[] { "Beta AG" }, await Values(provider, " be"));
            Assert.Empty(await Values(provider, "be"));
        }

        [Fact]
        public async Task RecentItemsKeepTheNewestTwenty()
        {
            var provider = new MandatorQuickSelectProvider();

            for (int i = 1; i <= 21; i++)
            {
                provider.AddToRecentItems(null, i.ToString(), "Client " + i);
            }

            var keys = await Keys(provider, " ", 50);
            Assert.Equal(QuickSelectProviderBase.maxItems, keys.Length);
            Assert.Equal("21", keys[0]);
            Assert.DoesNotContain("1", keys);
        }

        [Fact]
        public async Task EntryWithoutKeyOrTextIsNotKept()
        {
            var provider = new MandatorQuickSelectProvider();

            provider.AddToRecentItems(null, "", "Alpha GmbH");
            provider.AddToRecentItems(null, "100", " ");

            Assert.Empty(await Keys(provider, " "));
        }
    }
}
