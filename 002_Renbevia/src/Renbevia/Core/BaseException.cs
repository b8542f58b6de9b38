using System;

namespace Renbevia.Core
{
    /// <summary>
    /// Base of the program's own exceptions.
    /// </summary>
    public class BaseException : Exception
    {
        public BaseException(string message)
            : base(message)
        {
        }

        public BaseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
