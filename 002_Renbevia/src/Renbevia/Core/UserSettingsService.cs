using System;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Renbevia.Core
{
    /// <summary>
    /// Keeps the user settings as JSON, one file per context
    /// (%APPDATA%\Renbevia\UserSettings\{context}.json) holding an object of key and value.
    /// </summary>
    public class UserSettingsService : IUserSettingsService
    {
        private const string DefaultContext = "Allgemein";
        private static readonly object FileLock = new object();

        public UserSettingsService()
            : this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Renbevia", "UserSettings"))
        {
        }

        public UserSettingsService(string settingsFolder)
        {
            this.SettingsFolder = settingsFolder;
        }

        public string SettingsFolder { get; }

        public T GetUserSettings<T>(object callingObject, string key, string context)
        {
            lock (FileLock)
            {
                var token = this.Load(context)[key];
                return token == null || token.Type == JTokenType.Null ? default(T) : token.ToObject<T>();
            }
        }

        public void SetUserSettings<T>(object callingObject, string key, T value, string context)
        {
            lock (FileLock)
            {
                var settings = this.Load(context);
                settings[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);

                Directory.CreateDirectory(this.SettingsFolder);
                var file = this.GetFile(context);
                var temporaryFile = file + ".tmp";
                File.WriteAllText(temporaryFile, settings.ToString(Formatting.Indented), Encoding.UTF8);
                if (File.Exists(file))
                {
                    File.Delete(file);
                }

                File.Move(temporaryFile, file);
            }
        }

        private JObject Load(string context)
        {
            var file = this.GetFile(context);
            if (!File.Exists(file))
            {
                return new JObject();
            }

            try
            {
                return JObject.Parse(File.ReadAllText(file, Encoding.UTF8));
            }
            catch (JsonReaderException)
            {
                // A damaged file counts as empty and is overwritten by the next setting.
                return new JObject();
            }
        }

        private string GetFile(string context)
        {
            var invalid = Path.GetInvalidFileNameChars();
            var name = new string((string.IsNullOrEmpty(context) ? DefaultContext : context).Select(c => invalid.Contains(c) ? '_' : c).ToArray());
            return Path.Combine(this.SettingsFolder, name + ".json");
        }
    }
}
