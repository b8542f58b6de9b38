using System.Collections.Generic;
using System.Threading.Tasks;
using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>When a customer survey may be offered.</summary>
    public enum SurveyAppearance
    {
        AtStart,
        OnClose
    }

    /// <summary>
    /// Collects usage counters and values for the customer feedback and offers surveys.
    /// </summary>
    public interface ICustomerFeedbackService : IClientService
    {
        Task IncreaseCounterAsync(object callingViewModel, string category, string key, string subKey = "");

        Task SetDataForUserAsync(object callingViewModel, List<CustomerFeedbackData> data);

        Task PushCollectedCustomerInformationToServerAsync(object callingViewModel);

        Task PushCollectedSurveyToServerAsync(object callingViewModel);

        void CheckPeriodicallyForUpdate(object callingViewModel);

        void DisablePeriodicalCheckForUpdate(object callingViewModel);

        /// <summary>Offers a survey when one is due; true when the survey was shown (the caller waits for it).</summary>
        bool LaunchSurveyIfConditionsAreMet(object callingViewModel, SurveyAppearance surveyAppearance);
    }

    /// <summary>
    /// This installation has no feedback server and no surveys: the counters and values are collected in memory and
    /// pushed into the user settings (context "CustomerFeedback"); no survey is ever due.
    /// </summary>
    public class CustomerFeedbackService : ICustomerFeedbackService
    {
        private const string SettingsContext = "CustomerFeedback";

        private readonly Dictionary<string, int> counters = new Dictionary<string, int>();
        private readonly Dictionary<string, string> data = new Dictionary<string, string>();

        public Task IncreaseCounterAsync(object callingViewModel, string category, string key, string subKey = "")
        {
            lock (this.counters)
            {
                string counter = category + "/" + key + (string.IsNullOrEmpty(subKey) ? string.Empty : "/" + subKey);
                this.counters.TryGetValue(counter, out int count);
                this.counters[counter] = count + 1;
            }

            return Task.CompletedTask;
        }

        public Task SetDataForUserAsync(object callingViewModel, List<CustomerFeedbackData> data)
        {
            lock (this.counters)
            {
                foreach (var item in data)
                {
                    this.data[item.Category + "/" + item.Name] = item.Value;
                }
            }

            return Task.CompletedTask;
        }

        public Task PushCollectedCustomerInformationToServerAsync(object callingViewModel)
        {
            var userSettings = ClientServiceManager.Current.GetService<IUserSettingsService>();
            lock (this.counters)
            {
                var storedCounters = userSettings.GetUserSettings<Dictionary<string, int>>(callingViewModel, "Counters", SettingsContext) ?? new Dictionary<string, int>();
                foreach (var counter in this.counters)
                {
                    storedCounters.TryGetValue(counter.Key, out int count);
                    storedCounters[counter.Key] = count + counter.Value;
                }

                userSettings.SetUserSettings(callingViewModel, "Counters", storedCounters, SettingsContext);
                userSettings.SetUserSettings(callingViewModel, "Data", new Dictionary<string, string>(this.data), SettingsContext);
                this.counters.Clear();
            }

            return Task.CompletedTask;
        }

        public Task PushCollectedSurveyToServerAsync(object callingViewModel)
        {
            return Task.CompletedTask;
        }

        public void CheckPeriodicallyForUpdate(object callingViewModel)
        {
        }

        public void DisablePeriodicalCheckForUpdate(object callingViewModel)
        {
        }

        public bool LaunchSurveyIfConditionsAreMet(object callingViewModel, SurveyAppearance surveyAppearance)
        {
            return false;
        }
    }
}
