/*
 * Finds keys in the localization .resx file that no .cs or .xaml file under a relative root refers
 * to, and removes the ones the user selects. FindFiles scans on a background task. It counts the
 * keys, loads instrument names from an XML file, and tests each key against cached file texts. It
 * adds to UnusedStrings each key that is neither referenced nor an instrument name, publishing
 * progress as it goes. The select commands rebuild UnusedStrings with every flag set or cleared.
 * RemoveSelectedResources rewrites Strings.resx without the selected keys by way of a temporary
 * copy. [Shared] makes the export a single shared instance.
 */
namespace UI.WpfCore.ViewModels {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Composition;
    using System.IO;
    using System.Linq;
    using System.Resources;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Prism.Commands;
    using Settings;
    using System.Xml;
    using System.Xml.Linq;
    using UI.BusinessLogic.ViewModels.Base;

    [Export]
    [Shared]
    public class ManageResourcesFileViewModel : ViewBoss {

        public ManageResourcesFileViewModel() : base(new WindowParameters(), null, true, true, true) {
            // The first page is this view model. The second gets a lambda rather than the
            // collection, so it sees the new UnusedStrings instance after the select commands
            // replace it.
            this.PageViews.Add(this);
            PageViews.Add(new DuplicateResourceValuesViewModel(() => this.UnusedStrings));
        }

        public SafeObservableCollection<ResXStatus> UnusedStrings { get; set; } = new SafeObservableCollection<ResXStatus>() { NeverOnUiThread = false };
        /// <summary>
        /// Shows 100 until the first scan sets it to the real key count.
        /// </summary>
        public double HowManyKeys { get; private set; } = 100;
        public string TotalFound { get; private set; } = "0";

        private ObservableCollection<object> _pageViews;
        public ObservableCollection<object> PageViews {
            get {
                if (this._pageViews == null) {
                    this._pageViews = new ObservableCollection<object>();
                }
                return this._pageViews;
            }
        }

        public override string Title { get { return "Manage Localized Resources"; } }
        public string TabTitle { get { return "Orphaned Resx Strings"; } }

        /// <summary>
        /// Caches file text by path across calls to ResourceIsInFile. It is never cleared, so a
        /// later scan reuses text read earlier instead of re-reading the files.
        /// </summary>
        private Dictionary<string, string> _readFiles = new Dictionary<string, string>();
        /// <summary>
        /// Each entry is one instrument name split on spaces, which IsInstrumentName compares with
        /// a key split on underscores.
        /// </summary>
        private List<string[]> instrumentnames = new List<string[]>();
        public bool Searching { get; set; }
        public double CurrentProgress { get; private set; }

