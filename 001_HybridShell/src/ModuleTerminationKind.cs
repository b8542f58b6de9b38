/*
 * Distinguishes terminating a module instantly from requesting its termination.
 */
namespace HybridShell
{
    public enum ModuleTerminationKind
    {
        InstantTermination = 0,
        TerminationRequest = 1
    }
}
