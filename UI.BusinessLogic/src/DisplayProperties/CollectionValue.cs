/*
 * Wraps a list of options and one current selection as a bindable display property, and fills
 * Items and the selection from optional delegate data sources on each refresh. OnRefresh re-reads
 * both delegates and writes the selection field directly, so no user command runs. It then either
 * replaces or merges Items, depending on MergeOnRefresh. A change through CurrentSelection or the
 * untyped SelectedItem runs the command returned by OnUserChanged. The IMultiSelectableValues
 * members expose the same items and selection untyped, naming items through ListItemNamer and
 * comparing them through the stored equality delegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI.Interfaces.Data;
using UI.Settings;

namespace UI.BusinessLogic.DisplayProperties
{
    public class CollectionValue<TOption> : DisplayProperty, IMultiSelectableValues where TOption : class
    {
        /// <summary>
        /// Backing field for CurrentSelection; OnRefresh writes it directly so that a refresh never
        /// runs the setter's command.
        /// </summary>
        private TOption _currentSelection;
        private readonly SafeObservableCollection<TOption> _selectedItems = new SafeObservableCollection<TOption>{NeverOnUiThread = false};
        private readonly SafeObservableCollection<TOption> _items = new SafeObservableCollection<TOption> { NeverOnUiThread = false };
        /// <summary>
        /// Set only in the constructor, to DefaultEqualityChecker; AreEqual compares through it.
        /// </summary>
        private readonly Func<TOption, TOption, bool> _equalityChecker;
        protected Func<TOption> _backingFunctionForCurrentItem;
        protected Func<IEnumerable<TOption>> _backingFunctionForListDataSource;

        /// <summary>
        /// When true, the default, a refresh synchronizes Items in place against the new list; when
        /// false it clears Items and adds every item again.
        /// </summary>
        public bool MergeOnRefresh { get; set; } = true;

        public CollectionValue(Func<IEnumerable<TOption>> listDataSource = null,
                                     Func<TOption> currentItemDataSource = null, 
                                     bool isEnabled = true, 
                                     string label = null, 
                                     DisplayPropertyTooltip tooltip = DisplayPropertyTooltip.None, 
                                     Func<object, string> namer = null,
                                     Predicate<object> optionalFilter = null,
                                     string itemtemplate = null)
            : base(() => { return label; }, tooltip)
        {
            // Templates are chosen in this order: the resource named by itemtemplate, else the
            // namer template when a namer is given, else the generic list item template if it
            // exists; if none is found, ListItemSourceTemplate stays null.
            var finder = ViewModels.Base.GarsaliaLightVmBase.Injector.GetInstance<UI.Interfaces.IResourceFinder>();
            {
                var foundResource = finder?.TryFindResource(itemtemplate ?? "");

                if (foundResource != null)
                {
                    ListItemSourceTemplate = foundResource;

                }
                else if (namer != null)
                {
                    ListItemNamer = namer;
                    ListItemSourceTemplate = finder.TryFindResource("CollectionValueWithNamer");

                }
                else
                {
                    foundResource = finder?.TryFindResource("GenericCollectionValueListItemTemplate");
                    if (foundResource != null)
                    {
                        ListItemSourceTemplate = foundResource;
                    }
                }

            }

            // isEnabled is captured once, so the enabled state stays fixed unless EnabledCheck is
            // replaced.
            EnabledCheck = () => isEnabled;
            _backingFunctionForCurrentItem = currentItemDataSource;
            _backingFunctionForListDataSource = listDataSource;
            _equalityChecker = DefaultEqualityChecker;
            // Runs the base refresh processing once at construction, after both data sources are
            // stored, because the refresh reads them.
            ProcessorRefresh();
        }

        /// <summary>
        /// To be safe, this needs to have something initiate a Refresh
        /// As it is currently, it needs something that raises PropertyChanged on CurrentItemDataSource to be safe.
        /// </summary>
        public SafeObservableCollection<TOption> Items { get {return _items; } }
        public bool IsEmpty {
        get { return _items.Count == 0; }
        }
        public SafeObservableCollection<TOption> SelectedItems { get { return _selectedItems; } }
        public TOption CurrentSelection
        {
            get { return _currentSelection; }
            set
            {
                // Only an actual change notifies and runs a command; setting the same option again
                // does nothing.
                if (!EqualityComparer<TOption>.Default.Equals(_currentSelection,value))
                {
                    _currentSelection = value;
                    RaisePropertyChanged(nameof(CurrentSelection));
                    // SelectedItem reads CurrentSelection, so bindings to it must be told as well.
                    RaisePropertyChanged(nameof(SelectedItem));


                    // The command factory is asked on each change; a null command means nothing
                    // runs.
                    var command = OnUserChanged?.Invoke();
                    if (command != null)
                    {
                        UpdateCommandDescriptionIfNeeded(command);
                        command.Run();
                    }
                }
            }
        }

        public object ListItemSourceTemplate { get; set; }
        public Func<object, string> ListItemNamer { get; set; }

        public Func<UI.Interfaces.Commands.Base.ICommandBase> OnUserChanged { get; set; }

        public bool IsReadOnly { get { return (!IsEnabled); } }

        protected override async void OnRefresh()
        {
            base.OnRefresh();

            //Not a cheap function, so might as well only call it once
            var dataList = (_backingFunctionForListDataSource?.Invoke()?.ToList() ?? new List<TOption>()) ?? new List<TOption>();

            // Without a current-item delegate the existing selection is kept; the field is set
            // directly, so a refresh never triggers OnUserChanged.
            var storedSelection = _backingFunctionForCurrentItem != null ? _backingFunctionForCurrentItem() : _currentSelection;
            if (!EqualityComparer<TOption>.Default.Equals(_currentSelection, storedSelection))
            {
                _currentSelection = storedSelection;
                RaisePropertyChanged(nameof(CurrentSelection));
                RaisePropertyChanged(nameof(SelectedItem));
            }

            // An empty or null source clears Items and returns before the merge and the
            // notifications below.
            if (!dataList.Any())
            {
                _items.Clear();
                return;
            }
            if (!MergeOnRefresh)
            {
                _items.Clear();
                _items.AddRange(dataList);
                return;
            }
            // We Merge when changing the list values because so many values need to be repopulated and we want to allow for smooth UI updates
            _items.ShutOffCollectionChangedEventsOnUiThread = true;

            _items.Synchronize(dataList);
            // Items that are themselves refreshable are refreshed after the merge, so items kept
            // by Synchronize pick up new state.
            foreach (var refreshable in _items.OfType<IRefreshable>())
            {
                refreshable.ProcessorRefresh();
            }

            _items.ShutOffCollectionChangedEventsOnUiThread = false;

            RaisePropertyChanged(nameof(IsVisible));
            RaisePropertyChanged(nameof(IsEnabled));
            RaisePropertyChanged(nameof(IsEmpty));
  }



        #region IMultiSelectableValues

        public bool RepresentsDifferentValues { get; set; }

        public object SelectedItem
        {
            get
            {
                // When the property stands for several differing values, no single item is
                // reported as selected.
                if (RepresentsDifferentValues)
                    return null;
                return CurrentSelection;
            }
            set
            {
                // A non-null value of another type throws InvalidCastException; null clears the
                // selection through the normal setter, command included.
                CurrentSelection = (TOption)value;
            }
        }

        public string GetName(object obj)
        {
            // Input that is not a TOption, including null, gets an empty name; otherwise
            // ListItemNamer takes precedence over ToString.
            if (!(obj is TOption option))
                return "";
            if (ListItemNamer == null)
                   return option.ToString();
            return ListItemNamer(option);
        }


        public List<object> NonGenericDataSource
               {
               get
                  {
                  // Builds a new untyped list on each read, so callers get a snapshot of Items.
                  return _items.OfType<object>().ToList();
                  }
        }

        public bool AreEqual(object one, object two)
        {
            // Both arguments must be non-null TOption values; otherwise the result is false, even
            // for two nulls.
            if (!(one is TOption o1) || !(two is TOption o2)) return false;
            return _equalityChecker(o1,o2);
        }

        private bool DefaultEqualityChecker(TOption obj, TOption curSel)
        {
            // A null first argument yields false.
            return obj?.Equals(curSel) ?? false;
        }





        #endregion

    }
}
