/*
 * Internal service states; Unknown is zero, so it is the default value.
 */
namespace HybridShell
{
    internal enum ServiceStates
    {
        Unknown = 0,
        NotFound = 1,
        NotStarted = 2,
        Running = 3
    }
}
