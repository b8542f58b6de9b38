// Stand-in for the document server's WebDAV lock log (see DmsStore): the locks on files a program holds open.
using System.Collections.Generic;
using Renbevia.Dms;

namespace Renbevia.Module.Dms
{
    public class WebDavLoggingService : IWebDavLoggingService
    {
        public IList<WebDavLock> GetLocks(object callingViewModel)
        {
            return new DmsStore().GetLocks();
        }
    }
}
