using Renbevia.Core;
using Xunit;

namespace Renbevia.Tests.Office
{
    /// <summary>
    /// Steps of the office helper's members (FileManager), which itself does not load under Mono (its FormOwner is a
    /// WPF window): EscapeUrl's port step on a WebDAV path.
    /// </summary>
    public class FileManagerTests
    {
        [Fact]
        public void WebDavPathWithoutPortKeepsItsTextWhereEscapeUrlSetsThePortsColon()
        {
            const string file = @"\\server\DavWWWRoot\OM\Brief.docx";

            Assert.Equal(file, file.ReplaceAt(file.IndexOf("@", System.StringComparison.InvariantCultureIgnoreCase), ':'));
        }
    }
}
