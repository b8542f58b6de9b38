using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using CacheObjectSubstitute;
using Renbevia.Connection.ConnectionCore.Caches;
using Renbevia.Core;
using Renbevia.LegacyInfrastructure;

namespace Renbevia.Connection
{
    /// <summary>
    /// SOAP clients for the web services of the legacy server the program is connected to.
    /// </summary>
    public static class CacheWebserviceHelpers
    {
        /// <summary>Address of a web service class; {0} host, {1} web service port, {2} class.</summary>
        private const string SoapEndpointPattern = "http://{0}:{1}/csp/renbevia/{2}.cls";

        /// <summary>
        /// A SOAP 1.1 client (<typeparamref name="TClient"/>, constructed with binding and address) for the web service
        /// class <paramref name="webServiceName"/> at the host and web service port of the connected legacy server.
        /// </summary>
        /// <exception cref="ShellException">There is no connection to the legacy server, or it names no web service port.</exception>
        public static TClient GetPreparedSoapClient<TClient>(string webServiceName)
            where TClient : class
        {
            var legacyContext = LegacyContext.Connected;
            var connection = legacyContext?.CacheFactory;
            if (connection == null)
            {
                throw new ShellException("Der Webservice " + webServiceName + " ist nicht erreichbar: es besteht keine Verbindung zum Datenbankserver.", null);
            }

            if (!WebserverCache.TryGet(connection, out var host, out var port))
            {
                host = legacyContext.CacheHost;
                port = legacyContext.CacheWebServicePort != 0
                    ? legacyContext.CacheWebServicePort
                    : NetworkHelper.GetCacheWebServicePort(connection as Factory);
                if (string.IsNullOrWhiteSpace(host) || port == 0)
                {
                    throw new ShellException("Der Webservice " + webServiceName + " ist nicht erreichbar: Server oder Port des Webservers sind unbekannt.", null);
                }

                WebserverCache.Set(connection, host, port);
            }

            var address = new EndpointAddress(string.Format(CultureInfo.InvariantCulture, SoapEndpointPattern, host, port, webServiceName));
            Binding binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
            return (TClient)Activator.CreateInstance(typeof(TClient), binding, address);
        }

        /// <summary>
        /// The arguments of a web service operation, in the order of its parameters.
        /// </summary>
        public static object[] PackParameters(params object[] parameters)
        {
            return parameters ?? new object[0];
        }

        /// <summary>
        /// Runs the operation <paramref name="operationName"/> of the SOAP client through its Begin/End methods and
        /// waits for the answer. The values of the operation's out parameters replace the arguments of the same name.
        /// </summary>
        /// <returns>The operation's result, or the exception of a failed call (fault, communication error, timeout).</returns>
        public static object PerformComplexAsyncCall(object client, string operationName, ref object[] parameters)
        {
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }

            parameters = parameters ?? new object[0];
            var count = parameters.Length;
            var methods = client.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance);
            var begin = methods.FirstOrDefault(x => x.Name == "Begin" + operationName && x.GetParameters().Length == count + 2);
            var end = methods.FirstOrDefault(x => x.Name == "End" + operationName && x.GetParameters().FirstOrDefault()?.ParameterType == typeof(IAsyncResult));
            if (begin == null || end == null)
            {
                throw new MissingMethodException(client.GetType().FullName, operationName);
            }

            try
            {
                var asyncResult = (IAsyncResult)begin.Invoke(client, parameters.Concat(new object[] { null, null }).ToArray());
                asyncResult.AsyncWaitHandle.WaitOne();

                var endParameters = end.GetParameters();
                var endArguments = new object[endParameters.Length];
                endArguments[0] = asyncResult;
                var result = end.Invoke(client, endArguments);

                var beginParameters = begin.GetParameters();
                for (var i = 1; i < endParameters.Length; i++)
                {
                    var index = Array.FindIndex(beginParameters, x => x.Name == endParameters[i].Name);
                    if (index >= 0 && index < count)
                    {
                        parameters[index] = endArguments[i];
                    }
                }

                return result;
            }
            catch (TargetInvocationException exception)
            {
                return exception.InnerException;
            }
        }

        /// <summary>
        /// Forgets the web server found for the connection, e.g. before a new login.
        /// </summary>
        public static void InvalidateWebserverCache()
        {
            WebserverCache.Invalidate();
        }
    }
}
