/*
 * Returns four fixed sample pairs, two of them sharing the key 345, but only when
 * Helpers.IsDeveloperMachine is true, and an empty list otherwise. The filter, limit and view
 * model are ignored, and the returned task is already completed.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Renbevia.Core;

namespace Renbevia.ModuleBase.Controls
{
    public class DummyQuickSelectProviderBaseTobereplaced : QuickSelectProviderBase
    {
        public override string MandatorNumber { get; set; }

        public override Task<List<KeyValuePair<string, string>>> GetValuesAsync(object viewModel, string filterString, int maxResults)
        {
            List<KeyValuePair<string, string>> testList = new List<KeyValuePair<string, string>>();
            if (Helpers.IsDeveloperMachine())
            {
                testList.Add(new KeyValuePair<string, string>("12345", "ABCDEFGHIJKL<Bold>MNOPQRSTUVWXYZ</Bold>"));
                testList.Add(new KeyValuePair<string, string>("1345", "BCDEFGHIJKLMNIOP"));
                testList.Add(new KeyValuePair<string, string>("345", "QRSTUVWXYZ"));
                testList.Add(new KeyValuePair<string, string>("345", "PQRSTUVWXYZ"));
            }

            return Task.FromResult(testList);
        }

        /// <summary>
        /// Has no cache to refresh, so this does nothing.
        /// </summary>
        public override void UpdateCache(object viewModel)
        {
        }
    }
}
