namespace HybridShell
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using Renbevia.Core;
    using Renbevia.LegacyInfrastructure;
    using Renbevia.ShellInfrastructure;

    /// <summary>
    /// The user's log (notification center). Entries the program logs are kept in the user settings; whether unread
    /// messages wait for the user is asked of the legacy server every few minutes while the check runs.
    /// </summary>
    public class UserLogService : IUserLogService
    {
        private const string SettingsKey = "Entries";
        private const string SettingsContext = "UserLog";
        private static readonly TimeSpan CheckInterval = TimeSpan.FromMinutes(5);

        private Timer checkTimer;

        public void Log(object callingViewModel, string topicId, string title, string message, int importance = 0)
        {
            var userSettings = ClientServiceManager.Current.GetService<IUserSettingsService>();
            var entries = userSettings.GetUserSettings<List<UserLogEntry>>(callingViewModel, SettingsKey, SettingsContext) ?? new List<UserLogEntry>();
            entries.Add(new UserLogEntry { Time = DateTime.Now, TopicId = topicId, Title = title, Message = message, Importance = importance });
            userSettings.SetUserSettings(callingViewModel, SettingsKey, entries, SettingsContext);
        }

        public void CheckPeriodicallyForUnreadMessages(object callingObject)
        {
            string jId = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(callingObject).LegacyContext.JId;
            this.DisablePeriodicalCheckForUnreadMessages(callingObject);
            this.checkTimer = new Timer(state => CheckForUnreadMessages(jId), null, TimeSpan.Zero, CheckInterval);
        }

        public void DisablePeriodicalCheckForUnreadMessages(object callingObject)
        {
            this.checkTimer?.Dispose();
            this.checkTimer = null;
        }

        private static void CheckForUnreadMessages(string jId)
        {
            try
            {
                string result = CacheLegacyAccessHelpers.PerformCacheCall("Extras.Chat.GetNumberOfUnreadMessages", jId);
                CacheLegacyAccessHelpers.ThrowOnCacheException<CacheCallException>(result);
                int.TryParse(CacheLegacyAccessHelpers.GetResultWithoutErrorInfo(result), out int unreadMessages);
                ClientServiceManager.Current.GetService<IEventAggregatorService>().Publish(new UserLogUnreadMessagesChanged { UnreadMessagesAvailable = unreadMessages > 0 });
            }
            catch (Exception exception) when (exception is CacheLegacyCallException || exception is CacheCallException)
            {
                ClientServiceManager.Current.GetService<ILoggingService>().Log("Ungelesene Nachrichten nicht abrufbar: " + exception.Message, ErrorSeverity.Warning);
            }
        }

        private class UserLogEntry
        {
            public DateTime Time { get; set; }

            public string TopicId { get; set; }

            public string Title { get; set; }

            public string Message { get; set; }

            public int Importance { get; set; }
        }
    }
}
