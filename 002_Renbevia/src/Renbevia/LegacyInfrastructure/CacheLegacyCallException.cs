using System;
using Renbevia.Core;

namespace Renbevia.LegacyInfrastructure
{
    /// <summary>
    /// A call of a legacy routine failed: no connection, a broken connection, a refused call or an unreadable answer.
    /// </summary>
    public class CacheLegacyCallException : BaseException
    {
        public CacheLegacyCallException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
