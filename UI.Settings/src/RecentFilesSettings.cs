using Newtonsoft.Json;
using GARSALIA.Core;
using Prism.Commands;
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Input;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Injection;
using UI.Localization;
using UI.Settings.Base;

namespace UI.Settings
{
    

    /// <summary>
    /// Holds the most recent job and import files, newest first, with each list capped at
    /// MaxNumberOfRecentFiles.
    /// </summary>
    public class RecentFilesSettings : OverwriteSettingsProfile<RecentFilesSettings>
    {
        const int MaxNumberOfRecentFiles = 20;

        public RecentFilesSettings()
        {
            RecentJobFiles = new SafeObservableCollection<FileInfo> { NeverOnUiThread = false };
            RecentImportFiles = new SafeObservableCollection<FileInfo> { NeverOnUiThread = false };
        }
        


        /// <summary>
        /// This is a Json.Net thing, if we reference a command that doesn't exist in the DLL this class is in it will fail out
        /// to get around that we use a different property for the backing member and do a null check when getting it.
        /// </summary>
        [NonSerialized]
        private ICommand _openThisFile;

        public SafeObservableCollection<FileInfo> RecentJobFiles { get; private set; }
        [JsonIgnore()]
        public bool HasRecentJobFiles => RecentJobFiles.Any();
        SafeObservableCollection<FileInfo> _recentImportFiles;
        public SafeObservableCollection<FileInfo> RecentImportFiles
        {
            get { return _recentImportFiles; }
            private set { _recentImportFiles = value; }
        }
        [JsonIgnore()]
        public bool HasRecentImportFiles => RecentImportFiles.Any();

        /// <summary>
        /// This is a Json.Net thing, if we reference a command that doesn't exist in the DLL this class is in it will fail out
        /// to get around that we use a different property for the backing member and do a null check when getting it.
        /// </summary>
        [JsonIgnore]
        public ICommand OpenThisFile => _openThisFile ?? (_openThisFile = new DelegateCommand<FileInfo>((file) =>
{
    // A missing file is removed from both lists and the change is saved, so the stale entry does
    // not show up again.
    if (!File.Exists(file?.Path))
    {
                    IoC.Current.Container.GetInstance<IGarsaliaMessageBoxService>().ShowError(Strings.File_Not_Found, Strings.Recent_file_not_found_, string.Format(Strings.The_File__0__could_not_be_found_, file?.Path ?? Strings.no_file_path));
        if (RecentJobFiles.Contains(file))
        {
            RecentJobFiles.Remove(file);
        }
        if (file.FileType == FileTypes.CadImport || file.FileType == FileTypes.TextImport)
        {
            RecentImportFiles.Remove(file);
        }
        RecentFilesSettings.Save();
        return;
    }
    var loader = IoC.Current.Container.GetInstance<IManageProjectFiles>();
    // Import file types are routed to the importer; every other type is opened as a project.
    if (file.FileType == FileTypes.CadImport || file.FileType == FileTypes.TextImport)
    {
        loader.ImportFiles(file.Path.Yield());
        return;
    }
    loader.PromptToLoadProject(file.Path);

} ));

        public async Task AddToListOfRecentFiles(FileInfo fileInfo)
        {
            await AddtoList(RecentJobFiles, fileInfo);
            RaisePropertyChanged("HasRecentJobFiles");
        }

        /// <summary>
        /// Moves an entry with the same path to the front instead of adding a duplicate. Adding a
        /// 21st file drops the oldest one, and every change is saved right away.
        /// </summary>
        private async Task AddtoList(System.Collections.Generic.IList<FileInfo> list, FileInfo fileInfo)
        {
            var existing = list.FirstOrDefault(f => f.Path == fileInfo.Path);
            if (existing != null)
            {
                list.Remove(existing);
            }
            list.Insert(0, fileInfo);
            while (list.Count > MaxNumberOfRecentFiles)
            {
                list.RemoveAt(list.Count - 1);
            }
            Save();
        }

        public async Task AddToListOfRecentImportFiles(FileInfo fileInfo)
        {
            await AddtoList(RecentImportFiles, fileInfo);
            RaisePropertyChanged("HasRecentImportFiles");
        }

        #region Save Versioning
        private const int _codeSchema = 0;
        public override UInt64 FileSchema { get; protected set; }
        protected override UInt64 CodeSchema => _codeSchema;

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (FileSchema < 1)
            {
                LoadDefaults();
            }
            FileSchema = CodeSchema;
            // Deserialization replaces the collection built in the constructor, so this flag is
            // set again here.
            RecentJobFiles.NeverOnUiThread = false;
        }

        private void LoadDefaults()
        {
        }
        #endregion
    }
}
