/*
 * Declares login and logout operations on a client service, each taking the calling object first,
 * some taking an explicit host, port and credentials.
 */
namespace HybridShell
{
    using Renbevia.Core;
    using System.Threading.Tasks;

    public interface ILoginService : IClientService
    {
        Task<bool> LoginAsync(object callingViewModel);

        bool LoginPreventingSso(object callingViewModel);

        Task<bool> LoginWithGivenEndpointAndCredentialsAsync(object callingViewModel, string host, ushort port, string username, string password);

        bool LoginWithGivenEndpoint(object callingViewModel, string host, ushort port);

        /// <summary>
        /// Callers that omit isShutDown pass false.
        /// </summary>
        bool Logout(object callingViewModel, bool isShutDown = false);
    }
}
