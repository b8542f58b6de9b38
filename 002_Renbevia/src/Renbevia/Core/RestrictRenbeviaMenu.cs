using System.Collections.Generic;

namespace Renbevia.Core
{
    /// <summary>
    /// Published after login: only these menu entries (module ids) stay visible.
    /// </summary>
    public class RestrictRenbeviaMenu : IEventArgs
    {
        public List<int> AllowedMenuEntries { get; set; }
    }
}