        public void FindFiles() {
            // Searching keeps a second scan from starting while one is running. The finally block
            // always resets it.
            if (this.Searching) {
                return;
            }
            this.Searching = true;
            this.RaisePropertyChanged("Searching");
            Task.Run(() => {
                try {
                    this.UnusedStrings.Clear();
                    this.instrumentnames.Clear();
                    // All paths are relative to the process working directory.
                    string resourceFilepath = "..\\..\\..\\..\\User Interface\\UI.Localization\\Strings.resx";
                    var files = Directory.EnumerateFiles("..\\..\\..\\..", ".", SearchOption.AllDirectories)
                        .Where(f => (f.EndsWith(".cs") || f.EndsWith(".xaml") || f.EndsWith(".xaml.cs")) && !f.Contains("Strings.Designer.cs")).ToList();
                    double Count = 0;

                    using (ResXResourceReader resourceReader = new ResXResourceReader(resourceFilepath)) {
                        // The reader is enumerated once here only to count keys, then again below
                        // for the actual check.
                        Count = resourceReader.Cast<DictionaryEntry>().ToList().Count;
                        double progress = 0;
                        HowManyKeys = Count;
                        RaisePropertyChanged("HowManyKeys");

                        using (XmlReader reader = XmlReader.Create("..\\..\\..\\..\\Instruments\\InstrumentModels\\Instruments.xml"))
                        {
                            reader.MoveToContent();
                            while (reader.Read())
                            {
                                if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "Instrument"))
                                {
                                    // The whole Instrument element is read so that its Name child
                                    // can be looked up.
                                    var linq = XNode.ReadFrom(reader) as XElement;
                                    if (linq.HasElements)
                                    {
                                        var element = linq.Elements().FirstOrDefault(e => e.Name == "Name");
                                        if (element != null)
                                        {
                                            // For example, a name "Alpha Beta" is stored as
                                            // ["Alpha", "Beta"], which later matches the key
                                            // "Alpha_Beta".
                                            string[] insnames = element.Value.Split(' ');
                                            instrumentnames.Add(insnames);
                                        }

                                    }
                                }
                            }
                        }

                        using (var sw = new StreamWriter("UnusedResxStrings.txt")) {
                            foreach (DictionaryEntry item in resourceReader) {
                                var resourceString = (string)item.Key;
                                bool isInFile = false;
                                // The search stops at the first file that refers to the key.
                                foreach (var filePath in files) {
                                    if (this.ResourceIsInFile(filePath, resourceString)) {
                                        isInFile = true;
                                        break;
                                    }
                                }

                                // Post-increment means progress is taken before the count rises.
                                // With 4 keys the values are 0, 25, 50, 75. With 0 keys the loop
                                // never runs, so nothing divides by zero.
                                this.CurrentProgress = (progress++) / Count * 100;
                                // TotalFound is taken before the current key may be added, so it
                                // trails the list by at most one entry.
                                this.TotalFound = this.UnusedStrings.Count.ToString();
                                this.RaisePropertyChanged("TotalFound");
                                this.RaisePropertyChanged("CurrentProgress");
                                if (!isInFile && !IsInstrumentName(resourceString)) {
                                    this.UnusedStrings.Add(new ResXStatus() { ResourceName = resourceString, IsSelected = false });
                                }
                            }
                        }
                    }

                }
                catch (Exception ex) {
                    // A failure is only written to the console. The partial UnusedStrings list
                    // stays as it was.
                    Console.WriteLine(ex);
                }
                finally {
                    this.Searching = false;
                    this.RaisePropertyChanged("Searching");
                }
                });
        }

        public ICommand SelectAllResources {
            get {
                // A new command is built on each get. New ResXStatus objects and a new collection
                // are created because ResXStatus raises no change notifications, so changing flags
                // in place would not update bindings.
                return new DelegateCommand(() => {
                    var temp = new List<ResXStatus>();
                    foreach (var status in this.UnusedStrings) {
                        temp.Add(new ResXStatus() { ResourceName = status.ResourceName, IsSelected = true });
                    }
                    this.UnusedStrings = new SafeObservableCollection<ResXStatus>(temp);
                    this.RaisePropertyChanged("UnusedStrings");
                });
            }
        }

        public ICommand SelectNoResources {
            get {
                // This mirrors SelectAllResources but with every IsSelected cleared.
                return new DelegateCommand(() => {
                    var temp = new List<ResXStatus>();
                    foreach (var status in this.UnusedStrings) {
                        temp.Add(new ResXStatus() { ResourceName = status.ResourceName, IsSelected = false });
                    }
                    this.UnusedStrings = new SafeObservableCollection<ResXStatus>(temp);
                    this.RaisePropertyChanged("UnusedStrings");
                });
            }
        }

        public ICommand RemoveSelectedResources {
            get {
                return new DelegateCommand(() => {
                    if (this.UnusedStrings.Count == 0) {
                        return;
                    }
                    // This is a directory. AddOrUpdateResource appends the Strings.resx and
                    // Strings_dup.resx file names to it.
                    string resourceFilepath = "..\\..\\..\\..\\User Interface\\UI.Localization";
                    this.AddOrUpdateResource(resourceFilepath);
                });
            }
        }

        /// <summary>
        /// A key counts as used if the text contains "Strings.&lt;key&gt;" or "lex:Localizer
        /// &lt;key&gt;". Because this is a substring test, key "Save" also matches
        /// "Strings.SaveAs".
        /// </summary>
        private bool ResourceIsInFile(string filePath, string resourceString) {
            if (_readFiles.TryGetValue(filePath, out var fileStream)) {
                if (fileStream.Contains("Strings." + resourceString)) {
                    return true;
                }

                if (fileStream.Contains("lex:Localizer " + resourceString)) {
                    return true;
                }
            }
            else {
                // The first call for a path reads the file and caches its text, so each file is
                // read from disk at most once.
                using (var reader = new StreamReader(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None))) {
                    var fileText = reader.ReadToEnd();
                    _readFiles.Add(filePath, fileText);
                    if (fileText.Contains("Strings." + resourceString)) {
                        return true;
                    }
                    if (fileText.Contains(("lex:Localizer " + resourceString))) {
                        return true;
                    }
                }
            }
            return false;
        }
        private bool IsInstrumentName (string resourceString) {
            // The key is split on underscores and compared in order and case-sensitively. For
            // example, "Alpha_Beta" matches ["Alpha", "Beta"] but not ["Beta", "Alpha"].
            string[] names = resourceString.Split('_');
            foreach (var instrument in this.instrumentnames) {
                if (Enumerable.SequenceEqual(instrument, names)) {
                    return true;
                }
            }

            return false;
        }

        private void AddOrUpdateResource(string resourceFilepath) {
            List<DictionaryEntry> stringsNodeList = new List<DictionaryEntry>();

            using (ResXResourceReader resourceReader = new ResXResourceReader(resourceFilepath + "\\Strings.resx")) {
                // With UseResXDataNodes, values come back as ResXDataNode objects, which the
                // writer below needs for the cast at 491.
                resourceReader.UseResXDataNodes = true;
                stringsNodeList = resourceReader.Cast<DictionaryEntry>().ToList();

                foreach (var entry in UnusedStrings) {
                    if (entry.IsSelected) {
                        var listedNode = stringsNodeList.FirstOrDefault(r => r.Key.ToString() == entry.ResourceName);
                        if (listedNode.Key != null) {
                            stringsNodeList.Remove(listedNode);
                        }
                    }
                }
            }

            // Remaining entries are written to Strings_dup.resx first and then copied over
            // Strings.resx with overwrite on. The temporary file is left in place.
            using (ResXResourceWriter writer = new ResXResourceWriter(resourceFilepath + "\\Strings_dup.resx")) {
                stringsNodeList.ForEach(r => {
                    ResXDataNode node = (ResXDataNode) r.Value;
                    writer.AddResource(r.Key.ToString(), node);
                });
                writer.Generate();
            }


            try {
                File.Copy(resourceFilepath + "\\Strings_dup.resx", resourceFilepath + "\\Strings.resx", true);
            }
            catch (Exception ex) {
                Console.WriteLine(ex);
                // The error is rethrown after logging, so it reaches whatever invoked
                // RemoveSelectedResources.
                throw;
            }
        }
    }

    /// <summary>
    /// Model for showing ResX resources
    /// </summary>
    public class ResXStatus {
        /// <summary>
        /// These are plain properties with no change notification. The select commands rebuild
        /// whole objects for that reason.
        /// </summary>
        public string ResourceName { get; set; }
        public bool IsSelected { get; set; }
    }
}
