/*
 * Stand-in for the database server's routine interface: answers the calls that
 * stubs/CacheObjectSubstitute (the client library's stand-in) sends, working on the state in Store.
 *
 * Wire protocol (the same text heads stubs/CacheObjectSubstitute/Factory.cs): one TCP connection
 * per client Factory on 127.0.0.1, UTF-8, one JSON object per line ('\n'), request then answer.
 *   {"op":"connect","namespace":"RENBEVIA"}            -> {"ok":true,"jid":"1001","serverVersion":"224.50.170.221"}
 *   {"op":"call","routine":"Pkg.Class.Method","args":["a","b"]}
 *                                                      -> {"ok":true,"result":"..."}
 *   {"op":"new","class":"Pkg.Class"}                   -> {"ok":true,"oref":"1"}
 *   {"op":"invoke","oref":"1","method":"m","args":[]}  -> {"ok":true,"result":"..."} or {"ok":true,"list":["a","b"]}
 *   {"op":"close","oref":"1"}                          -> {"ok":true}
 *   {"op":"disconnect"}                                -> no answer, the server closes the connection
 *   any failure (unknown routine/class/method, no connect yet) -> {"ok":false,"error":"text"}
 * Arguments are strings; a missing argument reads as "". A connection gets a process id (JId) at
 * "connect"; a user logs in on a JId. A JId stays known after its connection ends and after a logout, as a
 * server process id does: a client carries on under it over its next connections (a login left on it is
 * a stale login, seen by the next login of that user).
 *
 * Result forms (see the routine table below):
 *   pieces  "ERC\u0016ERX\u0016piece2\u0016..." - ERC 0 = success, ERX the error text; an unknown JId
 *           or a JId without login answers "2\u0016text".
 *   common  a JSON object {"ErrorCode":0,"ErrorText":"","ReturnCode":0,"FIELD":"value",...};
 *           ReturnCode carries the login/licence codes, fields are strings; an unknown JId or a
 *           JId without login answers ErrorCode 1 with the text.
 *   raw     the bare value ("1"/"0", a number, a JSON list, a text).
 *
 * Routines (arguments; form and content), S = SYS.START.RenbeviaStart:
 *   S.GetJId()                                  raw     this connection's JId
 *   S.GetWebServicePort()                       raw     HTTP port of the SOAP services and downloads
 *   S.CheckCacheSystem()                        common
 *   S.GetCacheSystemParameters(JId)             common  CacheVersion, LIZENZNAME, LIZENZNUMMER (both empty:
 *                                                       no licence here), NUMBEROFMODALWINDOWS, VSSB; for any
 *                                                       JId, as CheckCacheSystem answers before a login
 *   S.CheckSSO(JId, requestHash)                common  SSO "1"/"0", TOKEN
 *   S.LoginUser(JId, user, password, "", sid)   common  ReturnCode 0, 1000000015, 1000000030, 1000000061,
 *   S.LoginUserViaSso(JId, hash)                        1000000063 (+SIGNEDINJID), 1000100029..32
 *   S.LogoutUser(JId, "")                       common
 *   S.GetPasswordPolicy(JId, user)              common  POLICYTEXT
 *   S.ChangePassword(JId, user, old, new)       common
 *   S.GetNameOfLoggedInUser(JId)                common  USERNAME
 *   S.GetCacheLoginParameters(JId)              common  MENUID, TOOLBOXID ("" when none)
 *   S.GetRenbeviaMenu(JId)                      pieces  "0" all, or "1", "", "0xHHHH#0xHHHH..." allowed modules
 *   S.GetCurrentGlobalMandatorInfo(JId)         pieces  [2] mandator [3] name [4] user [7] employee [8] timer
 *                                                       [9] employee choice [10] MID status [11] interval
 *   S.SetGlobalMandator(JId, number)            common  MANDATOR... details, address included ("0" closes)
 *   S.GetMandatorData(JId, number)              common  the same details, the global mandator stays; no login needed
 *   S.CheckIfTimerTicking(JId)                  pieces  [0] ticking [1] warning
 *   S.GetAndUpdateSumOfVoucherTowardsAccountantOffice(JId, number)
 *                                               pieces  "-1" none, or "0", "", saldo, currency, S/H, partner
 *   S.ChkInstallCode(), S.SetInstallCode(code, number, key), S.CheckLicense(JId)
 *                                               common  always refused: 1000000003, 1000000005, 1000000040
 *   S.PrgChk(JId, program, "")                  pieces  always "1", "not licensed"
 *   S.IsArchivLizenz()                          raw     always "0" (also an instance method)
 *   SYS.RECHTE.Basis.GetBenutzerRecht(JId, user, right)      common  RECHT
 *   Extras.Chat.GetNumberOfUnreadMessages(JId)               pieces  "0", "", count
 *   SYS.STRG.ManagerIntern.isEntwicklungsstand(), .isTestmachine(), .isReleaseCandiate()  raw "1"/"0"
 *   SYS.STRG.ManagerIntern.HotfixAusgabe()                   raw     JSON list of hot fixes
 *   SYS.STRG.ManagerIntern.ApplyOnlinePatch(JId, patch)      common  the server's patch version becomes patch, its
 *                                                       database version the release of the patch file that names
 *                                                       it (files/CurrentRenbeviaUpdate/Patches/ServerPatch<release>.txt)
 *   Allgemein.Ausgabe.duplexPAR(section, group, name)        raw     parameter value
 *   OM.Manager.GetEmailInfo(key, id), .PutEmailInfo(key, id, text)  raw
 * Classes for "new": SYS.START.RenbeviaStart (IsArchivLizenz), Auswertungen.OfficeManagerWebDav
 * (getServerList: list of "name#host#port"); the client's sys_close sends "close".
 */
