namespace Renbevia.Connection.ConnectionCore.Caches
{
    /// <summary>
    /// The web server (host and web service port) of the legacy connection, found once per connection
    /// for the SOAP clients of <see cref="CacheWebserviceHelpers"/>.
    /// </summary>
    public static class WebserverCache
    {
        private static readonly object Sync = new object();

        private static object cachedConnection;

        private static string cachedHost;

        private static ushort cachedPort;

        /// <summary>
        /// The cached web server of the connection, if it is the one cached.
        /// </summary>
        public static bool TryGet(object connection, out string host, out ushort port)
        {
            lock (Sync)
            {
                var found = connection != null && ReferenceEquals(connection, cachedConnection);
                host = found ? cachedHost : null;
                port = found ? cachedPort : (ushort)0;
                return found;
            }
        }

        public static void Set(object connection, string host, ushort port)
        {
            lock (Sync)
            {
                cachedConnection = connection;
                cachedHost = host;
                cachedPort = port;
            }
        }

        public static void Invalidate()
        {
            Set(null, null, 0);
        }
    }
}
