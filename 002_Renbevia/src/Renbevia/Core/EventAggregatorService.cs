using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Renbevia.Core
{
    /// <summary>
    /// Event aggregator over Rx subjects. Between processes of the program on one machine events
    /// travel as one JSON line over a loopback socket: a receiving process listens on a free
    /// port and leaves "{process id}.port" in a folder per user; a process independent publish
    /// sends to every live process listed there. A received event reaches the subscribers of its
    /// type through the synchronization context that created the aggregator.
    /// </summary>
    public class EventAggregatorService : IEventAggregatorService
    {
        private readonly ConcurrentDictionary<Type, ISubjectEntry> subjects = new ConcurrentDictionary<Type, ISubjectEntry>();
        private readonly SynchronizationContext receivingContext;
        private readonly int processId = Process.GetCurrentProcess().Id;
        private TcpListener listener;

        /// <param name="receiveFromOtherProcesses">Whether events published by other processes reach this one.</param>
        public EventAggregatorService(bool receiveFromOtherProcesses)
        {
            this.receivingContext = SynchronizationContext.Current;
            if (receiveFromOtherProcesses)
            {
                this.StartListening();
            }
        }

        private interface ISubjectEntry
        {
            Type EventType { get; }

            void Publish(object eventArgs);
        }

        internal static string EndpointFolder =>
            Path.Combine(Path.GetTempPath(), "Renbevia.EventAggregator." + Environment.UserName);

        public void Publish<T>(T eventArgs)
        {
            this.GetEntry(typeof(T)).Publish(eventArgs);
        }

        public async Task PublishProcessIndependent<T>(T eventArgs)
        {
            this.Publish(eventArgs);

            var message = new JObject
            {
                ["Type"] = typeof(T).FullName,
                ["Payload"] = JToken.FromObject(eventArgs),
            }.ToString(Formatting.None);
            var bytes = Encoding.UTF8.GetBytes(message + "\n");

            if (!Directory.Exists(EndpointFolder))
            {
                return;
            }

            foreach (var endpointFile in Directory.GetFiles(EndpointFolder, "*.port"))
            {
                if (!int.TryParse(Path.GetFileNameWithoutExtension(endpointFile), out var otherProcessId) || otherProcessId == this.processId)
                {
                    continue;
                }

                if (!IsProcessAlive(otherProcessId))
                {
                    TryDelete(endpointFile);
                    continue;
                }

                try
                {
                    var port = int.Parse(File.ReadAllText(endpointFile).Trim());
                    using (var client = new TcpClient())
                    {
                        await client.ConnectAsync(IPAddress.Loopback, port).ConfigureAwait(false);
                        using (var stream = client.GetStream())
                        {
                            await stream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
                        }
                    }
                }
                catch (Exception exception) when (exception is IOException || exception is SocketException || exception is FormatException || exception is UnauthorizedAccessException)
                {
                    // The other process is ending or not listening; the event does not reach it.
                }
            }
        }

        public IObservable<T> WhenChanged<T>()
        {
            return ((SubjectEntry<T>)this.GetEntry(typeof(T))).Subject.AsObservable();
        }

        private ISubjectEntry GetEntry(Type eventType)
        {
            return this.subjects.GetOrAdd(eventType, type => (ISubjectEntry)Activator.CreateInstance(typeof(SubjectEntry<>).MakeGenericType(type)));
        }

        private void StartListening()
        {
            this.listener = new TcpListener(IPAddress.Loopback, 0);
            this.listener.Start();
            Directory.CreateDirectory(EndpointFolder);
            var endpointFile = Path.Combine(EndpointFolder, this.processId + ".port");
            File.WriteAllText(endpointFile, ((IPEndPoint)this.listener.LocalEndpoint).Port.ToString());
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => TryDelete(endpointFile);

            Task.Run(this.AcceptLoopAsync);
        }

        private async Task AcceptLoopAsync()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await this.listener.AcceptTcpClientAsync().ConfigureAwait(false);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                _ = Task.Run(() => this.ReceiveAsync(client));
            }
        }

        private async Task ReceiveAsync(TcpClient client)
        {
            using (client)
            using (var reader = new StreamReader(client.GetStream(), Encoding.UTF8))
            {
                try
                {
                    var line = await reader.ReadLineAsync().ConfigureAwait(false);
                    if (!string.IsNullOrEmpty(line))
                    {
                        this.Dispatch(JObject.Parse(line));
                    }
                }
                catch (Exception exception) when (exception is IOException || exception is JsonException)
                {
                    ClientServiceManager.Current.TryGetService(out ILoggingService logging);
                    logging?.Log("Ereignis eines anderen Prozesses nicht lesbar: " + exception.Message, ErrorSeverity.Warning);
                }
            }
        }

        private void Dispatch(JObject message)
        {
            // Only event types with subscribers in this process are read back.
            var typeName = (string)message["Type"];
            var entry = this.subjects.Values.FirstOrDefault(candidate => candidate.EventType.FullName == typeName);
            if (entry == null)
            {
                return;
            }

            var eventArgs = message["Payload"].ToObject(entry.EventType);
            if (this.receivingContext != null)
            {
                this.receivingContext.Post(state => entry.Publish(state), eventArgs);
            }
            else
            {
                entry.Publish(eventArgs);
            }
        }

        private static bool IsProcessAlive(int processId)
        {
            try
            {
                return !Process.GetProcessById(processId).HasExited;
            }
            catch (Exception exception) when (exception is ArgumentException || exception is InvalidOperationException || exception is System.ComponentModel.Win32Exception)
            {
                return exception is System.ComponentModel.Win32Exception;
            }
        }

        private static void TryDelete(string file)
        {
            try
            {
                File.Delete(file);
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
            {
            }
        }

        private sealed class SubjectEntry<T> : ISubjectEntry
        {
            public Subject<T> Subject { get; } = new Subject<T>();

            public Type EventType => typeof(T);

            public void Publish(object eventArgs)
            {
                lock (this.Subject)
                {
                    this.Subject.OnNext((T)eventArgs);
                }
            }
        }
    }
}
