using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.VisualBasic;

namespace Renbevia.Core
{
    /// <summary>
    /// The message service of the program: WPF message boxes owned by the window of the calling
    /// view model. The choices "do not show again" / "keep the answer" are kept in the user
    /// settings (context "MessageBoxService", key = options key).
    /// </summary>
    public class MessageBoxService : IMessageService
    {
        private const string CacheContext = "MessageBoxService";
        private const string ProgramTitle = "Renbevia";

        public void ShowBlockingMessage(object viewModel, string message, MessageIntention intention = MessageIntention.Neutral)
        {
            MessageBoxImage image;
            switch (intention)
            {
                case MessageIntention.Info:
                    image = MessageBoxImage.Information;
                    break;
                case MessageIntention.Warning:
                    image = MessageBoxImage.Warning;
                    break;
                case MessageIntention.Error:
                    image = MessageBoxImage.Error;
                    break;
                default:
                    image = MessageBoxImage.None;
                    break;
            }

            Show(viewModel, message, ProgramTitle, MessageBoxButton.OK, image, MessageBoxResult.OK);
        }

        public void ShowBlockingMessageWithCacheOption(object callingViewModel, string message, string title, string optionsKey)
        {
            if (GetCachedAnswer(optionsKey) == true)
            {
                return;
            }

            var answer = OnDispatcher(() => ShowCacheOptionDialog(callingViewModel, message, title, false, DefaultButton.Yes, out var remember) == true && remember);
            if (answer)
            {
                SetCachedAnswer(optionsKey, true);
            }
        }

        public void ShowBlockingErrorMessage(object viewModel, string message, ErrorSeverity severity = ErrorSeverity.Normal)
        {
            Log(message, severity < ErrorSeverity.Warning ? ErrorSeverity.Error : severity);
            var image = severity == ErrorSeverity.Warning || severity == ErrorSeverity.Information ? MessageBoxImage.Warning : MessageBoxImage.Error;
            Show(viewModel, message, ProgramTitle, MessageBoxButton.OK, image, MessageBoxResult.OK);
        }

        public void ShowException(object callingViewModel, string message, Exception ex, bool forceShow = false)
        {
            Log(message + Environment.NewLine + ex, ErrorSeverity.Error);
            var text = message + Environment.NewLine + Environment.NewLine + ex.GetExceptionMessageIncludingInnerExceptions();
            if (forceShow || Helpers.IsInternal())
            {
                text += Environment.NewLine + Environment.NewLine + ex.StackTrace;
            }

            Show(callingViewModel, text, ProgramTitle, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
        }

        public void ShowHint(object callingViewModel, string message)
        {
            OnDispatcher(() =>
            {
                var hint = new Window
                {
                    Title = ProgramTitle,
                    Content = new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(12) },
                    Width = 320,
                    SizeToContent = SizeToContent.Height,
                    ResizeMode = ResizeMode.NoResize,
                    WindowStyle = WindowStyle.ToolWindow,
                    Topmost = true,
                    ShowActivated = false,
                    ShowInTaskbar = false,
                };
                hint.Loaded += (sender, args) =>
                {
                    hint.Left = SystemParameters.WorkArea.Right - hint.ActualWidth - 8;
                    hint.Top = SystemParameters.WorkArea.Bottom - hint.ActualHeight - 8;
                };
                hint.MouseLeftButtonUp += (sender, args) => hint.Close();
                var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
                timer.Tick += (sender, args) =>
                {
                    timer.Stop();
                    hint.Close();
                };
                hint.Show();
                timer.Start();
                return true;
            });
        }

        public string GetBlockingInput(object callingViewModel, string message, string title, string defaultValue)
        {
            return OnDispatcher(() => Interaction.InputBox(message, title, defaultValue));
        }

        public bool GetBlockingYesNoFeedback(object viewModel, string message, FeedbackMessageIntention intention = FeedbackMessageIntention.Question, DefaultButton defButton = DefaultButton.No)
        {
            return Show(viewModel, message, ProgramTitle, MessageBoxButton.YesNo, ToImage(intention), ToResult(defButton, MessageBoxResult.Yes, MessageBoxResult.No)) == MessageBoxResult.Yes;
        }

        public bool GetBlockingYesNoFeedbackWithCacheOption(object callingViewModel, string message, string title, FeedbackMessageIntention intention, string optionsKey, DefaultButton defButton = DefaultButton.No)
        {
            var cached = GetCachedAnswer(optionsKey);
            if (cached.HasValue)
            {
                return cached.Value;
            }

            var remember = false;
            var answer = OnDispatcher(() => ShowCacheOptionDialog(callingViewModel, message, title, true, defButton, out remember)) == true;
            if (remember)
            {
                SetCachedAnswer(optionsKey, answer);
            }

            return answer;
        }

