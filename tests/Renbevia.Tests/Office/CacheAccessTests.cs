using System;
using Renbevia.Office.Base.Classes;
using Renbevia.Tests.Legacy;
using Xunit;

namespace Renbevia.Tests.Office
{
    /// <summary>
    /// The server list the office helper reads from the database server (stubs/LegacyServer lists itself).
    /// </summary>
    [Collection(LegacyServerCollection.Name)]
    public class CacheAccessTests
    {
        private readonly LegacyServerFixture server;

        public CacheAccessTests(LegacyServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void EachServerEntryIsSplitAtTheHash()
        {
            var connections = CacheAccess.GetConnections("127.0.0.1", this.server.Port.ToString(), "RENBEVIA");

            var connection = Assert.Single(connections);
            Assert.Equal(new[] { "LegacyServer", "127.0.0.1", this.server.Port.ToString() }, connection);
        }

        [Fact]
        public void RefusedConnectionThrows()
        {
            Assert.Throws<InvalidOperationException>(() => CacheAccess.GetConnections("127.0.0.1", this.server.Port.ToString(), "UNKNOWN"));
        }
    }
}
