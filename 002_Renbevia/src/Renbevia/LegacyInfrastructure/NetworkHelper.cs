using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.ServiceModel;
using CacheObjectSubstitute;
using Renbevia.Core;
using Renbevia.Win32;

namespace Renbevia.LegacyInfrastructure
{
    /// <summary>
    /// Network helpers of the legacy connection: web service port, local host test, connection disposal,
    /// proxy settings and the address of the update server.
    /// </summary>
    public static class NetworkHelper
    {
        private const string WebServicePortRoutine = "SYS.START.RenbeviaStart.GetWebServicePort";

        /// <summary>Winner value with the base address of the update server ("http://host:port/").</summary>
        private const string UpdateBaseAddressSetting = "UpdateBaseAddress";

        /// <summary>Current user value in which the login keeps the last web service port.</summary>
        private const string CacheWebServicePortSetting = "CacheWebServicePort";

        /// <summary>
        /// The port of the legacy server's web services (SOAP, downloads) as the server reports it; 0 when it cannot be had.
        /// </summary>
        public static ushort GetCacheWebServicePort(Factory cacheFactory)
        {
            try
            {
                var answer = cacheFactory?.CallRoutine(WebServicePortRoutine);
                return ushort.TryParse(answer, NumberStyles.None, CultureInfo.InvariantCulture, out var port) ? port : (ushort)0;
            }
            catch (Exception exception) when (exception is InvalidOperationException || exception is IOException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Whether the host names this machine (localhost, a loopback address, the machine's name or one of its addresses).
        /// </summary>
        public static bool IsLocalHost(string host)
        {
            if (string.IsNullOrWhiteSpace(host))
            {
                return false;
            }

            host = host.Trim();
            if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase) || host == "." ||
                string.Equals(host, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (!IPAddress.TryParse(host, out var address))
            {
                return false;
            }

            if (IPAddress.IsLoopback(address))
            {
                return true;
            }

            try
            {
                return Dns.GetHostAddresses(Dns.GetHostName()).Contains(address);
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Closes the context's connection to the legacy server; the JId stays for calls that name it later.
        /// </summary>
        public static void DisposeServerConnection(IModuleContext moduleContext)
        {
            var legacyContext = moduleContext?.LegacyContext;
            if (legacyContext?.CacheFactory == null)
            {
                return;
            }

            (legacyContext.CacheFactory as Factory)?.Disconnect();
            legacyContext.CacheFactory = null;
        }

        /// <summary>
        /// Makes a web service client bypass the system's default proxy, as the legacy server is reached directly.
        /// </summary>
        public static void DeactivateDefaultWebProxyIfPossible<TChannel>(ClientBase<TChannel> client)
            where TChannel : class
        {
            if (client?.Endpoint.Binding is BasicHttpBinding binding && client.State == CommunicationState.Created)
            {
                binding.UseDefaultWebProxy = false;
            }
        }

        public static bool IsConnectedToInternet()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// The base address of the update server, ending with "/": the Winner value UpdateBaseAddress, else the
        /// web server of the legacy server on this machine at the web service port of the last login.
        /// </summary>
        public static string GetFtpBaseAddress()
        {
            string address = null;
            string webServicePort = null;
            try
            {
                address = RegistryAccess.GetWinnerValue(UpdateBaseAddressSetting);
                webServicePort = RegistryAccess.GetCurrentUserStringValue(CacheWebServicePortSetting);
            }
            catch (RegistryAccessFailedException)
            {
            }

            if (string.IsNullOrWhiteSpace(address))
            {
                address = ushort.TryParse(webServicePort, NumberStyles.None, CultureInfo.InvariantCulture, out var port)
                    ? "http://127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture) + "/"
                    : "http://127.0.0.1/";
            }

            address = address.Trim();
            return address.EndsWith("/", StringComparison.Ordinal) ? address : address + "/";
        }

        /// <summary>
        /// A web client for the update server that uses the system's proxy with the user's credentials.
        /// </summary>
        public static WebClientWithHeadOnly GetWebClientWithConfiguredProxy()
        {
            var webClient = new WebClientWithHeadOnly();
            var proxy = WebRequest.GetSystemWebProxy();
            proxy.Credentials = CredentialCache.DefaultCredentials;
            webClient.Proxy = proxy;
            return webClient;
        }
    }
}
