using System;
using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    // The events of the main window and the global mandator. They travel through the
    // IEventAggregatorService, between processes as JSON, so they have settable properties.

    /// <summary>The global mandator (client) of the shell changed; 0 when it was closed.</summary>
    public class GlobalMandatorChanged : IEventArgs
    {
        public long Mandator { get; set; }
    }

    /// <summary>Asks the shell to open a module, e.g. from another process of the program.</summary>
    public class OpenModule : IEventArgs
    {
        /// <summary>The module id (a <see cref="Renbevia.ModuleCore.UniqueStartupId"/> value).</summary>
        public int ModuleKey { get; set; }

        public string SerializedData { get; set; }

        /// <summary>The request is meant for the tray application, not for the shell.</summary>
        public bool ShouldOpenInSystray { get; set; }
    }

    /// <summary>Asks the global mandator service to change the global mandator.</summary>
    public class RequestChangeGlobalMandator : IEventArgs
    {
        public long? ProposedMandator { get; set; }

        public bool IsUserInteractionRequested { get; set; }
    }

    /// <summary>Asks the global mandator service to close the global mandator.</summary>
    public class RequestCloseGlobalMandator : IEventArgs
    {
    }

    public class NewsStateChanged : IEventArgs
    {
        /// <summary>Whether news are available that the user has not read.</summary>
        public bool State { get; set; }
    }

    public class WebinarInfoStateChanged : IEventArgs
    {
        /// <summary>Whether webinar information is available that the user has not seen; null leaves it unchanged.</summary>
        public bool? AreNewInformationAvailable { get; set; }

        /// <summary>Whether the webinar quick access is shown; null leaves it unchanged.</summary>
        public bool? IsQuickAccessEnabledState { get; set; }
    }

    public class StatusQuickAccessChanged : IEventArgs
    {
        /// <summary>Whether the status quick access is shown.</summary>
        public bool State { get; set; }
    }

    public class PatchAvailableStateChanged : IEventArgs
    {
        /// <summary>Whether a patch is available that is not installed; null when unknown.</summary>
        public bool? State { get; set; }
    }

    public class UserLogUnreadMessagesChanged : IEventArgs
    {
        public bool UnreadMessagesAvailable { get; set; }
    }

    /// <summary>A patch was installed while the shell runs.</summary>
    public class PatchApplied : IEventArgs
    {
        /// <summary>Only program libraries were exchanged.</summary>
        public bool IsDllPatch { get; set; }
    }

    /// <summary>A chat message the user received.</summary>
    public class ShowMessageCommand : IEventArgs
    {
        public ShowMessageCommand()
        {
        }

        public ShowMessageCommand(string senderName, string chatId, string senderId, string message, DateTime timestamp)
        {
            this.SenderName = senderName;
            this.ChatId = chatId;
            this.SenderId = senderId;
            this.Message = message;
            this.Timestamp = timestamp;
        }

        public string SenderName { get; set; }

        /// <summary>The chat the message belongs to; "-1" for a notice of the shell.</summary>
        public string ChatId { get; set; }

        public string SenderId { get; set; }

        public string Message { get; set; }

        public DateTime Timestamp { get; set; }
    }

    /// <summary>Shows or hides the main menu entry of a module.</summary>
    public class ChangeMainMenuItemIsVisible : IEventArgs
    {
        public ChangeMainMenuItemIsVisible()
        {
        }

        public ChangeMainMenuItemIsVisible(int id, bool isVisible)
        {
            this.Id = id;
            this.IsVisible = isVisible;
        }

        /// <summary>The module id (a <see cref="Renbevia.ModuleCore.UniqueStartupId"/> value).</summary>
        public int Id { get; set; }

        public bool IsVisible { get; set; }
    }

    /// <summary>Asks the shell to log the user off and on again.</summary>
    public class Relog : IEventArgs
    {
    }

    /// <summary>The logging options or the user's rights changed; the shell updates its title.</summary>
    public class ChangeLogging : IEventArgs
    {
    }
}
