using System;
using System.Collections.Generic;
using Renbevia.Core;

namespace Renbevia.Tests.MainWindow
{
    /// <summary>
    /// Records the messages; every question is answered with no (or cancel), or with yes where it consents.
    /// </summary>
    internal class TestMessageService : IMessageService
    {
        public List<string> Messages { get; } = new List<string>();

        public bool Consents { get; set; }

        public void ShowBlockingMessage(object viewModel, string message, MessageIntention intention = MessageIntention.Neutral) => this.Messages.Add(message);

        public void ShowBlockingMessageWithCacheOption(object callingViewModel, string message, string title, string optionsKey) => this.Messages.Add(message);

        public void ShowBlockingErrorMessage(object viewModel, string message, ErrorSeverity severity = ErrorSeverity.Normal) => this.Messages.Add(message);

        public void ShowException(object callingViewModel, string message, Exception ex, bool forceShow = false) => this.Messages.Add(message);

        public void ShowHint(object callingViewModel, string message) => this.Messages.Add(message);

        public string GetBlockingInput(object callingViewModel, string message, string title, string defaultValue) => this.Answer(message, this.Consents ? defaultValue : string.Empty);

        public bool GetBlockingYesNoFeedback(object viewModel, string message, FeedbackMessageIntention intention = FeedbackMessageIntention.Question, DefaultButton defButton = DefaultButton.No) => this.Answer(message, this.Consents);

        public bool GetBlockingYesNoFeedbackWithCacheOption(object callingViewModel, string message, string title, FeedbackMessageIntention intention, string optionsKey, DefaultButton defButton = DefaultButton.No) => this.Answer(message, this.Consents);

        public bool GetBlockingOkCancelFeedback(object callingViewModel, string message, FeedbackMessageIntention intention = FeedbackMessageIntention.Question, DefaultButton defButton = DefaultButton.Yes) => this.Answer(message, this.Consents);

        private T Answer<T>(string message, T answer)
        {
            this.Messages.Add(message);
            return answer;
        }
    }
}
