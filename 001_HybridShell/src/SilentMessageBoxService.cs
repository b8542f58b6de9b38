/*
 * Implements the message service without any user interface: each display method returns at once,
 * and each feedback query answers immediately with a fixed value instead of waiting for input.
 * Yes/no, yes/no/cancel and ok/cancel queries answer true, and only the acknowledgement query
 * answers false.
 */
using Renbevia.Core;
using System;

namespace HybridShell
{
    internal partial class SilentMessageBoxService : IMessageService
    {
        public void ShowBlockingMessage(object viewModel, string message, MessageIntention intention = MessageIntention.Neutral)
        {
        }

        /// <summary>
        /// The optionsKey is ignored, so no remembered choice is read or stored.
        /// </summary>
        public void ShowBlockingMessageWithCacheOption(object callingViewModel, string message, string title, string optionsKey)
        {
        }

        public void ShowBlockingErrorMessage(object viewModel, string message, ErrorSeverity severity)
        {
        }

        public bool GetBlockingYesNoFeedback(object viewModel, string message, FeedbackMessageIntention intention = FeedbackMessageIntention.Question, DefaultButton defButton = DefaultButton.No)
        {
            return true;
        }

        /// <summary>
        /// Always true, the yes answer; null, the cancel result of the nullable type, is never
        /// returned.
        /// </summary>
        public bool? GetBlockingYesNoCancelFeedback(object viewModel, string message, FeedbackMessageIntention intention = FeedbackMessageIntention.Question, DefaultButton defButton = DefaultButton.No)
        {
            return true;
        }

        public bool GetBlockingYesNoFeedbackWithCacheOption(object callingViewModel, string message, string title, FeedbackMessageIntention intention, string optionsKey, DefaultButton defButton = DefaultButton.No)
        {
            return true;
        }

        public bool GetBlockingOkCancelFeedback(object callingViewModel, string message, FeedbackMessageIntention intention = FeedbackMessageIntention.Question, DefaultButton defButton = DefaultButton.Yes)
        {
            return true;
        }

        /// <summary>
        /// The only query answering false, so callers never see the acknowledgement given.
        /// </summary>
        public bool GetBlockingOkCancelFeedbackWithAcknowledgement(object callingViewModel, string message, string title, string acknowledgmentText, FeedbackMessageIntention intention)
        {
            return false;
        }

        /// <summary>
        /// Exceptions passed in are dropped without logging, even when forceShow is true.
        /// </summary>
        public void ShowException(object callingViewModel, string message, Exception ex, bool forceShow)
        {
        }

        public void ShowException(object callingViewModel, string message, string title, Exception ex, bool forceShow)
        {
        }

        public void ShowHint(object callingViewModel, string message)
        {
        }

        /// <summary>
        /// The alternativeText is ignored; the answer matches the other ok/cancel overload.
        /// </summary>
        public bool GetBlockingOkCancelFeedback(object callingViewModel, string message, FeedbackMessageIntention intention = FeedbackMessageIntention.Question, DefaultButton defButton = DefaultButton.Yes, string alternativeText = "")
        {
            return true;
        }

        /// <summary>
        /// As with the other cache-option query, optionsKey is ignored and true is returned.
        /// </summary>
        public bool GetBlockingOkCancelFeedbackWithCacheOption(
            object callingViewModel, string message, string title, FeedbackMessageIntention intention, string optionsKey, DefaultButton defButton = DefaultButton.Yes)
        {
            return true;
        }
    }
}
