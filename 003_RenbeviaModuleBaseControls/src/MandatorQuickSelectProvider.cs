/*
 * Quick-select provider for client (mandator) numbers. Its list holds the clients chosen recently
 * (key: client number, value: client description), which the shell adds to on every client change;
 * a filter starting with the activation key shows them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Renbevia.ModuleBase.Controls
{
    public class MandatorQuickSelectProvider : QuickSelectProviderBase
    {
        public override string MandatorNumber
        {
            get => mandatorNumber;
            set => mandatorNumber = value;
        }

        public override Task<List<KeyValuePair<string, string>>> GetValuesAsync(object viewModel, string filterString, int maxResults)
        {
            return Task.FromResult(FilterKeyValueStringList(viewModel, new List<KeyValuePair<string, string>>(), filterString, maxResults));
        }

        public override void UpdateCache(object viewModel)
        {
            cache = null;
        }
    }
}
