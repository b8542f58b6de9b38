using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>News for the user; the shell shows whether there are unread ones.</summary>
    public interface INewsService : IClientService
    {
        void CheckPeriodicallyForNewNews(object callingViewModel);

        void DisablePeriodicalCheckForNewNews(object callingViewModel);
    }

    /// <summary>Information about webinars; the shell shows whether there is new information.</summary>
    public interface IWebinarInfoService : IClientService
    {
        void CheckPeriodicallyForNewNews(object callingViewModel);

        void DisablePeriodicalCheckForNewNews(object callingViewModel);

        /// <summary>Whether the user shows the webinar quick access.</summary>
        bool GetQuickAccessIconState(object callingViewModel);
    }

    /// <summary>Hints for the module launcher.</summary>
    public interface IModuleLauncherHintsService : IClientService
    {
        void CheckPeriodicallyForUpdate(object callingViewModel);

        void DisablePeriodicalCheckForUpdate(object callingViewModel);
    }

    /// <summary>
    /// This installation has no news source: a check finds nothing new.
    /// </summary>
    public class NewsService : INewsService
    {
        public void CheckPeriodicallyForNewNews(object callingViewModel)
        {
            ClientServiceManager.Current.GetService<IEventAggregatorService>().Publish(new NewsStateChanged { State = false });
        }

        public void DisablePeriodicalCheckForNewNews(object callingViewModel)
        {
        }
    }

    /// <summary>
    /// This installation has no webinar source: a check finds nothing new. The quick access is shown as the user chose
    /// (user setting "IsWebinarQuickAccessEnabled").
    /// </summary>
    public class WebinarInfoService : IWebinarInfoService
    {
        public void CheckPeriodicallyForNewNews(object callingViewModel)
        {
            ClientServiceManager.Current.GetService<IEventAggregatorService>().Publish(new WebinarInfoStateChanged { AreNewInformationAvailable = false });
        }

        public void DisablePeriodicalCheckForNewNews(object callingViewModel)
        {
        }

        public bool GetQuickAccessIconState(object callingViewModel)
        {
            return ClientServiceManager.Current.GetService<IUserSettingsService>().GetUserSettings<bool>(callingViewModel, "IsWebinarQuickAccessEnabled", "HybridShell");
        }
    }

    /// <summary>
    /// This installation has no source of launcher hints: a check finds nothing new.
    /// </summary>
    public class ModuleLauncherHintsService : IModuleLauncherHintsService
    {
        public void CheckPeriodicallyForUpdate(object callingViewModel)
        {
        }

        public void DisablePeriodicalCheckForUpdate(object callingViewModel)
        {
        }
    }
}
