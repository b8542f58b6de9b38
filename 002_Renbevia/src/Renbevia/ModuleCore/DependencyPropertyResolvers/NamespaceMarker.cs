namespace Renbevia.ModuleCore.DependencyPropertyResolvers
{
    // LoginViewModel imports this namespace but uses no type of it; a namespace exists only while it holds a type.
    internal static class NamespaceMarker
    {
    }
}
