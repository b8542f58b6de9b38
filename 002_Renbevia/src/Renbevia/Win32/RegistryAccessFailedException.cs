using System;

namespace Renbevia.Win32
{
    public class RegistryAccessFailedException : Exception
    {
        public RegistryAccessFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
