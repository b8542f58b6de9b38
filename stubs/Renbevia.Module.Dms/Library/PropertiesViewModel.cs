// Stand-in for the DMS module's file properties: what the store (DmsStore) knows of the chosen file, its lock and its
// properties, which the user may change and save unless the view is read-only.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Renbevia.Core;
using Renbevia.Dms.Core;
using Renbevia.Module.Dms;

namespace Renbevia.Dms.Library
{
    public class PropertiesViewModel : ViewModelBase
    {
        private readonly DmsStore store = new DmsStore();
        private DmsFileModel selectedFile;
        private int selectedTabIndex;
        private string details;
        private ObservableCollection<PropertyEntry> properties;
        private ICommand saveCommandValue;

        public PropertiesViewModel(object generatingViewModel, List<DmsFileModel> files, int selectedIndex, bool isPreviewActive, bool isModal, string moduleKey, bool isReadOnly)
            : base(generatingViewModel)
        {
            this.Files = files;
            this.IsPreviewActive = isPreviewActive;
            this.IsModal = isModal;
            this.ModuleKey = moduleKey;
            this.IsReadOnly = isReadOnly;
            this.SelectedFile = files.ElementAtOrDefault(selectedIndex) ?? files.FirstOrDefault();
        }

        public List<DmsFileModel> Files { get; }

        public bool IsPreviewActive { get; }

        public bool IsModal { get; }

        public string ModuleKey { get; }

        public bool IsReadOnly { get; }

        public int SelectedTabIndex
        {
            get { return this.selectedTabIndex; }
            set { this.SetProperty(ref this.selectedTabIndex, value); }
        }

        public DmsFileModel SelectedFile
        {
            get { return this.selectedFile; }
            set
            {
                this.SetProperty(ref this.selectedFile, value);
                this.Load();
            }
        }

        /// <summary>
        /// Name, folder, id, size, date and lock of the selected file.
        /// </summary>
        public string Details
        {
            get { return this.details; }
            private set { this.SetProperty(ref this.details, value); }
        }

        public ObservableCollection<PropertyEntry> Properties
        {
            get { return this.properties; }
            private set { this.SetProperty(ref this.properties, value); }
        }

        public ICommand SaveCommand => this.saveCommandValue ?? (this.saveCommandValue = new RelayCommand(param => this.Save(), param => !this.IsReadOnly && this.SelectedFile != null, "SaveCommand"));

        private void Load()
        {
            var path = this.SelectedFile == null ? null : this.store.FindFile(this.SelectedFile.FileId);
            if (path == null)
            {
                this.Details = string.Empty;
                this.Properties = new ObservableCollection<PropertyEntry>();
                return;
            }

            var model = this.store.GetModel(this.SelectedFile.FileId);
            var info = new FileInfo(path);
            this.Details = "Name: " + model.NameWithFileType + "\nOrdner: " + model.LongPath.Value.Replace('#', '\\') + "\nId: " + model.FileId.Value
                           + "\nGröße: " + info.Length + " Bytes\nGeändert: " + info.LastWriteTime
                           + "\nGesperrt von: " + (this.store.GetLock(model.FileId)?.Owner ?? "-")
                           + (this.IsPreviewActive ? "\n\n" + model.Get(DmsPropertyTypes.DMS_BODY).Value : string.Empty);
            this.Properties = new ObservableCollection<PropertyEntry>(
                this.store.GetProperties(model.FileId).Select(property => new PropertyEntry { Name = property.Key, Value = property.Value }));
        }

        private void Save()
        {
            this.store.SaveProperties(
                this.SelectedFile.FileId,
                this.Properties.Where(property => !string.IsNullOrEmpty(property.Name)).GroupBy(property => property.Name).ToDictionary(group => group.Key, group => group.Last().Value));
            this.Load();
        }

        public class PropertyEntry
        {
            public string Name { get; set; }

            public string Value { get; set; }
        }
    }
}
