using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// The update ends the login: it failed, or an installer was started and the program must end ("Shutdown").
    /// </summary>
    public class UpdateFailedException : BaseException
    {
        public UpdateFailedException(string message)
            : base(message)
        {
        }
    }
}
