using HybridShell;
using Renbevia.Connection;
using Xunit;

namespace Renbevia.Tests.Shell
{
    public class ServerConnectionTests
    {
        [Fact]
        public void EndpointBuildsItsUriFromProtocolHostAndPort()
        {
            var endpoint = new ServerInfo(Protocol.Https, "127.0.0.1", 1972);

            Assert.Equal("https://127.0.0.1:1972/", endpoint.Uri.ToString());
            endpoint.Port = 1999;
            Assert.Equal(1999, endpoint.Uri.Port);
        }

        [Fact]
        public void EndpointWithAnUnusableHostHasNoUri()
        {
            var endpoint = new ServerInfo("bad host/", 1972);

            Assert.Null(endpoint.Uri);
            Assert.NotEqual(string.Empty, endpoint.Error);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("  ab  ")]
        public void ConnectionNameNeedsThreeCharacters(string name)
        {
            var connection = new ServerConnection(name, new ServerInfo("localhost", 1972), true);

            Assert.NotEqual(string.Empty, connection[nameof(ServerConnection.ConnectionName)]);
            Assert.StartsWith("Ungültiger Name", connection.Error);
        }

        [Fact]
        public void ValidConnectionHasNoError()
        {
            var connection = new ServerConnection("Lokal", new ServerInfo("localhost", 1972), true);

            Assert.Equal(string.Empty, connection[nameof(ServerConnection.ConnectionName)]);
            Assert.Equal(string.Empty, connection[nameof(ServerConnection.Endpoint)]);
            Assert.Equal(string.Empty, connection.Error);
        }
    }
}
