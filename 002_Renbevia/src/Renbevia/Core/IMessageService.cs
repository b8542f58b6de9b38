using System;

namespace Renbevia.Core
{
    /// <summary>
    /// Messages and questions to the user. The view model names the window that owns the dialog.
    /// </summary>
    public interface IMessageService
    {
        void ShowBlockingMessage(object viewModel, string message, MessageIntention intention = MessageIntention.Neutral);

        /// <summary>
        /// Shows the message unless the user chose not to see the message with this key again.
        /// </summary>
        void ShowBlockingMessageWithCacheOption(object callingViewModel, string message, string title, string optionsKey);

        void ShowBlockingErrorMessage(object viewModel, string message, ErrorSeverity severity = ErrorSeverity.Normal);

        void ShowException(object callingViewModel, string message, Exception ex, bool forceShow = false);

        /// <summary>
        /// Shows a hint that does not block.
        /// </summary>
        void ShowHint(object callingViewModel, string message);

        /// <summary>
        /// Asks for a text; returns an empty string when the user cancels.
        /// </summary>
        string GetBlockingInput(object callingViewModel, string message, string title, string defaultValue);

        bool GetBlockingYesNoFeedback(object viewModel, string message, FeedbackMessageIntention intention = FeedbackMessageIntention.Question, DefaultButton defButton = DefaultButton.No);

        /// <summary>
        /// Asks unless the user chose to keep the answer to the question with this key.
        /// </summary>
        bool GetBlockingYesNoFeedbackWithCacheOption(object callingViewModel, string message, string title, FeedbackMessageIntention intention, string optionsKey, DefaultButton defButton = DefaultButton.No);

        bool GetBlockingOkCancelFeedback(object callingViewModel, string message, FeedbackMessageIntention intention = FeedbackMessageIntention.Question, DefaultButton defButton = DefaultButton.Yes);
    }
}
