namespace HybridShell
{
    internal partial class SilentMessageBoxService
    {
        /// <summary>
        /// Nobody is asked: the proposed value is taken.
        /// </summary>
        public string GetBlockingInput(object callingViewModel, string message, string title, string defaultValue)
        {
            return defaultValue;
        }
    }
}
