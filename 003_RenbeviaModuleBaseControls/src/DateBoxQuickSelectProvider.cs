/*
 * Serves as the quick-select provider for date boxes without offering any suggestions of its own.
 * GetValuesAsync runs an empty list through the base filter, and UpdateCache does nothing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace Renbevia.ModuleBase.Controls
{
    internal class DateBoxQuickSelectProvider : QuickSelectProviderBase
    {
        public override string MandatorNumber
        {
            get => mandatorNumber;
            set => mandatorNumber = value;
        }

        public DateBoxQuickSelectProvider(DateInputMode inputMode, DateBoxUsage dateBoxUsage)
        {
            // Combining input mode and usage gives each pair of them its own recent-items key, for
            // example "MonthYear#FromDate".
            RecentItemsAdditionalKey = string.Format("{0}#{1}", inputMode, dateBoxUsage);
        }

        public override Task<List<KeyValuePair<string, string>>> GetValuesAsync(object viewModel, string filterString, int maxResults)
        {
            return Task.FromResult(FilterKeyValueStringList(viewModel, new List<KeyValuePair<string, string>>(), filterString, maxResults));
        }

        public override void UpdateCache(object viewModel)
        {
        }
    }
}
