using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Tells the programs in other processes (legacy program, modules in own processes) who is logged in at the shell.
    /// </summary>
    public interface IOutOfProcessUserLoginStatePropagatorService : IClientService
    {
        void Login();

        void Logout();
    }
}