namespace LegacyServer
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    internal class Session
    {
        public string JId;

        public User User;

        public string Sid;

        public string SsoLogin;

        public string SsoToken;
    }

    internal class RoutineServer
    {
        private const string StartClass = "SYS.START.RenbeviaStart.";

        private readonly Store store;

        private readonly int port;

        private readonly int webPort;

        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();

        private readonly Dictionary<string, Func<Session, string[], string>> routines;

        private readonly Dictionary<string, string[]> classes = new Dictionary<string, string[]>
        {
            ["SYS.START.RenbeviaStart"] = new[] { "IsArchivLizenz" },
            ["Auswertungen.OfficeManagerWebDav"] = new[] { "getServerList" },
        };

        private int lastJId = 1000;

        public RoutineServer(Store store, int port, int webPort)
        {
            this.store = store;
            this.port = port;
            this.webPort = webPort;
            this.routines = new Dictionary<string, Func<Session, string[], string>>
            {
                // raw: this connection's JId / the HTTP port of the SOAP services and downloads
                [StartClass + "GetJId"] = (s, a) => s.JId,
                [StartClass + "GetWebServicePort"] = (s, a) => this.webPort.ToString(CultureInfo.InvariantCulture),
                [StartClass + "CheckCacheSystem"] = (s, a) => Common(0, string.Empty, 0),
                [StartClass + "GetCacheSystemParameters"] = this.GetCacheSystemParameters,
                [StartClass + "CheckSSO"] = this.CheckSso,
                [StartClass + "LoginUser"] = this.LoginUser,
                [StartClass + "LoginUserViaSso"] = this.LoginUserViaSso,
                [StartClass + "LogoutUser"] = this.LogoutUser,
                [StartClass + "GetPasswordPolicy"] = (s, a) => this.WithSession(a, false, x => Common(0, string.Empty, 0, "POLICYTEXT", this.store.System.PasswordPolicy.Text)),
                [StartClass + "ChangePassword"] = this.ChangePassword,
                [StartClass + "GetNameOfLoggedInUser"] = (s, a) => this.WithSession(a, true, x => Common(0, string.Empty, 0, "USERNAME", x.User.Login)),
                [StartClass + "GetCacheLoginParameters"] = (s, a) => this.WithSession(a, true, x => Common(0, string.Empty, 0, "MENUID", x.User.MenuId ?? string.Empty, "TOOLBOXID", x.User.ToolboxId ?? string.Empty)),
                [StartClass + "GetRenbeviaMenu"] = this.GetRenbeviaMenu,
                [StartClass + "GetCurrentGlobalMandatorInfo"] = this.GetCurrentGlobalMandatorInfo,
                [StartClass + "SetGlobalMandator"] = this.SetGlobalMandator,
                [StartClass + "GetMandatorData"] = (s, a) => this.WithSession(a, false, x => this.MandatorDetails(Arg(a, 1))),
                [StartClass + "CheckIfTimerTicking"] = this.CheckIfTimerTicking,
                [StartClass + "GetAndUpdateSumOfVoucherTowardsAccountantOffice"] = this.GetSumOfVoucherTowardsAccountantOffice,

                // Licence and install code: this server holds no licence and accepts no code.
                [StartClass + "ChkInstallCode"] = (s, a) => Common(1, "Für diese Installation ist kein gültiger Installationscode hinterlegt.", 1000000003),
                [StartClass + "SetInstallCode"] = (s, a) => Common(1, "Der Installationscode wurde nicht angenommen.", 1000000005),
                [StartClass + "CheckLicense"] = (s, a) => this.WithSession(a, false, x => Common(1, "Es ist keine gültige Lizenz vorhanden.", 1000000040)),
                [StartClass + "PrgChk"] = (s, a) => Pieces("1", "Das Programm " + Arg(a, 1) + " ist nicht lizenziert."),
                [StartClass + "IsArchivLizenz"] = (s, a) => "0",

                ["SYS.RECHTE.Basis.GetBenutzerRecht"] = this.GetBenutzerRecht,
                ["Extras.Chat.GetNumberOfUnreadMessages"] = (s, a) => this.WithSession(a, true, x => Pieces("0", string.Empty, x.User.Messages.Count(m => !m.Read).ToString(CultureInfo.InvariantCulture)), true),
                ["SYS.STRG.ManagerIntern.isEntwicklungsstand"] = (s, a) => Flag(this.store.System.IsDevelopmentState),
                ["SYS.STRG.ManagerIntern.isTestmachine"] = (s, a) => Flag(this.store.System.IsTestMachine),
                ["SYS.STRG.ManagerIntern.isReleaseCandiate"] = (s, a) => Flag(this.store.System.IsReleaseCandidate),
                ["SYS.STRG.ManagerIntern.HotfixAusgabe"] = (s, a) => this.store.System.HotFixes.ToString(Formatting.None),
                ["Allgemein.Ausgabe.duplexPAR"] = (s, a) => this.store.System.Parameters.TryGetValue(Arg(a, 0) + "," + Arg(a, 1) + "," + Arg(a, 2), out var value) ? value : string.Empty,
                ["OM.Manager.GetEmailInfo"] = (s, a) => this.store.EmailInfo.TryGetValue(Arg(a, 0) + "|" + Arg(a, 1), out var text) ? text : string.Empty,
                ["OM.Manager.PutEmailInfo"] = this.PutEmailInfo,
                ["SYS.STRG.ManagerIntern.ApplyOnlinePatch"] = (s, a) => this.WithSession(a, true, x =>
                {
                    this.store.System.Parameters["CTRL,VERSION,PatchVersion"] = Arg(a, 1);
                    string patches = Path.Combine(this.store.FilesDirectory, "CurrentRenbeviaUpdate", "Patches");
                    string patchFile = Directory.Exists(patches)
                        ? Directory.GetFiles(patches, "ServerPatch*.txt").FirstOrDefault(f => File.ReadAllText(f).Trim() == Arg(a, 1))
                        : null;
                    if (patchFile != null)
                    {
                        this.store.System.Parameters["CTRL,VERSION,DbVersion"] = Path.GetFileNameWithoutExtension(patchFile).Substring("ServerPatch".Length);
                    }

                    this.store.SaveSystem();
                    return Common(0, string.Empty, 0);
                }),
            };
        }

        public void Start()
        {
            var listener = new TcpListener(IPAddress.Loopback, this.port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => this.Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>The session of a JId on which a user is logged in, else null (caller holds Store.Sync).</summary>
        public Session FindLoggedIn(string jid)
        {
            return jid != null && this.sessions.TryGetValue(jid, out var session) && session.User != null ? session : null;
        }

        public Session FindSession(string jid)
        {
            return jid != null && this.sessions.TryGetValue(jid, out var session) ? session : null;
        }

        private void Serve(TcpClient client)
        {
            Session session = null;
            var objects = new Dictionary<string, string>();
            try
            {
                using (client)
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, new UTF8Encoding(false));
                    var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n" };
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        var request = JObject.Parse(line);
                        if ((string)request["op"] == "disconnect")
                        {
                            break;
                        }

                        JObject answer;
                        try
                        {
                            lock (this.store.Sync)
                            {
                                answer = this.Handle(request, ref session, objects);
                            }
                        }
                        catch (Exception ex) when (!(ex is IOException))
                        {
                            answer = new JObject { ["ok"] = false, ["error"] = ex.Message };
                        }

                        writer.WriteLine(answer.ToString(Formatting.None));
                        writer.Flush();
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is JsonException || ex is ObjectDisposedException)
            {
            }
        }

        private JObject Handle(JObject request, ref Session session, Dictionary<string, string> objects)
        {
            string op = (string)request["op"];
            if (op == "connect")
            {
                if (session != null)
                {
                    throw new InvalidOperationException("Die Verbindung ist bereits hergestellt.");
                }

                string requestedNamespace = (string)request["namespace"];
                if (!string.Equals(requestedNamespace, this.store.System.Namespace, StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidOperationException("<NAMESPACE> Der Namensraum '" + requestedNamespace + "' ist nicht vorhanden.");
                }

                this.lastJId++;
                session = new Session { JId = this.lastJId.ToString(CultureInfo.InvariantCulture) };
                this.sessions[session.JId] = session;
                return new JObject { ["ok"] = true, ["jid"] = session.JId, ["serverVersion"] = this.store.System.ServerVersion };
            }

            if (session == null)
            {
                throw new InvalidOperationException("Keine Verbindung: zuerst connect senden.");
            }

            string[] args = request["args"]?.Select(x => (string)x ?? string.Empty).ToArray() ?? new string[0];
            switch (op)
            {
                case "call":
                    string routine = (string)request["routine"];
                    if (routine == null || !this.routines.TryGetValue(routine, out var body))
                    {
                        throw new InvalidOperationException("<NOROUTINE> " + routine);
                    }

                    return new JObject { ["ok"] = true, ["result"] = body(session, args) };
                case "new":
                    string className = (string)request["class"];
                    if (className == null || !this.classes.ContainsKey(className))
                    {
                        throw new InvalidOperationException("<CLASS DOES NOT EXIST> " + className);
                    }

                    string oref = (objects.Count == 0 ? 1 : objects.Keys.Max(int.Parse) + 1).ToString(CultureInfo.InvariantCulture);
                    objects[oref] = className;
                    return new JObject { ["ok"] = true, ["oref"] = oref };
                case "invoke":
                    string method = (string)request["method"];
                    if (!objects.TryGetValue((string)request["oref"] ?? string.Empty, out var instanceClass))
                    {
                        throw new InvalidOperationException("<INVALID OREF>");
                    }

                    if (!this.classes[instanceClass].Contains(method))
                    {
                        throw new InvalidOperationException("<METHOD DOES NOT EXIST> " + method + "," + instanceClass);
                    }

                    if (method == "getServerList")
                    {
                        var list = this.store.System.ServerList ?? new List<string> { "LegacyServer#127.0.0.1#" + this.port };
                        return new JObject { ["ok"] = true, ["list"] = new JArray(list) };
                    }

                    return new JObject { ["ok"] = true, ["result"] = this.routines[instanceClass + "." + method](session, args) };
                case "close":
                    objects.Remove((string)request["oref"] ?? string.Empty);
                    return new JObject { ["ok"] = true };
                default:
                    throw new InvalidOperationException("Unbekannte Operation '" + op + "'.");
            }
        }

        private string GetCacheSystemParameters(Session caller, string[] a)
        {
            // The stand-in holds no licence: licensee name and number stay empty.
            var system = this.store.System;
            return Common(0, string.Empty, 0,
                "CacheVersion", system.CacheVersion,
                "LIZENZNAME", string.Empty,
                "LIZENZNUMMER", string.Empty,
                "NUMBEROFMODALWINDOWS", system.NumberOfModalWindows.ToString(CultureInfo.InvariantCulture),
                "VSSB", Flag(system.Vssb));
        }

        /// <summary>CheckSSO(JId, MD5(sid + secret + JId)): SSO "1" and a one-time TOKEN for the user with that sid.</summary>
        private string CheckSso(Session caller, string[] a)
        {
            return this.WithSession(a, false, session =>
            {
                string secret = this.store.System.SsoSecret;
                var user = secret == null ? null : this.store.Users.Find(u => u.WindowsSid != null &&
                    string.Equals(Md5(u.WindowsSid + secret + session.JId), Arg(a, 1), StringComparison.OrdinalIgnoreCase));
                if (user == null)
                {
                    return Common(0, string.Empty, 0, "SSO", "0", "TOKEN", string.Empty);
                }

                session.SsoLogin = user.Login;
                session.SsoToken = Guid.NewGuid().ToString("N");
                return Common(0, string.Empty, 0, "SSO", "1", "TOKEN", session.SsoToken);
            });
        }

        /// <summary>LoginUser(JId, user, password, unused, windowsSid).</summary>
        private string LoginUser(Session caller, string[] a)
        {
            return this.WithSession(a, false, session =>
            {
                var user = this.store.FindUser(Arg(a, 1));
                if (user == null)
                {
                    return Common(1, "Der Benutzer '" + Arg(a, 1) + "' ist nicht bekannt.", 1000000030);
                }

                if (!string.Equals(user.Password, Arg(a, 2), StringComparison.Ordinal))
                {
                    return Common(1, "Benutzername oder Kennwort ist ungültig.", 1000000015);
                }

                return this.Login(session, user, Arg(a, 4));
            });
        }

        /// <summary>LoginUserViaSso(JId, MD5(sid + token + JId)) with the token of the preceding CheckSSO.</summary>
        private string LoginUserViaSso(Session caller, string[] a)
        {
            return this.WithSession(a, false, session =>
            {
                var user = session.SsoLogin == null ? null : this.store.FindUser(session.SsoLogin);
                string token = session.SsoToken;
                session.SsoLogin = null;
                session.SsoToken = null;
                if (user == null || user.WindowsSid == null ||
                    !string.Equals(Md5(user.WindowsSid + token + session.JId), Arg(a, 1), StringComparison.OrdinalIgnoreCase))
                {
                    return Common(1, "Die Anmeldung per Single Sign-on ist ungültig.", 1000000015);
                }

                return this.Login(session, user, user.WindowsSid);
            });
        }

        private string Login(Session session, User user, string sid)
        {
            long code = 0;
            string text = string.Empty;
            var policy = this.store.System.PasswordPolicy;
            if (policy.MaxAgeDays > 0)
            {
                int age = (DateTime.Today - user.PasswordChanged.Date).Days;
                if (age >= policy.MaxAgeDays)
                {
                    return Common(1, "Das Kennwort ist abgelaufen.", user.MayChangePassword ? 1000100031 : 1000100029);
                }

                if (age >= policy.MaxAgeDays - policy.WarningDays)
                {
                    code = user.MayChangePassword ? 1000100032 : 1000100030;
                    text = "Das Kennwort läuft in " + (policy.MaxAgeDays - age) + " Tagen ab.";
                }
            }

            var other = this.sessions.Values.FirstOrDefault(x => x != session && x.User == user);
            if (other != null)
            {
                if (!string.Equals(other.Sid ?? string.Empty, sid, StringComparison.OrdinalIgnoreCase))
                {
                    return Common(1, "Der Benutzer '" + user.Login + "' ist bereits an einem anderen Arbeitsplatz angemeldet (Kennung " + other.JId + "). Soll diese Anmeldung beendet werden?",
                        1000000063, "SIGNEDINJID", other.JId);
                }

                this.EndLogin(other);
                code = 1000000061;
                text = "Der Benutzer '" + user.Login + "' hatte in dieser Umgebung noch eine Sitzung (Kennung " + other.JId + "); sie wurde beendet.";
            }

            session.User = user;
            session.Sid = sid;
            return Common(0, text, code);
        }

        /// <summary>LogoutUser(JId, unused): ends the login on that JId (also a foreign one).</summary>
        private string LogoutUser(Session caller, string[] a)
        {
            return this.WithSession(a, false, session =>
            {
                this.EndLogin(session);
                return Common(0, string.Empty, 0);
            });
        }

        private void EndLogin(Session session)
        {
            session.User = null;
            session.Sid = null;
        }

        /// <summary>ChangePassword(JId, user, oldPassword, newPassword); no login needed (expired passwords).</summary>
        private string ChangePassword(Session caller, string[] a)
        {
            return this.WithSession(a, false, session =>
            {
                var user = this.store.FindUser(Arg(a, 1));
                string oldPassword = Arg(a, 2);
                string newPassword = Arg(a, 3);
                var policy = this.store.System.PasswordPolicy;
                string error = null;
                if (user == null)
                {
                    error = "Der Benutzer '" + Arg(a, 1) + "' ist nicht bekannt.";
                }
                else if (!string.Equals(user.Password, oldPassword, StringComparison.Ordinal))
                {
                    error = "Das bisherige Kennwort ist falsch.";
                }
                else if (newPassword.Length < policy.MinLength)
                {
                    error = "Das neue Kennwort muss mindestens " + policy.MinLength + " Zeichen lang sein.";
                }
                else if (newPassword.IndexOf('#') >= 0 || newPassword.IndexOf('\u0016') >= 0)
                {
                    error = "Das neue Kennwort enthält unzulässige Zeichen.";
                }
                else if (newPassword == oldPassword)
                {
                    error = "Das neue Kennwort muss sich vom bisherigen unterscheiden.";
                }

                if (error != null)
                {
                    return Common(1, error, 0);
                }

                user.Password = newPassword;
                user.PasswordChanged = DateTime.Today;
                this.store.SaveUsers();
                return Common(0, string.Empty, 0);
            });
        }

        /// <summary>GetRenbeviaMenu(JId): "0␖" unrestricted, or "1␖␖0x0D59#0x1A2B" the allowed module ids.</summary>
        private string GetRenbeviaMenu(Session caller, string[] a)
        {
            return this.WithSession(a, true, session =>
            {
                var allowed = session.User.AllowedMenuEntries;
                return allowed == null
                    ? Pieces("0", string.Empty)
                    : Pieces("1", string.Empty, string.Join("#", allowed.Select(x => "0x" + x.ToString("X4", CultureInfo.InvariantCulture))));
            }, true);
        }

        /// <summary>
        /// GetCurrentGlobalMandatorInfo(JId): ERC␖ERX␖[2] mandator␖[3] its name␖[4] user␖[5]␖[6]␖[7] employee␖
        /// [8] timer status␖[9] employee choice␖[10] MID status␖[11] protocol interval.
        /// </summary>
        private string GetCurrentGlobalMandatorInfo(Session caller, string[] a)
        {
            return this.WithSession(a, true, session =>
            {
                var user = session.User;
                var mandator = this.store.Mandators.Find(x => x.Number == user.GlobalMandator);
                return Pieces("0", string.Empty,
                    mandator == null ? "0" : mandator.Number.ToString(CultureInfo.InvariantCulture),
                    mandator?.Description ?? string.Empty,
                    user.Login,
                    string.Empty,
                    string.Empty,
                    user.EmployeeNumber,
                    user.TimerStatus,
                    user.EmployeeChoice,
                    user.MidStatus,
                    user.ProtocolInterval.ToString(CultureInfo.InvariantCulture));
            }, true);
        }

        /// <summary>SetGlobalMandator(JId, number): records the user's global mandator ("0" closes it) and returns its details.</summary>
        private string SetGlobalMandator(Session caller, string[] a)
        {
            return this.WithSession(a, true, session =>
            {
                if (Arg(a, 1) == "0")
                {
                    session.User.GlobalMandator = 0;
                    this.store.SaveUsers();
                    return Common(0, string.Empty, 0);
                }

                var mandator = this.store.FindMandator(Arg(a, 1));
                if (mandator != null)
                {
                    session.User.GlobalMandator = mandator.Number;
                    this.store.SaveUsers();
                }

                return this.MandatorDetails(Arg(a, 1));
            });
        }

        /// <summary>The details of the mandator with the number (common form), or the error that there is none.</summary>
        private string MandatorDetails(string number)
        {
            var mandator = this.store.FindMandator(number);
            if (mandator == null)
            {
                return Common(1, "Der Mandant " + number + " ist nicht vorhanden.", 0);
            }

            return Common(0, string.Empty, 0,
                "MANDATORNUMBER", mandator.Number.ToString(CultureInfo.InvariantCulture),
                "MANDATORDESCRIPTION", mandator.Description,
                "MANDATORTYPDESCRIPTION", mandator.TypeDescription,
                "MANDATORSTREET", mandator.Street,
                "MANDATORPOSTALCODE", mandator.PostalCode,
                "MANDATORCITY", mandator.City,
                "BUSINESSYEARSTARTMONTH", mandator.BusinessYearStartMonth.ToString(CultureInfo.InvariantCulture),
                "BUSINESSYEARENDMONTH", mandator.BusinessYearEndMonth.ToString(CultureInfo.InvariantCulture),
                "MAXPERSONALACCOUNTNUMBER", mandator.MaxPersonalAccountNumber.ToString(CultureInfo.InvariantCulture),
                "STANDARDCHARTOFACCOUNTS", mandator.StandardChartOfAccounts.ToString(CultureInfo.InvariantCulture),
                "BASECURRENCYCODE", mandator.BaseCurrencyCode,
                "ISWRITEPROTECTEDMANDATOR", Flag(mandator.IsWriteProtected));
        }

        /// <summary>CheckIfTimerTicking(JId): "1␖warning" while the user's time recording runs, else "0␖".</summary>
        private string CheckIfTimerTicking(Session caller, string[] a)
        {
            return this.WithSession(a, true, session =>
            {
                long mandator = session.User.TimerRunningForMandator;
                return mandator == 0
                    ? Pieces("0", string.Empty)
                    : Pieces("1", "Die Zeiterfassung für Mandant " + mandator + " läuft noch. Bitte beenden Sie diese zuerst.");
            }, true);
        }

        /// <summary>
        /// GetAndUpdateSumOfVoucherTowardsAccountantOffice(JId, mandator): "-1␖" without accounting office,
        /// else "0␖␖saldo␖currency␖S|H␖partner" summed over the open vouchers.
        /// </summary>
        private string GetSumOfVoucherTowardsAccountantOffice(Session caller, string[] a)
        {
            return this.WithSession(a, true, session =>
            {
                var mandator = this.store.FindMandator(Arg(a, 1));
                if (mandator == null)
                {
                    return Pieces("1", "Der Mandant " + Arg(a, 1) + " ist nicht vorhanden.");
                }

                var office = mandator.AccountantOffice;
                if (office == null)
                {
                    return Pieces("-1", string.Empty);
                }

                decimal saldo = office.OpenVouchers.Sum();
                return Pieces("0", string.Empty,
                    Math.Abs(saldo).ToString("N2", CultureInfo.GetCultureInfo("de-DE")),
                    office.Currency,
                    saldo > 0 ? "S" : saldo < 0 ? "H" : string.Empty,
                    office.PartnerCode);
            }, true);
        }

        /// <summary>GetBenutzerRecht(JId, userName, right) → RECHT (0 = none).</summary>
        private string GetBenutzerRecht(Session caller, string[] a)
        {
            return this.WithSession(a, true, session =>
            {
                var user = this.store.FindUser(Arg(a, 1));
                if (user == null)
                {
                    return Common(1, "Der Benutzer '" + Arg(a, 1) + "' ist nicht bekannt.", 0);
                }

                user.Rights.TryGetValue(Arg(a, 2), out int right);
                return Common(0, string.Empty, 0, "RECHT", right.ToString(CultureInfo.InvariantCulture));
            });
        }

        /// <summary>PutEmailInfo(key, id, text): stores the text that GetEmailInfo(key, id) returns.</summary>
        private string PutEmailInfo(Session caller, string[] a)
        {
            this.store.EmailInfo[Arg(a, 0) + "|" + Arg(a, 1)] = Arg(a, 2);
            this.store.SaveEmailInfo();
            return string.Empty;
        }

        /// <summary>Runs body with the session of the JId in a[0], or answers the JId error in the routine's result form.</summary>
        private string WithSession(string[] a, bool loginRequired, Func<Session, string> body, bool piecesForm = false)
        {
            string jid = Arg(a, 0);
            var session = this.FindSession(jid);
            string error = session == null
                ? "Die Prozesskennung '" + jid + "' ist unbekannt."
                : loginRequired && session.User == null ? "Unter der Prozesskennung '" + jid + "' ist kein Benutzer angemeldet." : null;
            if (error == null)
            {
                return body(session);
            }

            // ERC 2 in the pieces form: GetRenbeviaMenu reserves ERC 1 for "restricted".
            return piecesForm ? Pieces("2", error) : Common(1, error, 0);
        }

        private static string Arg(string[] a, int index)
        {
            return index < a.Length ? a[index] : string.Empty;
        }

        private static string Flag(bool value)
        {
            return value ? "1" : "0";
        }

        private static string Pieces(params string[] pieces)
        {
            return string.Join("\u0016", pieces);
        }

        private static string Common(int errorCode, string errorText, long returnCode, params string[] fields)
        {
            var result = new JObject { ["ErrorCode"] = errorCode, ["ErrorText"] = errorText, ["ReturnCode"] = returnCode };
            for (int i = 0; i + 1 < fields.Length; i += 2)
            {
                result[fields[i]] = fields[i + 1] ?? string.Empty;
            }

            return result.ToString(Formatting.None);
        }

        private static string Md5(string input)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(x => x.ToString("X2", CultureInfo.InvariantCulture)));
            }
        }
    }
}
