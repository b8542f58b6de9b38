using Renbevia.Core;

namespace Renbevia.Dms.Core
{
    /// <summary>
    /// A request the document server cannot fulfil; the message is for the user.
    /// </summary>
    public class DmsException : BaseException
    {
        public DmsException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The folder or file does not exist on the document server.
    /// </summary>
    public class DmsFileNotFoundException : DmsException
    {
        public DmsFileNotFoundException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Another user holds the file; the message names the lock's owner.
    /// </summary>
    public class DmsLockedException : DmsException
    {
        public DmsLockedException(string message)
            : base(message)
        {
        }
    }
}
