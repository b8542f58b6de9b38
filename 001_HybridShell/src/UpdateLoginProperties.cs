/*
 * Immutable event payload carrying a login status text and a topmost flag that defaults to true.
 */
using Renbevia.Core;

namespace HybridShell {
    public class UpdateLoginProperties : IEventArgs {
        public UpdateLoginProperties(string statusText, bool isTopMost = true) {
            this.StatusText = statusText;
            this.IsTopMost = isTopMost;
        }

        public string StatusText { get; }

        public bool IsTopMost { get; }
    }
}
