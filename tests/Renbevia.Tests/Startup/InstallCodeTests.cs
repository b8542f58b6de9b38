using System;
using HybridShell;
using Renbevia.Core;
using Renbevia.Tests.Legacy;
using Renbevia.Tests.MainWindow;
using Xunit;

namespace Renbevia.Tests.Startup
{
    /// <summary>
    /// The install code dialog's view model against stubs/LegacyServer, whose install-code routine refuses every code.
    /// </summary>
    [Collection(LegacyServerCollection.Name)]
    public sealed class InstallCodeTests
    {
        private readonly LegacyServerFixture server;
        private readonly TestMessageService messages = new TestMessageService();

        public InstallCodeTests(LegacyServerFixture server)
        {
            this.server = server;
            ClientServiceManager.Current.ReplaceService<IMessageService>(this.messages);
        }

        [Fact]
        public void RefusedInstallCodeIsShownAndTheDialogStaysOpen()
        {
            var viewModel = new InstallCodeViewModel(this.server.Owner)
            {
                InstallCode = "A1B2-C3D4",
                LicenseNumber = "12345",
                LicenseKey = Guid.NewGuid().ToString(),
            };

            viewModel.SetInstallCode();

            Assert.False(viewModel.Successful);
            Assert.False(viewModel.HasExited);
            Assert.Single(this.messages.Messages);
        }

        [Theory]
        [InlineData("A1B2", "", "", true)]
        [InlineData("", "12345", "", false)]
        [InlineData("A1B2", "1234", "", false)]
        [InlineData("A1B2", "12345", "too-short-key", false)]
        public void InstallCodeNeedsACodeAndFullLicenceNumberAndKey(string code, string number, string key, bool canSet)
        {
            var viewModel = new InstallCodeViewModel(this.server.Owner) { InstallCode = code, LicenseNumber = number, LicenseKey = key };

            Assert.Equal(canSet, viewModel.CanSetInstallCode());
        }
    }
}
