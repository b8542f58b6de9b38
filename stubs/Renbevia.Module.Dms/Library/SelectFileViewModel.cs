// Stand-in for the DMS module's file selection: the folders of the store (DmsStore) below the preselected ones, the
// files of the chosen folder that fit the selection type, and the file (or, for FBQTG_Folder, folder) chosen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Renbevia.Core;
using Renbevia.Dms.Core;
using Renbevia.ModuleBase;
using Renbevia.Module.Dms;

namespace Renbevia.Dms.Library
{
    public class SelectFileViewModel : ViewModelBase
    {
        private static readonly Dictionary<SelectFileType, string[]> Endings = new Dictionary<SelectFileType, string[]>
        {
            [SelectFileType.Template] = new[] { ".doc", ".docx", ".dot", ".dotx", ".txt", ".htm", ".html" },
            [SelectFileType.XBRLTemplate] = new[] { ".xml", ".xbrl" },
            [SelectFileType.MailSaved] = new[] { ".msg", ".eml" },
        };

        private readonly DmsStore store = new DmsStore();
        private readonly SelectFileType selectFileType;
        private DmsLongPath selectedFolder;
        private List<DmsFileModel> files = new List<DmsFileModel>();
        private DmsFileModel selectedItem;
        private ICommand selectCommandValue;

        public SelectFileViewModel(object generatingViewModel, SelectFileType? selectFileType, string moduleKey, List<IDmsLongPath> preSelectedFolders, DmsFileId preSelectedFile)
            : base(generatingViewModel)
        {
            this.selectFileType = selectFileType ?? SelectFileType.File;
            this.ModuleKey = moduleKey;
            this.Folders = this.store.GetFolders(preSelectedFolders);
            var preSelected = preSelectedFile == null || this.store.FindFile(preSelectedFile) == null ? null : this.store.GetModel(preSelectedFile);
            this.SelectedFolder = this.Folders.FirstOrDefault(folder => folder.Equals(preSelected?.LongPath)) ?? this.Folders.FirstOrDefault();
            this.SelectedItem = this.Files.FirstOrDefault(file => file.FileId.Equals(preSelected?.FileId));
        }

        public string ModuleKey { get; }

        public bool IsFolderSelection => this.selectFileType == SelectFileType.FBQTG_Folder;

        public List<DmsLongPath> Folders { get; }

        public DmsLongPath SelectedFolder
        {
            get { return this.selectedFolder; }
            set
            {
                this.SetProperty(ref this.selectedFolder, value);
                this.Files = value == null || this.IsFolderSelection
                    ? new List<DmsFileModel>()
                    : this.store.GetFiles(value).Where(this.Fits).ToList();
            }
        }

        public List<DmsFileModel> Files
        {
            get { return this.files; }
            private set { this.SetProperty(ref this.files, value); }
        }

        public DmsFileModel SelectedItem
        {
            get { return this.selectedItem; }
            set { this.SetProperty(ref this.selectedItem, value); }
        }

        /// <summary>
        /// The choice; null until the user confirms one.
        /// </summary>
        public DmsFileModel SelectedFile { get; private set; }

        public ICommand SelectCommand => this.selectCommandValue ?? (this.selectCommandValue = new RelayCommand(param => this.Select(), "SelectCommand"));

        private void Select()
        {
            this.SelectedFile = this.IsFolderSelection && this.SelectedFolder != null
                ? new DmsFileModel(this.SelectedFolder, new DmsFileId(string.Empty))
                : this.SelectedItem;
        }

        private bool Fits(DmsFileModel file)
        {
            return !Endings.TryGetValue(this.selectFileType, out var endings)
                || endings.Contains(file.Get(DmsPropertyTypes.ENDING).Value, StringComparer.OrdinalIgnoreCase);
        }
    }
}
