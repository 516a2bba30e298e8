/*
 * A drop-down property whose items and selected item are pulled from delegates. OnRefresh runs the
 * base refresh, then replaces the item list and lets an optional callback adjust it. It then
 * re-reads the selection and announces ItemsSource and Label, all with InRefresh set. A selection
 * changed outside refresh runs the user-change command when one is supplied. The constructor
 * stores every delegate before calling ProcessorRefresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI.Interfaces.Commands.Base;

namespace UI.BusinessLogic.DisplayProperties
{
    public class SimpleDropDownSelectorDisplayProperty<T> : DisplayProperty
    {
        private readonly Func<string> _getLabel;
        private readonly Action<List<T>> _modifyCollectionAction;
        private readonly Func<T, T, bool> _equalityChecker;
        public Func<object, string> OptionName { get; set; }
        private List<T> _itemsSource = new List<T>();
        private T _selectedItem;

        public SimpleDropDownSelectorDisplayProperty(
            Func<string> getLabel,
            DisplayPropertyTooltip tooltip,
            Func<List<T>> dataSource,
            Func<T> selectedItem,
            Func<T, T, bool> equality = null,
            Func<object, string> namer = null,
            Action<List<T>> modifyCollectionAction = null)
            : base(getLabel, tooltip)
        {
            _getLabel = getLabel;
            _modifyCollectionAction = modifyCollectionAction;
            DataSource = dataSource;
            SelectedFromDataSource = selectedItem;

            // The default checker treats a null current item as different from any value,
            // including null.
            _equalityChecker = equality ?? DefaultEqualityChecker;
            OptionName = namer ?? DefaultOptionName;

            ProcessorRefresh();
        }

        public List<T> ItemsSource
        {
            get { return _itemsSource; }
        }

        public T SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // This setter raises no PropertyChanged; only UpdateSelected announces
                // SelectedItem.
                if (_equalityChecker(_selectedItem, value))
                    return;

                _selectedItem = value;
                // Selections made during refresh are stored but run no command.
                if (InRefresh)
                    return;

                var tempToken = OnUserChanged?.Invoke();
                if (tempToken == null)
                    return;

                UpdateCommandDescriptionIfNeeded(tempToken);

                tempToken.Run();
            }
        }

        public Func<List<T>> DataSource { get; }
        public Func<T> SelectedFromDataSource { get; }
        public Func<ICommandBase> OnUserChanged { get; set; }

        private void UpdateItemsSource()
        {
            var ds = DataSource?.Invoke();
            // A null or empty result leaves the previous items in place, so refresh never empties
            // a filled list.
            if (ds == null || !ds.Any())
                return;

            // The delegate is called a second time, and that result is the one kept.
            _itemsSource = DataSource?.Invoke();
            if (!(_itemsSource?.Any() ?? false))
                return;

            // The callback receives the stored list itself, so any change it makes is what
            // ItemsSource exposes.
            _modifyCollectionAction?.Invoke(_itemsSource);
        }

        private void UpdateSelected()
        {
            var selected = SelectedFromDataSource();
            // Writes the field directly so the setter's command does not run.
            _selectedItem = selected;
            RaisePropertyChanged("SelectedItem");
        }

        private static bool DefaultEqualityChecker(T obj, T curSel)
        {
            return obj?.Equals(curSel) ?? false;
        }

        protected static string DefaultOptionName(object obj)
        {
            return obj.ToString();
        }

        public override bool IsVisible
        {
            get
            {
                var visChk = VisibilityCheck;
                // VisibilityCheck wins when set. Otherwise the property is visible only when the
                // data source yields at least one item, and a null source or result hides it.
                return visChk?.Invoke() ?? DataSource?.Invoke()?.Any() ?? false;
            }
        }

        protected override void OnRefresh()
        {
            // Stays set through the whole sequence, so no step in it counts as a user change.
            InRefresh = true;
            base.OnRefresh();
            UpdateItemsSource();
            UpdateSelected();
            RaisePropertyChanged("ItemsSource");
            RaisePropertyChanged("Label");
            InRefresh = false;
        }
    }
}
