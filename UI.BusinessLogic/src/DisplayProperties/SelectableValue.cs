/*
 * A property holding a current selection of type T, chosen from a list of options. The options are
 * read from a source delegate into a backing list and mirrored into one observable collection.
 * When refresh finds that the source's contents changed, that same collection is refilled rather
 * than replaced. A selection made through CurrentSelection outside refresh runs the user-change
 * command. Refresh, culture change and SetSelectedItem write the field directly, so they run no
 * command. Items are compared with the supplied checker or with Equals, both to detect a changed
 * selection and to compare option lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;

namespace UI.BusinessLogic.DisplayProperties
{
    public class SelectableValue<T> : EditableDataValue<T, T>, ISelectableValueProperty, ICultureChanged
    {
        /// <summary>
        /// When false, refresh never re-reads the option source and reloads only the selection.
        /// </summary>
        private readonly bool _backingListCanChange;
        protected Func<IEnumerable<T>> _backingListSource;
        protected List<T> _backingList;
        private readonly Func<T, T, bool> _equalityChecker;
        private T _currentSelection;

        private SafeObservableCollection<T> _availableOptions;
        public SelectableValue(
            bool listCanChange,
            Func<IEnumerable<T>> optionSource,
            Func<T> dataSource,
            Func<string> label,
            DisplayPropertyTooltip tooltip = DisplayPropertyTooltip.None,
            Func<bool> enabledFunc = null,
            Func<T, string> namer = null,
            Func<T, T, bool> equality = null)
            : base(label, tooltip)
        {
            _backingListCanChange = listCanChange;
            // The default checker treats a null first argument as unequal to anything, so
            // assigning null over a null selection still raises a change.
            _equalityChecker = equality ?? DefaultEqualityChecker;
            NamerFunc = namer ?? DefaultOptionName;

            EnabledCheck = enabledFunc;

            _backingListSource = optionSource;
            // A null source, or a source returning null, gives an empty option list.
            _backingList = _backingListSource?.Invoke()?.ToList() ?? new List<T>();
            AvailableOptions = new SafeObservableCollection<T>(_backingList) { NeverOnUiThread = false };

            if (dataSource != null)
            {
                DataSource = dataSource;
                // This goes through the setter, so the initial value passes the same equality
                // check and change notification as a user selection.
                CurrentSelection = DataSource();
            }
        }
        /// <summary>
        /// True only when an EnabledCheck is set and returns false.
        /// </summary>
        public bool TrueReadOnly => EnabledCheck?.Invoke() == false;

        public IEnumerable<object> AvailableOptionsList
        {
            // Queries the option source afresh on each read instead of using the cached backing
            // list; a null source or result gives no options.
            get { return (_backingListSource?.Invoke()?.ToList() ?? new List<T>()).Cast<object>(); }
        }

        public object NonGenericCurrentSelection => CurrentSelection;
        public string SelectableValueLabel => Label;

        /// <summary>
        /// Updates the selection and notifies without running the user-change command; item must be
        /// castable to T.
        /// </summary>
        public void SetSelectedItem(object item)
        {
            if (_equalityChecker(_currentSelection, (T)item))
                return;

            _currentSelection = (T)item;
            RaisePropertyChanged(nameof(CurrentSelection));
        }

        private Func<object, string> _optionName;

        /// <summary>Names an option for display; a multi-selection cell sets its own.</summary>
        public Func<object, string> OptionName
        {
            get
            {
                // The default casts the option to T and applies NamerFunc; a null option shows as
                // an empty string.
                return _optionName ?? (o => o != null ? NamerFunc((T)o) : string.Empty);
            }
            set => _optionName = value;
        }

        public Func<T, string> NamerFunc { get; set; }

        protected static string DefaultOptionName(T obj)
        {
            return obj.ToString();
        }

        private static bool DefaultEqualityChecker(T obj, T curSel)
        {
            return obj?.Equals(curSel) ?? false;
        }

        public override T BuildingValue => CurrentSelection;

        public T CurrentSelection
        {
            get { return _currentSelection; }
            set
            {
                if (_equalityChecker(_currentSelection, value))
                    return;

                _currentSelection = value;
                RaisePropertyChanged(nameof(CurrentSelection));
                // A null selection, or one made during refresh, is stored and announced but starts
                // no command.
                if (_currentSelection == null || InRefresh)
                    return;

                // Nothing runs when no command factory is set or when it yields null.
                var tempToken = OnUserChanged?.Invoke();
                if (tempToken == null)
                    return;

                UpdateCommandDescriptionIfNeeded(tempToken);

                tempToken.Run();
            }
        }

        public INotifyCollectionChanged AvailableOptions
        {
            get { return _availableOptions; }
            protected set
            {
                if (value == _availableOptions)
                    return;

                // Any value that is not a SafeObservableCollection<T> is stored as null.
                _availableOptions = value as SafeObservableCollection<T>;
                RaisePropertyChanged(nameof(AvailableOptions));
            }
        }

        protected override void OnRefresh()
        {
            InRefresh = true;
            if (_backingListCanChange)
            {
                // Set true when the new list differs from the current one in length or at any
                // position; only then are the options rebuilt.
                var isExactlyCorrectList = false;
                var newBackingList = _backingListSource?.Invoke()?.ToList() ?? new List<T>();
                if (newBackingList.Count != _backingList.Count)
                {
                    isExactlyCorrectList = true;
                }
                else
                {
                    // Position-by-position comparison with the equality checker. Old [A, B] and
                    // new [A, C] differ at index 1 and trigger a rebuild; with the default
                    // checker, any null element also counts as a difference.
                    for (int i = 0; i < _backingList.Count; i++)
                    {
                        if (_equalityChecker(_backingList[i], newBackingList[i]))
                            continue;

                        isExactlyCorrectList = true;
                        break;
                    }
                }

                if (isExactlyCorrectList)
                {
                    _backingList = newBackingList;

                    // The existing collection is cleared and refilled rather than replaced, so
                    // bound views keep the same instance.
                    _availableOptions.Clear();
                    _availableOptions.AddRange(_backingList);

                    var refreshSelection = DataSource();
                    // Contains uses the collection's own equality, not the checker. If the stored
                    // value is no longer offered, the first option is selected, or default(T) when
                    // the list is empty.
                    _currentSelection = _availableOptions.Contains(refreshSelection)
                        ? refreshSelection
                        : _backingList.FirstOrDefault();
                }
                else
                {
                    _currentSelection = DataSource();
                }
            }
            else
            {
                _currentSelection = DataSource();
            }

            // Raised after all field writes so views update option names and the selection
            // together.
            RaisePropertyChanged("OptionName");
            RaisePropertyChanged("CurrentSelection");
            base.OnRefresh();
            InRefresh = false;
        }

        public override void OnCultureChanged()
        {
            base.OnCultureChanged();
            // Options that react to culture changes are updated in place before the selection is
            // re-read and names are re-announced.
            foreach (var changed in _backingList.OfType<ICultureChanged>())
            {
                changed.OnCultureChanged();
            }

            var updatedSelection = DataSource();
            _currentSelection = updatedSelection;
            RaisePropertyChanged(nameof(CurrentSelection));
            RaisePropertyChanged(nameof(OptionName));
        }
    }
}
