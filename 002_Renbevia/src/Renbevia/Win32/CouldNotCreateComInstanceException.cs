using System;

namespace Renbevia.Win32
{
    public class CouldNotCreateComInstanceException : Exception
    {
        public CouldNotCreateComInstanceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
