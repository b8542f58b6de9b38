/*
 * Declares a client service that logs titled messages under a topic and turns periodic
 * unread-message checks on or off.
 */
namespace HybridShell
{
    using Renbevia.Core;

    public interface IUserLogService : IClientService
    {
        void Log(object callingViewModel, string topicId, string title, string message, int importance = 0);

        void CheckPeriodicallyForUnreadMessages(object callingObject);

        void DisablePeriodicalCheckForUnreadMessages(object callingObject);
    }
}
