// Files import these namespaces (ActionsTextBox: Extensions; HybridShellMainViewModel:
// Authentication, AbstractInterfaces) but use nothing in them. A namespace exists in an assembly
// only through a type, so each holds one empty internal class.
namespace Renbevia.Core.Extensions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Renbevia.Core.Authentication
{
    internal static class NamespaceMarker
    {
    }
}

namespace Renbevia.Core.AbstractInterfaces
{
    internal static class NamespaceMarker
    {
    }
}
