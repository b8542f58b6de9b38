using System.Collections.Generic;

namespace Renbevia.Dms
{
    /// <summary>
    /// The locks the document server keeps on files opened over WebDAV.
    /// </summary>
    public interface IWebDavLoggingService
    {
        IList<WebDavLock> GetLocks(object callingViewModel);
    }

    /// <summary>
    /// A lock on a file: who holds it and the file's path on the server. A lock is the user's when
    /// <see cref="Owner"/> holds the user's JId with '=' written as '\'.
    /// </summary>
    public class WebDavLock
    {
        public WebDavLock(string owner, string path)
        {
            this.Owner = owner;
            this.Path = path;
        }

        public string Owner { get; }

        public string Path { get; }
    }
}
