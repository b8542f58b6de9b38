using System;

namespace Renbevia.Core
{
    /// <summary>
    /// A failure of the shell that is reported to the user.
    /// </summary>
    public class ShellException : BaseException
    {
        public ShellException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
