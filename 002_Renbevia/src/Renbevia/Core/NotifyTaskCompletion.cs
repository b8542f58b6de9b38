using System;
using System.Threading;
using System.Threading.Tasks;

namespace Renbevia.Core
{
    /// <summary>
    /// A running task for bindings (e.g. AsyncProgress.AsyncTask): reports when it ends and can
    /// be cancelled.
    /// </summary>
    public class NotifyTaskCompletion : NotifyPropertyBase
    {
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

        public NotifyTaskCompletion(Func<CancellationToken, Task> start)
        {
            this.Task = start(this.cancellation.Token);
            this.Task.ContinueWith(task => this.NotifyPropertyChanged(nameof(this.IsNotCompleted)), TaskScheduler.Default);
        }

        public Task Task { get; }

        public bool IsNotCompleted => !this.Task.IsCompleted;

        public void Cancel()
        {
            this.cancellation.Cancel();
        }
    }
}
