using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using HybridShell;
using Renbevia.Core;
using Renbevia.LegacyInfrastructure;
using Xunit;

namespace Renbevia.Tests.Legacy
{
    /// <summary>
    /// Starts stubs/LegacyServer on free loopback ports with a new data folder, connects the program to it
    /// through ConnectionManager and logs in the default Administrator; stops the server at the end.
    /// </summary>
    public sealed class LegacyServerFixture : IDisposable
    {
        private readonly Process server;

        public LegacyServerFixture()
        {
            this.Port = GetFreePort();
            this.WebPort = GetFreePort();
            this.DataDirectory = Path.Combine(Path.GetTempPath(), "RenbeviaLegacyServer-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.DataDirectory);

            var startInfo = new ProcessStartInfo("mono", $"\"{FindServer()}\" --port {this.Port} --web-port {this.WebPort} --data \"{this.DataDirectory}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true,
            };
            this.server = Process.Start(startInfo);
            var started = Task.Run(() => this.server.StandardOutput.ReadLine());
            if (!started.Wait(TimeSpan.FromSeconds(60)) || started.Result == null || !started.Result.StartsWith("LegacyServer:", StringComparison.Ordinal))
            {
                this.Dispose();
                throw new InvalidOperationException("LegacyServer did not start: " + (started.IsCompleted ? started.Result : "timeout"));
            }

            if (!ClientServiceManager.Current.TryGetService(out IModuleService moduleService))
            {
                moduleService = new ModuleService();
                ClientServiceManager.Current.ReplaceService(moduleService);
            }

            this.LegacyContext = new LegacyContext();
            moduleService.RegisterViewModel(this.Owner, new ModuleContext("Tests", this.LegacyContext));

            var connection = new ServerConnection("Testserver", new ServerInfo("127.0.0.1", this.Port), false);
            if (!ConnectionManager.CreateTemporaryConnection(this.Owner, connection, false))
            {
                this.Dispose();
                throw new InvalidOperationException("No connection to LegacyServer on port " + this.Port);
            }

            var login = CacheLegacyAccessHelpers.PerformCacheCommonResultCall("SYS.START.RenbeviaStart.LoginUser", this.JId, "Administrator", "Admin123", string.Empty, "S-1-5-21-1000");
            if (login.ErrorCode != 0)
            {
                this.Dispose();
                throw new InvalidOperationException("Login at LegacyServer failed: " + login.ErrorText);
            }
        }

        /// <summary>The view model the connection belongs to.</summary>
        public object Owner { get; } = new object();

        public LegacyContext LegacyContext { get; }

        public string JId => this.LegacyContext.JId;

        public ushort Port { get; }

        public ushort WebPort { get; }

        public string DataDirectory { get; }

        public void Dispose()
        {
            ConnectionManager.DestroyTemporaryConnection(this.Owner);
            if (!this.server.HasExited)
            {
                this.server.Kill();
                this.server.WaitForExit(10000);
            }

            this.server.Dispose();
            Directory.Delete(this.DataDirectory, true);
        }

        private static ushort GetFreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>stubs/LegacyServer/bin/&lt;configuration&gt;/net48/LegacyServer.exe above the test assembly's folder.</summary>
        private static string FindServer()
        {
            var testDirectory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            var configuration = testDirectory.Parent?.Name ?? "Debug";
            for (var directory = testDirectory; directory != null; directory = directory.Parent)
            {
                var server = Path.Combine(directory.FullName, "stubs", "LegacyServer", "bin", configuration, "net48", "LegacyServer.exe");
                if (File.Exists(server))
                {
                    return server;
                }
            }

            throw new FileNotFoundException("LegacyServer.exe not found above " + testDirectory.FullName);
        }
    }

    [CollectionDefinition(Name)]
    public class LegacyServerCollection : ICollectionFixture<LegacyServerFixture>
    {
        public const string Name = "LegacyServer";
    }
}
