/*
 * Stand-in for the database server's data: the state the LegacyServer works on, kept as JSON files
 * in the data folder (system.json, users.json, mandators.json, menus.json, emailinfo.json) and
 * files/ for downloads. A missing file is created with the small default state below.
 */
namespace LegacyServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    internal class SystemState
    {
        public string Namespace = "RENBEVIA";

        public string ServerVersion = "224.50.170.221";

        public string CacheVersion = "IRIS (LegacyServer stand-in) 2024.1";

        public int NumberOfModalWindows = 2;

        public bool Vssb;

        public bool IsDevelopmentState;

        public bool IsTestMachine;

        public bool IsReleaseCandidate;

        /// <summary>duplexPAR values, key "section,group,name".</summary>
        public Dictionary<string, string> Parameters = new Dictionary<string, string> { ["CTRL,UPDATE,AutoDownloadUpdate"] = "0", ["CTRL,VERSION,DbVersion"] = "202601" };

        /// <summary>Installed hot fixes as HotfixAusgabe returns them (HotFixId, BuildIdGui, Version, PatchVersion, Information).</summary>
        public JArray HotFixes = new JArray();

        public PasswordPolicy PasswordPolicy = new PasswordPolicy();

        /// <summary>Secret of the SSO request token; null switches SSO off.</summary>
        public string SsoSecret;

        /// <summary>getServerList entries ("name#host#port"); null lists this server.</summary>
        public List<string> ServerList;
    }

    internal class PasswordPolicy
    {
        public string Text = "Das Kennwort muss mindestens 6 Zeichen lang sein, darf die Zeichen # und Chr(22) nicht enthalten und muss sich vom bisherigen Kennwort unterscheiden. Es ist 90 Tage gültig.";

        public int MinLength = 6;

        /// <summary>Days a password is valid; 0 = forever.</summary>
        public int MaxAgeDays = 90;

        /// <summary>Days before expiry from which the login warns.</summary>
        public int WarningDays = 10;
    }

    internal class User
    {
        public string Login;

        public string Password;

        public DateTime PasswordChanged = DateTime.Today;

        /// <summary>True: an expired/expiring password offers the change (1000100031/32), else 1000100029/30.</summary>
        public bool MayChangePassword = true;

        /// <summary>Windows SID for SSO; null = no SSO for this user.</summary>
        public string WindowsSid;

        /// <summary>Menu entries (module ids) the user may use; null = no restriction.</summary>
        public List<int> AllowedMenuEntries;

        public string MenuId;

        public string ToolboxId;

        public long GlobalMandator;

        public string EmployeeNumber = string.Empty;

        /// <summary>Timer module status for the global mandator ("0" off, "2" start the timer).</summary>
        public string TimerStatus = "0";

        public string EmployeeChoice = "1";

        /// <summary>Employee information module status ("0" off, "2" show).</summary>
        public string MidStatus = "0";

        public int ProtocolInterval = 5;

        /// <summary>Mandator whose time recording runs; 0 = none.</summary>
        public long TimerRunningForMandator;

        public Dictionary<string, int> Rights = new Dictionary<string, int>();

        public List<ChatMessage> Messages = new List<ChatMessage>();
    }

    internal class ChatMessage
    {
        public string From;

        public string Text;

        public bool Read;
    }

    internal class Mandator
    {
        public long Number;

        public string Description;

        public string TypeDescription;

        /// <summary>Address: street and house number, postal code, city.</summary>
        public string Street;

        public string PostalCode;

        public string City;

        public int BusinessYearStartMonth = 1;

        public int BusinessYearEndMonth = 12;

        public long MaxPersonalAccountNumber = 69999;

        public int StandardChartOfAccounts = 3;

        public string BaseCurrencyCode = "EUR";

        public bool IsWriteProtected;

        /// <summary>Open items toward the accounting office; null = the mandator has none.</summary>
        public AccountantOffice AccountantOffice;
    }

    internal class AccountantOffice
    {
        public string PartnerCode;

        public string Currency = "EUR";

        /// <summary>Open vouchers, positive = debit (S), negative = credit (H).</summary>
        public List<decimal> OpenVouchers = new List<decimal>();
    }

    /// <summary>
    /// A stored XML element of a menu or toolbox state, kept as the client sent it (names and
    /// namespaces included) so that it goes back in the form the client's serializer expects.
    /// </summary>
    internal class StoredElement
    {
        public string Name;

        public string Ns;

        public string Text;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Nil;

        public List<StoredElement> Children;
    }

    internal class MenuStore
    {
        public int NextId = 1;

        public Dictionary<string, List<StoredElement>> Menus = new Dictionary<string, List<StoredElement>>();

        public Dictionary<string, List<StoredElement>> Toolboxes = new Dictionary<string, List<StoredElement>>();
    }

    /// <summary>
    /// Loads and saves the state files; all access is serialized through <see cref="Sync"/>.
    /// </summary>
    internal class Store
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            NullValueHandling = NullValueHandling.Ignore,
        };

        private readonly string dataDirectory;

        public Store(string dataDirectory)
        {
            this.dataDirectory = dataDirectory;
            Directory.CreateDirectory(dataDirectory);
            Directory.CreateDirectory(this.FilesDirectory);
            this.System = this.Load("system.json", () => new SystemState());
            this.Users = this.Load("users.json", CreateDefaultUsers);
            this.Mandators = this.Load("mandators.json", CreateDefaultMandators);
            this.MenuStates = this.Load("menus.json", () => new MenuStore());
            this.EmailInfo = this.Load("emailinfo.json", () => new Dictionary<string, string>());
        }

        public object Sync { get; } = new object();

        public string FilesDirectory
        {
            get { return Path.Combine(this.dataDirectory, "files"); }
        }

        public SystemState System { get; }

        public List<User> Users { get; }

        public List<Mandator> Mandators { get; }

        public MenuStore MenuStates { get; }

        public Dictionary<string, string> EmailInfo { get; }

        public User FindUser(string login)
        {
            return this.Users.Find(x => string.Equals(x.Login, login, StringComparison.OrdinalIgnoreCase));
        }

        public Mandator FindMandator(string number)
        {
            return long.TryParse(number, out var value) ? this.Mandators.Find(x => x.Number == value) : null;
        }

        public void SaveUsers()
        {
            this.Save("users.json", this.Users);
        }

        public void SaveMenuStates()
        {
            this.Save("menus.json", this.MenuStates);
        }

        public void SaveEmailInfo()
        {
            this.Save("emailinfo.json", this.EmailInfo);
        }

        public void SaveSystem()
        {
            this.Save("system.json", this.System);
        }

        private T Load<T>(string fileName, Func<T> createDefault)
        {
            string path = Path.Combine(this.dataDirectory, fileName);
            if (File.Exists(path))
            {
                return JsonConvert.DeserializeObject<T>(File.ReadAllText(path), Settings);
            }

            T value = createDefault();
            this.Save(fileName, value);
            return value;
        }

        private void Save(string fileName, object value)
        {
            string path = Path.Combine(this.dataDirectory, fileName);
            File.WriteAllText(path + ".tmp", JsonConvert.SerializeObject(value, Settings));
            File.Copy(path + ".tmp", path, true);
            File.Delete(path + ".tmp");
        }

        private static List<User> CreateDefaultUsers()
        {
            return new List<User>
            {
                new User
                {
                    Login = "Administrator",
                    Password = "Admin123",
                    EmployeeNumber = "1",
                    GlobalMandator = 10001,
                    Rights = new Dictionary<string, int> { ["BENACHRICHTUNGSCENTER"] = 1 },
                    Messages = new List<ChatMessage> { new ChatMessage { From = "Benutzer", Text = "Bitte Mandant 10002 prüfen." } },
                },
                new User
                {
                    Login = "Benutzer",
                    Password = "Benutzer123",
                    EmployeeNumber = "2",
                    Rights = new Dictionary<string, int> { ["BENACHRICHTUNGSCENTER"] = 0 },
                },
            };
        }

        private static List<Mandator> CreateDefaultMandators()
        {
            return new List<Mandator>
            {
                new Mandator
                {
                    Number = 10001,
                    Description = "Mustermann GmbH",
                    TypeDescription = "Kapitalgesellschaft",
                    Street = "Musterstraße 1",
                    PostalCode = "10115",
                    City = "Berlin",
                    AccountantOffice = new AccountantOffice { PartnerCode = "K4711", OpenVouchers = new List<decimal> { 1190.00m, 238.00m, -500.00m } },
                },
                new Mandator
                {
                    Number = 10002,
                    Description = "Beispiel & Söhne OHG",
                    TypeDescription = "Personengesellschaft",
                    Street = "Beispielweg 12",
                    PostalCode = "80331",
                    City = "München",
                    BusinessYearStartMonth = 7,
                    BusinessYearEndMonth = 6,
                    StandardChartOfAccounts = 4,
                },
                new Mandator
                {
                    Number = 10003,
                    Description = "Altbestand Muster e.K.",
                    TypeDescription = "Einzelunternehmen",
                    Street = "Am Altmarkt 3",
                    PostalCode = "01067",
                    City = "Dresden",
                    IsWriteProtected = true,
                },
            };
        }
    }
}
