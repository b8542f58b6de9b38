using Renbevia.Core;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>
    /// Keeps the server and session the client is reachable for. The database server stand-in sends no
    /// callbacks, so nothing arrives on it.
    /// </summary>
    public class ServerCallbackService : IServerCallbackService
    {
        private readonly object sync = new object();

        private string connectedJId;

        public void Connect(object callingViewModel, string host, ushort port, string jId)
        {
            lock (this.sync)
            {
                this.connectedJId = jId;
            }

            Log("Rückmeldungen des Servers " + host + ":" + port + " für " + jId + " angemeldet");
        }

        public void Disconnect(object callingViewModel)
        {
            string jId;
            lock (this.sync)
            {
                jId = this.connectedJId;
                this.connectedJId = null;
            }

            if (jId != null)
            {
                Log("Rückmeldungen des Servers für " + jId + " abgemeldet");
            }
        }

        private static void Log(string message)
        {
            if (ClientServiceManager.Current.TryGetService(out ILoggingService logging))
            {
                logging.Log(message, ErrorSeverity.DebugMessage);
            }
        }
    }
}
