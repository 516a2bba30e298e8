/*
 * Holds one group of resx keys that share a value, plus the user's choice of which key to keep.
 * The SelectedItem setter keeps PreferredKey and IsSelected in step with that choice, and the
 * placeholder "-- Select --" clears both.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using UI.Scripting.Annotations;

namespace UI.WpfCore.ViewModels
{
    public class DuplicateResxValues : INotifyPropertyChanged
    {
        private ValueItemStatus _selectedItem;
        public string ResourceValue { get; set; }
        public List<ValueItemStatus> DuplicateValues { get; set; }
        public bool IsSelected { get; set; }
        public string PreferredKey { get; set; }

        public ValueItemStatus SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // On the first set, a blank item stands in for the old value, so the comparison
                // below can run. Its null name differs from any real name or from the placeholder,
                // so the first value is always applied.
                if (_selectedItem == null)
                {
                    _selectedItem = new ValueItemStatus();
                }
                // Setting an item with the same name and orphan flag changes nothing and raises no
                // notification.
                if (_selectedItem.ItemName != value.ItemName || _selectedItem.IsOrphaned != value.IsOrphaned)
                {
                    _selectedItem = value;
                    if (_selectedItem.ItemName != "-- Select --")
                    {
                        PreferredKey = _selectedItem.ItemName;
                        IsSelected = true;
                    }
                    else
                    {
                        PreferredKey = null;
                        IsSelected = false;
                    }
                    OnPropertyChanged(nameof(PreferredKey));
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        /// <summary>
        /// One key in the group, and whether the unused-string list reported it as orphaned.
        /// </summary>
        public class ValueItemStatus
        {
            public string ItemName { get; set; }
            public bool IsOrphaned { get; set; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
