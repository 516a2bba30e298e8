/*
 * Scans the localization Strings.resx for keys that share the same string value, groups them for
 * display, and rewrites the file keeping only the chosen key of each selected group.
 * FindDuplicateValues fills DuplicateResxValues on a background task, using two dictionaries as
 * scratch state and marking a key orphaned when the injected unused-strings delegate lists it.
 * SelectAllResources and SelectNoResources rebuild the collection with a new selection flag.
 * RemoveSelectedResources hands the groups to AddOrUpdateResource, which writes a trimmed copy of
 * the file and copies it over the original. Removal works only from groups a scan has built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using UI.Localization;
using UI.Scripting.Annotations;
using UI.Settings;

namespace UI.WpfCore.ViewModels
{
    public class DuplicateResourceValuesViewModel : INotifyPropertyChanged
    {
        #region fields

        public SafeObservableCollection<DuplicateResxValues> DuplicateResxValues { get; set; } =
            new SafeObservableCollection<DuplicateResxValues>
            {
                NeverOnUiThread = false
            };

        private Func<SafeObservableCollection<ResXStatus>> _getUnusedStrings;

        #endregion

        #region properties (bindables)
        /// <summary>
        /// Holds the number of entries counted in the resx file by the latest scan, and 100 before
        /// any scan.
        /// </summary>
        public double HowManyKeys { get; private set; } = 100;

        public string TotalFound { get; private set; } = "0";

        #endregion

        #region constructor

        /// <summary>
        /// The delegate is called again for every new duplicate group, so it must return the
        /// current unused-string list each time it is called.
        /// </summary>
        public DuplicateResourceValuesViewModel(Func<SafeObservableCollection<ResXStatus>> getUnusedStrings)
        {
            _getUnusedStrings = getUnusedStrings;
        }

        #endregion

        public string TabTitle => "Duplicate Resx Values";

        public bool Searching { get; set; }

        public double CurrentProgress { get; private set; }

        /// <summary>
        /// Maps each value to the first key seen with it; later keys with the same value become
        /// duplicates. Both maps are cleared at the start of each scan.
        /// </summary>
        private Dictionary<String, String> _resourceValues = new Dictionary<string, string>();
        private Dictionary<String, List<String>> _duplicateValues = new Dictionary<string, List<string>>();

        public void FindDuplicateValues()
        {
            // The scan runs on a thread-pool thread, so every property change below is raised from
            // that thread, not the UI thread.
            Task.Run(() =>
            {
                Searching = true;
                OnPropertyChanged(nameof(Searching));

                // Clearing all three collections first makes each scan start from nothing, so
                // groups and first-seen keys from a previous run never carry over.
                _resourceValues.Clear();
                _duplicateValues.Clear();
                DuplicateResxValues.Clear();

                _getUnusedStrings();

                var _resxFilename =
                    @"..\..\..\..\User Interface\UI.Localization\Strings.resx";
                double count = 0;
                using (var reader = new ResXResourceReader(_resxFilename))
                {
                    // A full pass over the reader counts the entries before the main loop, so
                    // HowManyKeys is known before any progress is reported.
                    count = (from DictionaryEntry entry in reader select entry).ToList().Count;
                    double iterated = 0;
                    HowManyKeys = count;
                    OnPropertyChanged(nameof(HowManyKeys));
                    foreach (DictionaryEntry entry in reader)
                    {
                        var v = (string)entry.Value;
                        var k = (string)entry.Key;
                        string existingKey;
                        // The first key seen with a value is stored and later becomes existingKey.
                        // For values "OK" under keys A, B and C in that order, A is stored, B
                        // creates the group [-- Select --, A, B], and C is appended to it.
                        if (!_resourceValues.TryGetValue(v, out existingKey))
                        {
                            _resourceValues.Add(v, k);
                        }
                        else
                        {
                            // The group is found by comparing the value itself, so each distinct
                            // value has at most one group.
                            var existingResxValue = DuplicateResxValues.FirstOrDefault(d => { return d.ResourceValue.Equals(entry.Value); });
                            // add this to the list of possible duplicates
                            if (existingResxValue != null)
                            {
                                existingResxValue.DuplicateValues.Add(new DuplicateResxValues.ValueItemStatus
                                {
                                    ItemName = k,
                                    IsOrphaned = false
                                });
                            }
                            else
                            {
                                // The placeholder goes first in the list and is also the initial
                                // SelectedItem. Because of it, a new group starts with nothing
                                // chosen and is left alone by removal.
                                DuplicateResxValues.ValueItemStatus itemStatus = new DuplicateResxValues.ValueItemStatus
                                {
                                    ItemName = "-- Select --",
                                    IsOrphaned = false
                                };

                                this.DuplicateResxValues.Add(new DuplicateResxValues
                                {
                                    ResourceValue = (string)entry.Value,
                                    DuplicateValues = new List<DuplicateResxValues.ValueItemStatus>
                                    {
                                        itemStatus,
                                        new DuplicateResxValues.ValueItemStatus
                                        {
                                            ItemName = existingKey,
                                            IsOrphaned = _getUnusedStrings().ToList().Exists(s =>
                                                s.ResourceName.Equals(existingKey))
                                        },
                                        new DuplicateResxValues.ValueItemStatus
                                        {
                                            ItemName = k,
                                            IsOrphaned = _getUnusedStrings().ToList().Exists(s =>
                                                s.ResourceName.Equals(k))
                                        }
                                    },
                                    IsSelected = false,
                                    SelectedItem = itemStatus,
                                    PreferredKey = string.Empty
                                });
                            }
                        }

                        // The post-increment divides the old counter, so with 4 entries the
                        // progress reads 0, 25, 50 and 75 over the four iterations.
                        CurrentProgress = iterated++ / count * 100;

                        TotalFound = DuplicateResxValues.Count.ToString();
                        OnPropertyChanged(nameof(TotalFound));
                        OnPropertyChanged(nameof(CurrentProgress));
                    }
                }

                Searching = false;
                OnPropertyChanged(nameof(Searching));
            }).ContinueWith(t =>
            {
                Console.WriteLine(t.Exception);
                Searching = false;
                OnPropertyChanged(nameof(Searching));
            }, TaskContinuationOptions.OnlyOnFaulted);
        }


        #region commands

        /// <summary>
        ///     Selects all resources that we have duplicates for
        /// </summary>
        public ICommand SelectAllResources
        {
            get
            {
                // Each read of the property builds a new command object.
                return new DelegateCommand(() => SetAllSelected(true));
            }
        }

        /// <summary>
        ///     Selects none of the resources that we have duplicates for
        /// </summary>
        public ICommand SelectNoResources
        {
            get
            {
                return new DelegateCommand(() => SetAllSelected(false));
            }
        }

        /// <summary>
        /// Replacing the collection and raising a change for DuplicateResxValues makes bindings
        /// pick up the new instance. Editing the old groups in place would not notify the view,
        /// because IsSelected raises no change of its own.
        /// </summary>
        private void SetAllSelected(bool isSelected)
        {
            var items = new List<DuplicateResxValues>();
            // Rebuilds each group with the selection flag set, carrying over the duplicate
            // key lists and chosen key.
            foreach (var mr in DuplicateResxValues)
            {
                // IsSelected is assigned after SelectedItem, so the requested flag overwrites
                // whatever the SelectedItem setter put there.
                items.Add(new DuplicateResxValues
                {
                    ResourceValue = mr.ResourceValue,
                    DuplicateValues = mr.DuplicateValues,
                    SelectedItem = mr.SelectedItem,
                    PreferredKey = mr.PreferredKey,
                    IsSelected = isSelected
                });
            }

            DuplicateResxValues = new SafeObservableCollection<DuplicateResxValues>(items);
            OnPropertyChanged(nameof(DuplicateResxValues));
        }

        /// <summary>
        ///     Removes the selected strings
        /// </summary>
        public ICommand RemoveSelectedResources
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // With no groups there is nothing to remove, so the file is not touched.
                    if (DuplicateResxValues.Count == 0)
                    {
                        // nothing to action
                        return;
                    }

                    // This is the folder only; AddOrUpdateResource adds the Strings.resx and
                    // Strings_dup.resx file names to it.
                    var _resxFilename =
                        @"..\..\..\..\User Interface\UI.Localization";

                    AddOrUpdateResource(_resxFilename);
                });
            }
        }
        #endregion

        #region property changed

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region utility methods

        private void AddOrUpdateResource(string resourceFilepath)
        {
            List<DictionaryEntry> preexistingResources = new List<DictionaryEntry>();
            using (var reader = new ResXResourceReader(resourceFilepath + "\\Strings.resx"))
            {
                // With data nodes on, each value is a ResXDataNode rather than a plain string. The
                // writer below relies on this for its cast, and it keeps each entry's full node
                // when the file is written back.
                reader.UseResXDataNodes = true;
                preexistingResources = (from DictionaryEntry entry in reader select entry).ToList();

                foreach (var entry in DuplicateResxValues)
                {
                    // A group is acted on only when it is selected and a real key, not the
                    // placeholder, is chosen.
                    if (entry.IsSelected && entry.DuplicateValues.Count > 0 && entry.SelectedItem != null
                        && entry.SelectedItem.ItemName != "-- Select --")
                    {
                        // remove the non-selected duplicate keys from the resx file
                        foreach (var key in entry.DuplicateValues.Where(v => v.ItemName != entry.SelectedItem.ItemName).ToList())
                        {
                            // Every other listed key is removed, including existingKey when
                            // another key was chosen. The placeholder name matches no resource, so
                            // it removes nothing.
                            var itemToDelete = preexistingResources.FirstOrDefault(r => r.Key.ToString() == key.ItemName);

                            // DictionaryEntry is a struct, so a failed FirstOrDefault gives an
                            // entry with a null Key rather than null.
                            if (itemToDelete.Key != null)
                            {
                                preexistingResources.Remove(itemToDelete);
                            }
                        }
                    }
                }
            }

            // The remaining entries go to a separate file first. Strings.resx is only overwritten
            // after this file has been fully generated.
            using (var writer = new ResXResourceWriter(resourceFilepath + "\\Strings_dup.resx"))
            {
                preexistingResources.ForEach(r =>
                {
                    var dataNode = (ResXDataNode)r.Value;

                    writer.AddResource(r.Key.ToString(), dataNode);
                });

                writer.Generate();
            }

            try
            {
                // Overwrite is enabled so the trimmed copy replaces the existing Strings.resx. A
                // failure is logged and rethrown to the command.
                File.Copy((resourceFilepath + "\\Strings_dup.resx"),
                    resourceFilepath + "\\Strings.resx", true);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }
        #endregion
    }
}
