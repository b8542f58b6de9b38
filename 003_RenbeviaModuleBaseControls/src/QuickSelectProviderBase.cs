using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Renbevia.Core;

namespace Renbevia.ModuleBase.Controls
{
    /// <summary>
    /// Base class to provide quick-select-content.
    /// <para>Derived classes should implement a singleton-pattern since it should be buildt / initialized once!</para>
    /// </summary>
    public abstract class QuickSelectProviderBase
    {
        /// <summary>
        /// The amount of recently-selected-items to store to the user-settings
        /// </summary>
        public const int maxItems = 20;

        /// <summary>
        /// Cache for filtered result to speed-up inline-filtering, set within <see cref="GetValuesAsync"/> and is cleared within <see cref="UpdateCache"/>
        /// </summary>
        protected Task<List<KeyValuePair<string, string>>> cache;

        /// <summary>
        /// Specifies what content should listed (e.g.: specific for a resource or globally)
        /// </summary>
        protected string mandatorNumber;
        public abstract string MandatorNumber { get; set; }

        /// <summary>
        /// Additional path for recentItems-datastructure e.g. ContractBookingMask;LineItemType
        /// </summary>
        public string RecentItemsAdditionalKey;

        /// <summary>
        /// Defines when the recentItems should be cleared
        /// </summary>
        public bool KeyIsExpired { get; set; }

        protected string RecentItemsActivationKey = " ";

        /// <param name="viewModel">The calling viewModel, e.g. the <see cref="QuickSelectTextBlockViewModel"/></param>
        /// <param name="filterString">The user-input, might include a <see cref="RecentItemsActivationKey"/>-string for showing user-recent-items</param>
        /// <param name="maxResults">How many elements this provider has to provide within the list</param>
        /// <returns>List of value-pairs where Key = RealValue and Value = StringRepresentationToDisplay</returns>
        public abstract Task<List<KeyValuePair<string, string>>> GetValuesAsync(object viewModel, string filterString, int maxResults);

        public abstract void UpdateCache(object viewModel);

        /// <summary>
        /// Gets a persisted user-settings-dictionary mapping the actual value to a formatted string
        /// </summary>
        /// <param name="callingObject"></param>
        /// <returns></returns>
        public List<KeyValuePair<string, string>> GetRecentItems(object callingObject, string contextId)
        {
            return ClientServiceManager.Current.GetService<IUserSettingsService>().GetUserSettings<List<KeyValuePair<string, string>>>(callingObject, contextId, "RecentChooserItems") ?? new List<KeyValuePair<string, string>>();
        }

        /// <summary>
        /// Adds a new user-setting with the actual value mapped to a formatted string
        /// </summary>
        /// <param name="callingObject"></param>
        /// <param name="key">the actual value which should be inserted (e.g.: a LineItem which also includes a Mandator)</param>
        /// <param name="value">the formatted string for the textbox (e.g.: "1-1 / 1-12" Mandator-LineItem)</param>
        public void AddToRecentItems(object callingObject, string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(value))
            {
                ClientServiceManager.Current.GetService<ILoggingService>().Log("Wert verworfen da leerer Eintrag vorhanden. Key: " + key + " Value: " + value, ErrorSeverity.DebugMessage);
                return;
            }

            var name = GetRecentItemsKey();

            var values = GetRecentItems(callingObject, name);
            values.Insert(0, new KeyValuePair<string, string>(key, value));
            values = values.Distinct().ToList();

            if (values.Count > maxItems)
            {
                values.RemoveAt(values.Count - 1);
            }

            ClientServiceManager.Current.GetService<IUserSettingsService>().SetUserSettings(callingObject, name, values, "RecentChooserItems");
        }

        protected string GetRecentItemsKey()
        {
            return GetType().Name.Replace("QuickSelectProvider", "") + (!string.IsNullOrEmpty(RecentItemsAdditionalKey) ? "#" + RecentItemsAdditionalKey : "");
        }

        /// <summary>
        /// Favors items beginning with the filterString and fills up with items containing it (case-sensitive only when the filterString contains upper-case characters)
        /// <para>When a filterString begins with the <see cref="RecentItemsActivationKey"/> only the recentItems will be favored and (re)stacked after every successful Add-call</para>
        /// </summary>
        protected List<KeyValuePair<string, string>> FilterKeyValueStringList(object callingViewModel, List<KeyValuePair<string, string>> allItems, string filterString, int maxResults)
        {
            if (filterString.StartsWith(RecentItemsActivationKey))
            {
                filterString = filterString.TrimStart();
                allItems = GetRecentItems(callingViewModel, GetRecentItemsKey());
            }

            var compareRule = filterString.Any(char.IsUpper) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

            var limitedResults = (from x in allItems
                                  where x.Value.StartsWith(filterString, compareRule)
                                  select x).Take(maxResults);

            if (limitedResults.Count() < maxResults)
            {
                var moreItems = from x in allItems
                                where x.Value.Contains(filterString, compareRule) && !limitedResults.Contains(x)
                                select x;

                return limitedResults.Concat(moreItems.Take(maxResults - limitedResults.Count())).ToList();
            }

            return limitedResults.ToList();
        }
    }
}
