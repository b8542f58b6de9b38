using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CacheObjectSubstitute;
using HybridShell.Resources;
using Renbevia.Core;
using Renbevia.LegacyInfrastructure;
using Renbevia.LegacyInfrastructure.Resources;
using Renbevia.ShellInfrastructure.Resources;
using Renbevia.Win32;

namespace HybridShell
{
    /// <summary>
    /// The server connections the login offers and the connections to the legacy server.
    /// The list holds the connection to this machine and one the user edits; the login keeps the
    /// connection used last (PrimaryServerConnectionString) and the edited one
    /// (ChangedPrimaryServerConnectionString) in the current user's registry, both as
    /// <see cref="Constants.CacheLegacyConnectionString"/>.
    /// </summary>
    public static class ConnectionManager
    {
        private const string LocalConnectionName = "Lokal";

        private const string EditableConnectionName = "Netzwerk";

        private const string LocalHost = "127.0.0.1";

        private const ushort DefaultPort = 1972;

        private const string JIdRoutine = "SYS.START.RenbeviaStart.GetJId";

        private static readonly Regex ConnectionStringPattern = new Regex(@"^cn_iptcp:(?<host>[^\[\]]+)\[(?<port>\d+)\]:", RegexOptions.IgnoreCase);

        private static readonly Dictionary<object, Factory> TemporaryConnections = new Dictionary<object, Factory>();

        public static List<ServerConnection> GetConnectionList()
        {
            var editable = ReadConnectionSetting(ShellRegistrySettings.ChangedPrimaryServerConnectionStringSetting);
            return new List<ServerConnection>
            {
                new ServerConnection(LocalConnectionName, new ServerInfo(LocalHost, DefaultPort), false),
                new ServerConnection(EditableConnectionName, editable ?? new ServerInfo(LocalHost, DefaultPort), true),
            };
        }

        /// <summary>
        /// The connection of the list that the last login used; null when none fits.
        /// </summary>
        public static ServerConnection GetPreviousConnectionIfInList(List<ServerConnection> connections)
        {
            var previous = ReadConnectionSetting(ShellRegistrySettings.PrimaryServerConnectionStringSetting);
            if (previous == null || connections == null)
            {
                return null;
            }

            return connections.FirstOrDefault(x => x?.Endpoint != null && x.Endpoint.Port == previous.Port &&
                                                   string.Equals(x.Endpoint.Host?.Trim(), previous.Host, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Connects to the legacy server of the connection. A port below 5535 is served at that port + 60000
        /// (the port LoginViewModel reports when the connection fails).
        /// </summary>
        /// <returns>The connected factory, or null when the server cannot be reached.</returns>
        public static Factory EstablishCacheObjectConnection(ServerConnection server)
        {
            if (server?.Endpoint == null)
            {
                throw new ArgumentNullException(nameof(server));
            }

            var port = server.Endpoint.Port < 5535 ? server.Endpoint.Port + 60000 : server.Endpoint.Port;
            var factory = new Factory();
            var connectionString = string.Format(CultureInfo.InvariantCulture, Constants.CacheLegacyConnectionString, server.Endpoint.Host, port);
            return factory.Connect(connectionString) ? factory : null;
        }

        /// <summary>
        /// Connects the module context of <paramref name="owner"/> to the server for jobs before the login, unless it
        /// is connected already. A context that holds a JId of this server keeps it on the new connection; a context
        /// without one, or one last connected to another server, takes the JId of this connection.
        /// <see cref="DestroyTemporaryConnection"/> closes the connection made here.
        /// </summary>
        /// <param name="showErrorMessage">Tell the user when the server cannot be reached.</param>
        /// <returns>Whether the context has a connection.</returns>
        public static bool CreateTemporaryConnection(object owner, ServerConnection server, bool showErrorMessage = true)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(nameof(owner));
            }

            if (server?.Endpoint == null)
            {
                return false;
            }

            var legacyContext = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(owner).LegacyContext;
            if ((legacyContext.CacheFactory as Factory)?.IsConnected() == true)
            {
                return true;
            }

            var factory = EstablishCacheObjectConnection(server);
            string jId = null;
            try
            {
                jId = factory?.CallRoutine(JIdRoutine);
            }
            catch (Exception exception) when (exception is InvalidOperationException || exception is IOException)
            {
                factory.Disconnect();
                factory = null;
            }

            if (factory == null)
            {
                if (showErrorMessage)
                {
                    ClientServiceManager.Current.GetService<IMessageService>().ShowBlockingMessage(
                        owner,
                        string.Format(ExceptionTexts.CacheLegacyConnectionFailed, server.Endpoint.Uri),
                        MessageIntention.Error);
                }

                return false;
            }

            lock (TemporaryConnections)
            {
                TemporaryConnections[owner] = factory;
            }

            var sameServer = string.Equals(legacyContext.CacheHost, server.Endpoint.Host, StringComparison.OrdinalIgnoreCase) && legacyContext.CacheLegacyPort == server.Endpoint.Port;
            legacyContext.JId = sameServer ? legacyContext.JId ?? jId : jId;
            legacyContext.CacheHost = server.Endpoint.Host;
            legacyContext.CacheLegacyPort = server.Endpoint.Port;
            legacyContext.CacheWebServicePort = NetworkHelper.GetCacheWebServicePort(factory);
            legacyContext.ConnectionName = server.ConnectionName;
            legacyContext.CacheFactory = factory;
            return true;
        }

        /// <summary>
        /// Closes the connection that <see cref="CreateTemporaryConnection"/> made for <paramref name="owner"/>, if any.
        /// </summary>
        public static void DestroyTemporaryConnection(object owner)
        {
            Factory factory;
            lock (TemporaryConnections)
            {
                if (owner == null || !TemporaryConnections.TryGetValue(owner, out factory))
                {
                    return;
                }

                TemporaryConnections.Remove(owner);
            }

            if (ClientServiceManager.Current.TryGetService(out IModuleService moduleService) &&
                moduleService.TryGetModuleContext(owner, out var moduleContext) &&
                ReferenceEquals(moduleContext.LegacyContext?.CacheFactory, factory))
            {
                NetworkHelper.DisposeServerConnection(moduleContext);
                return;
            }

            factory.Disconnect();
        }

        private static ServerInfo ReadConnectionSetting(string settingName)
        {
            string connectionString;
            try
            {
                connectionString = RegistryAccess.GetCurrentUserStringValue(settingName);
            }
            catch (RegistryAccessFailedException)
            {
                return null;
            }

            var match = ConnectionStringPattern.Match(connectionString ?? string.Empty);
            if (!match.Success || !ushort.TryParse(match.Groups["port"].Value, NumberStyles.None, CultureInfo.InvariantCulture, out var port))
            {
                return null;
            }

            return new ServerInfo(match.Groups["host"].Value.Trim(), port);
        }
    }
}
