/*
 * Stand-in for the document server (DMS): a local folder is the store. The setting (Winner value) DmsStandInRoot
 * names it, else %LOCALAPPDATA%\Renbevia\Dms. A long path "OM#Textbausteine#Benutzer" is the folder
 * OM\Textbausteine\Benutzer below the root; a file of the server is a file in such a folder named
 * "<id, 10 digits>_<name>.<ending>" (e.g. 0000004711_Rechnung.docx). The store keeps beside the folders, in .dms\:
 * properties\<id>.json, the file's properties (name -> text, e.g. DMS_BODY), and locks\<id>.json, the WebDAV lock
 * (owner, path). The Winner value DmsStandInWebDav = "1" switches WebDAV on: files are then opened in place under a
 * lock that lasts while a program holds the file open; without WebDAV they are downloaded to a local path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Renbevia.Core;
using Renbevia.Dms;
using Renbevia.Dms.Core;
using Renbevia.ModuleBase;
using Renbevia.ModuleBase.Resources;
using Renbevia.Win32;

namespace Renbevia.Module.Dms
{
    public class DmsStore
    {
        public const string RootSetting = "DmsStandInRoot";

        public const string WebDavSetting = "DmsStandInWebDav";

        private const int IdLength = 10;

        public DmsStore()
        {
            var root = RegistryAccess.GetWinnerValue(RootSetting);
            this.Root = string.IsNullOrEmpty(root)
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Renbevia", "Dms")
                : root;
        }

        public string Root { get; }

        private string MetaFolder => Path.Combine(this.Root, ".dms");

        public static bool IsWebDavActive()
        {
            return RegistryAccess.GetWinnerValue(WebDavSetting) == "1";
        }

        public string FolderOf(IDmsLongPath longPath)
        {
            return Path.Combine(new[] { this.Root }.Concat(longPath.Value.Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries)).ToArray());
        }

        /// <summary>
        /// The folders of the store below (and including) the given ones; all folders when none are given.
        /// </summary>
        public List<DmsLongPath> GetFolders(IEnumerable<IDmsLongPath> topFolders)
        {
            var tops = topFolders?.Select(this.FolderOf).Where(Directory.Exists).ToList();
            if (tops == null || tops.Count == 0)
            {
                tops = Directory.Exists(this.Root) ? Directory.GetDirectories(this.Root).Where(folder => folder != this.MetaFolder).ToList() : new List<string>();
            }

            return tops.SelectMany(top => new[] { top }.Concat(Directory.GetDirectories(top, "*", SearchOption.AllDirectories)))
                .Distinct()
                .Select(folder => new DmsLongPath(folder.Substring(this.Root.Length).Trim(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '#')))
                .ToList();
        }

        public List<DmsFileModel> GetFiles(IDmsLongPath longPath)
        {
            var folder = this.FolderOf(longPath);
            if (!Directory.Exists(folder))
            {
                throw new DmsFileNotFoundException(ExceptionTexts.IllegalFolderReference);
            }

            return Directory.GetFiles(folder).Select(this.ToModel).Where(model => model != null).ToList();
        }

        /// <summary>
        /// The file of the id; null when the store holds none.
        /// </summary>
        public string FindFile(IDmsFileId fileId)
        {
            var prefix = NormalizeId(fileId.Value) + "_";
            return Directory.Exists(this.Root)
                ? Directory.GetFiles(this.Root, prefix + "*", SearchOption.AllDirectories).FirstOrDefault(file => !file.StartsWith(this.MetaFolder))
                : null;
        }

        public string GetFile(IDmsFileId fileId)
        {
            return this.FindFile(fileId) ?? throw new DmsFileNotFoundException(string.Format(Texts.FileDoesNotExist, fileId.Value));
        }

        public DmsFileModel GetModel(IDmsFileId fileId)
        {
            return this.ToModel(this.GetFile(fileId));
        }

        public Dictionary<string, string> GetProperties(IDmsFileId fileId)
        {
            var file = this.PropertiesFile(fileId);
            return File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
        }

        public void SaveProperties(IDmsFileId fileId, Dictionary<string, string> properties)
        {
            var file = this.PropertiesFile(fileId);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(properties, Formatting.Indented));
        }

        /// <summary>
        /// The locks of files that a program still holds open; the others are released.
        /// </summary>
        public List<WebDavLock> GetLocks()
        {
            var folder = Path.Combine(this.MetaFolder, "locks");
            var locks = new List<WebDavLock>();
            foreach (var file in Directory.Exists(folder) ? Directory.GetFiles(folder, "*.json") : new string[0])
            {
                var fileLock = JsonConvert.DeserializeObject<WebDavLock>(File.ReadAllText(file));
                if (IsHeldOpen(fileLock.Path))
                {
                    locks.Add(fileLock);
                }
                else
                {
                    File.Delete(file);
                }
            }

            return locks;
        }

        public WebDavLock GetLock(IDmsFileId fileId)
        {
            var path = this.FindFile(fileId);
            return this.GetLocks().FirstOrDefault(fileLock => fileLock.Path == path);
        }

        public void Lock(IDmsFileId fileId, string owner)
        {
            var file = Path.Combine(this.MetaFolder, "locks", NormalizeId(fileId.Value) + ".json");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(new WebDavLock(owner, this.GetFile(fileId))));
        }

        /// <summary>
        /// The lock owner for the user of the view model's context: the user's name and the JId with '=' written as '\'.
        /// </summary>
        public static string OwnerOf(object viewModel)
        {
            var legacyContext = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(viewModel).LegacyContext;
            return legacyContext.RenbeviaUserName + " (" + (legacyContext.JId ?? string.Empty).Replace("=", "\\") + ")";
        }

        private static bool IsHeldOpen(string path)
        {
            try
            {
                using (File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    return false;
                }
            }
            catch (IOException)
            {
                return File.Exists(path);
            }
        }

        private static string NormalizeId(string id)
        {
            return long.TryParse(id, out var number) ? number.ToString("D" + IdLength) : id;
        }

        private string PropertiesFile(IDmsFileId fileId)
        {
            return Path.Combine(this.MetaFolder, "properties", NormalizeId(fileId.Value) + ".json");
        }

        private DmsFileModel ToModel(string file)
        {
            var fileName = Path.GetFileName(file);
            if (fileName.Length <= IdLength + 1 || fileName[IdLength] != '_' || !fileName.Take(IdLength).All(char.IsDigit))
            {
                return null;
            }

            var folder = Path.GetDirectoryName(file).Substring(this.Root.Length).Trim(Path.DirectorySeparatorChar);
            var id = new DmsFileId(fileName.Substring(0, IdLength));
            var model = new DmsFileModel(new DmsLongPath(folder.Replace(Path.DirectorySeparatorChar, '#')), id);
            model.Set(DmsPropertyTypes.IDX, id.Value);
            model.Set(DmsPropertyTypes.NAME, Path.GetFileNameWithoutExtension(fileName.Substring(IdLength + 1)));
            model.Set(DmsPropertyTypes.ENDING, Path.GetExtension(fileName));
            this.GetProperties(id).TryGetValue(DmsPropertyTypes.DMS_BODY.ToString(), out var body);
            model.Set(DmsPropertyTypes.DMS_BODY, body);
            return model;
        }
    }
}
