using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// The channel on which the database server reaches the logged-in client.
    /// </summary>
    public interface IServerCallbackService : IClientService
    {
        void Connect(object callingViewModel, string host, ushort port, string jId);

        void Disconnect(object callingViewModel);
    }
}
