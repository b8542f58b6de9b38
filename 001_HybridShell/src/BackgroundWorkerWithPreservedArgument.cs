/*
 * Copies the DoWork argument into a readable property so code outside the DoWork handler can read
 * it.
 */
using System.ComponentModel;

namespace HybridShell
{
    public class BackgroundWorkerWithPreservedArgument : BackgroundWorker
    {
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            Argument = e.Argument;
            base.OnDoWork(e);
        }

        public object Argument { get; private set; }
    }
}