        public bool GetBlockingOkCancelFeedback(object callingViewModel, string message, FeedbackMessageIntention intention = FeedbackMessageIntention.Question, DefaultButton defButton = DefaultButton.Yes)
        {
            return Show(callingViewModel, message, ProgramTitle, MessageBoxButton.OKCancel, ToImage(intention), ToResult(defButton, MessageBoxResult.OK, MessageBoxResult.Cancel)) == MessageBoxResult.OK;
        }

        private static MessageBoxResult Show(object viewModel, string message, string title, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult)
        {
            return OnDispatcher(() =>
            {
                var owner = GetOwner(viewModel);
                return owner == null
                    ? MessageBox.Show(message, title, buttons, image, defaultResult)
                    : MessageBox.Show(owner, message, title, buttons, image, defaultResult);
            });
        }

        /// <summary>
        /// A message (OK) or question (Yes/No) with the check box "do not show again"; null when
        /// the window is closed without an answer.
        /// </summary>
        private static bool? ShowCacheOptionDialog(object viewModel, string message, string title, bool isQuestion, DefaultButton defButton, out bool remember)
        {
            var owner = GetOwner(viewModel);
            var window = new Window
            {
                Title = title,
                Owner = owner,
                SizeToContent = SizeToContent.WidthAndHeight,
                MaxWidth = 600,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = owner == null,
                WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner,
            };
            var checkBox = new CheckBox
            {
                Content = isQuestion ? "Antwort merken und nicht mehr fragen" : "Diese Meldung nicht mehr anzeigen",
                Margin = new Thickness(0, 12, 0, 0),
            };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };
            bool? result = null;

            void AddButton(string text, bool value, bool isDefault, bool isCancel)
            {
                var button = new Button { Content = text, MinWidth = 80, Margin = new Thickness(8, 0, 0, 0), IsDefault = isDefault, IsCancel = isCancel };
                button.Click += (sender, args) =>
                {
                    result = value;
                    window.Close();
                };
                buttons.Children.Add(button);
            }

            if (isQuestion)
            {
                AddButton("Ja", true, defButton == DefaultButton.Yes, false);
                AddButton("Nein", false, defButton == DefaultButton.No, true);
            }
            else
            {
                AddButton("OK", true, true, true);
            }

            window.Content = new StackPanel
            {
                Margin = new Thickness(16),
                Children = { new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap }, checkBox, buttons },
            };
            window.ShowDialog();
            remember = result.HasValue && checkBox.IsChecked == true;
            return result;
        }

        private static Window GetOwner(object viewModel)
        {
            var owner = MvvmHelperService.DetermineViewModelOwnerWindow(viewModel, true);
            return owner != null && owner.IsVisible ? owner : null;
        }

        private static T OnDispatcher<T>(Func<T> show)
        {
            var dispatcher = Helpers.GetDispatcher();
            return dispatcher.CheckAccess() ? show() : dispatcher.Invoke(show);
        }

        private static MessageBoxImage ToImage(FeedbackMessageIntention intention)
        {
            return intention == FeedbackMessageIntention.Warning ? MessageBoxImage.Warning : MessageBoxImage.Question;
        }

        private static MessageBoxResult ToResult(DefaultButton defButton, MessageBoxResult first, MessageBoxResult second)
        {
            switch (defButton)
            {
                case DefaultButton.Yes:
                    return first;
                case DefaultButton.No:
                    return second;
                default:
                    return MessageBoxResult.None;
            }
        }

        private static bool? GetCachedAnswer(string optionsKey)
        {
            return ClientServiceManager.Current.TryGetService(out IUserSettingsService settings)
                ? settings.GetUserSettings<bool?>(null, optionsKey, CacheContext)
                : null;
        }

        private static void SetCachedAnswer(string optionsKey, bool answer)
        {
            if (ClientServiceManager.Current.TryGetService(out IUserSettingsService settings))
            {
                settings.SetUserSettings<bool?>(null, optionsKey, answer, CacheContext);
            }
        }

        private static void Log(string message, ErrorSeverity severity)
        {
            if (ClientServiceManager.Current.TryGetService(out ILoggingService logging))
            {
                logging.Log(message, severity);
            }
        }
    }
}
