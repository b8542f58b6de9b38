/*
 * Stand-in for the outside client library of the Caché/IRIS-style database server (the real one
 * cannot be had here). Every call goes over TCP to stubs/LegacyServer, which does the work.
 *
 * Wire protocol (the same text heads stubs/LegacyServer/RoutineServer.cs): one TCP connection per
 * Factory, UTF-8, one JSON object per line ('\n'), strictly request then answer.
 *   {"op":"connect","namespace":"RENBEVIA"}            -> {"ok":true,"jid":"1001","serverVersion":"224.50.170.221"}
 *   {"op":"call","routine":"Pkg.Class.Method","args":["a","b"]}
 *                                                      -> {"ok":true,"result":"..."}
 *   {"op":"new","class":"Pkg.Class"}                   -> {"ok":true,"oref":"1"}
 *   {"op":"invoke","oref":"1","method":"m","args":[]}  -> {"ok":true,"result":"..."} or {"ok":true,"list":["a","b"]}
 *   {"op":"close","oref":"1"}                          -> {"ok":true}
 *   {"op":"disconnect"}                                -> no answer, the server closes the connection
 *   any failure (unknown routine/class/method, no connect yet) -> {"ok":false,"error":"text"}
 * Arguments travel as strings, as the database sees them: null -> "", bool -> "1"/"0", numbers
 * and dates invariant, enums by name. The "connect" answer's jid is the process id (JId) that the
 * server created for this connection; the routine SYS.START.RenbeviaStart.GetJId returns it, and
 * SYS.START.RenbeviaStart.GetWebServicePort the HTTP port of the SOAP services. The routines, their
 * arguments and result forms are listed at the top of stubs/LegacyServer/RoutineServer.cs.
 */
namespace CacheObjectSubstitute
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net.Sockets;
    using System.Text;
    using System.Text.RegularExpressions;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Connection to the database server and the entry point for routine calls and object instances.
    /// </summary>
    public class Factory
    {
        private static readonly Regex ConnectionStringPattern =
            new Regex(@"^cn_iptcp:(?<host>[^\[\]]+)\[(?<port>\d+)\]:(?<namespace>.*)$", RegexOptions.IgnoreCase);

        private readonly object sync = new object();

        private TcpClient client;

        private StreamReader reader;

        private StreamWriter writer;

        /// <summary>
        /// Version of the server program of the last successful <see cref="Connect"/> (null before).
        /// </summary>
        public static class ServerAssemblyInformations
        {
            public static Version Version { get; internal set; }
        }

        /// <summary>
        /// Connects to "cn_iptcp:host[port]:namespace". False when the string is malformed, the
        /// server cannot be reached or does not know the namespace.
        /// </summary>
        public bool Connect(string connectionString)
        {
            this.Disconnect();
            var match = ConnectionStringPattern.Match(connectionString ?? string.Empty);
            if (!match.Success)
            {
                return false;
            }

            try
            {
                var tcpClient = new TcpClient();
                tcpClient.Connect(match.Groups["host"].Value, int.Parse(match.Groups["port"].Value, CultureInfo.InvariantCulture));
                var stream = tcpClient.GetStream();
                lock (this.sync)
                {
                    this.client = tcpClient;
                    this.reader = new StreamReader(stream, new UTF8Encoding(false));
                    this.writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n" };
                }

                var answer = this.Send(new JObject { ["op"] = "connect", ["namespace"] = match.Groups["namespace"].Value });
                ServerAssemblyInformations.Version = new Version((string)answer["serverVersion"]);
                return true;
            }
            catch (Exception ex) when (ex is SocketException || ex is IOException || ex is InvalidOperationException || ex is FormatException || ex is OverflowException)
            {
                this.Disconnect();
                return false;
            }
        }

        public bool IsConnected()
        {
            lock (this.sync)
            {
                return this.client != null && this.client.Connected;
            }
        }

        /// <summary>
        /// Closes the connection; the server ends the process (JId) unless a user is logged in on it.
        /// </summary>
        public void Disconnect()
        {
            lock (this.sync)
            {
                if (this.client == null)
                {
                    return;
                }

                try
                {
                    this.writer.WriteLine(new JObject { ["op"] = "disconnect" }.ToString(Formatting.None));
                    this.writer.Flush();
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                }

                this.client.Close();
                this.client = null;
                this.reader = null;
                this.writer = null;
            }
        }

        /// <summary>
        /// Creates an instance of the server class <paramref name="className"/>; its methods are
        /// called late-bound (dynamic or InvokeMember), see <see cref="CacheObject"/>.
        /// </summary>
        public dynamic New(string className)
        {
            var answer = this.Send(new JObject { ["op"] = "new", ["class"] = className });
            return new CacheObject(this, className, (string)answer["oref"]);
        }

        /// <summary>
        /// Calls the class method (routine) "Package.Class.Method" with the given arguments and
        /// returns its result text. Throws InvalidOperationException with the server's text when
        /// the server refuses the call, IOException when the connection is lost.
        /// </summary>
        public string CallRoutine(string routineName, params object[] args)
        {
            var answer = this.Send(new JObject { ["op"] = "call", ["routine"] = routineName, ["args"] = ToWireArguments(args) });
            return (string)answer["result"];
        }

        internal JObject Invoke(string oref, string method, object[] args)
        {
            return this.Send(new JObject { ["op"] = "invoke", ["oref"] = oref, ["method"] = method, ["args"] = ToWireArguments(args) });
        }

        internal void Close(string oref)
        {
            this.Send(new JObject { ["op"] = "close", ["oref"] = oref });
        }

        private JObject Send(JObject request)
        {
            lock (this.sync)
            {
                if (this.client == null)
                {
                    throw new InvalidOperationException("Keine Verbindung zum Datenbankserver.");
                }

                string line;
                try
                {
                    this.writer.WriteLine(request.ToString(Formatting.None));
                    this.writer.Flush();
                    line = this.reader.ReadLine();
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
                {
                    this.client.Close();
                    this.client = null;
                    throw new IOException("Die Verbindung zum Datenbankserver wurde unterbrochen.", ex);
                }

                if (line == null)
                {
                    this.client.Close();
                    this.client = null;
                    throw new IOException("Die Verbindung zum Datenbankserver wurde unterbrochen.");
                }

                var answer = JObject.Parse(line);
                if (!(bool)answer["ok"])
                {
                    throw new InvalidOperationException((string)answer["error"]);
                }

                return answer;
            }
        }

        private static JArray ToWireArguments(object[] args)
        {
            return new JArray((args ?? new object[0]).Select(ToWireArgument).ToArray());
        }

        private static string ToWireArgument(object value)
        {
            switch (value)
            {
                case null:
                    return string.Empty;
                case bool flag:
                    return flag ? "1" : "0";
                case Enum enumValue:
                    return enumValue.ToString();
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }
    }
}
