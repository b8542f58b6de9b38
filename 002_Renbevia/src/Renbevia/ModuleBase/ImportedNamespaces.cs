// Files import these namespaces (HybridShellMainViewModel: ViewModels; DropDownInfoGrid:
// API.Interfaces; DateListInfoGrid: Localization) but use nothing in them. A namespace exists in
// an assembly only through a type, so each holds one empty internal class.
namespace Renbevia.ModuleBase.ViewModels
{
    internal static class NamespaceMarker
    {
    }
}

namespace Renbevia.ModuleBase.API.Interfaces
{
    internal static class NamespaceMarker
    {
    }
}

namespace Renbevia.ModuleBase.Localization
{
    internal static class NamespaceMarker
    {
    }
}
