namespace Renbevia.Core
{
    public interface ILoggingOptionsService
    {
        /// <summary>
        /// Takes over the logging options stored for the program; the main process keeps them
        /// up to date for the others.
        /// </summary>
        void Connect(bool isMainProcess);

        void SetLoggingOptions(string[] options);
    }
}
