using System;
using Renbevia.Office.Base.ViewModel;
using Xunit;

namespace Renbevia.Tests.Office
{
    /// <summary>
    /// The reminder dialog's view model, whose date and cancel state FileManager.ShowReminder returns.
    /// </summary>
    public class NewReminderViewModelTests
    {
        [Fact]
        public void GivenDateIsKeptAndOnlyTheReminderCommandConfirmsIt()
        {
            var viewModel = new NewReminderViewModel("05.03.2024", "Akte 4711");

            Assert.Equal(new DateTime(2024, 3, 5), viewModel.Date);
            Assert.True(viewModel.IsCanceled);

            viewModel.SetReminderCommand.Execute(null);

            Assert.False(viewModel.IsCanceled);
            Assert.Equal(new DateTime(2024, 3, 5), viewModel.Date);
        }

        [Fact]
        public void TodayCommandSetsTheDateAndTellsTheView()
        {
            var viewModel = new NewReminderViewModel("05.03.2024", "Akte 4711");
            string changed = null;
            viewModel.PropertyChanged += (sender, args) => changed = args.PropertyName;

            viewModel.SetDateToNowCommand.Execute(null);

            Assert.Equal(DateTime.Today, viewModel.Date.Date);
            Assert.Equal(nameof(NewReminderViewModel.Date), changed);
        }
    }
}
