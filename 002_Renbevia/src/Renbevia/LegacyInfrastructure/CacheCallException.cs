using Renbevia.Core;

namespace Renbevia.LegacyInfrastructure
{
    /// <summary>
    /// A legacy routine answered an error (ERC not 0); the message is its error text (ERX).
    /// </summary>
    public class CacheCallException : BaseException
    {
        public CacheCallException(string message)
            : base(message)
        {
        }
    }
}
