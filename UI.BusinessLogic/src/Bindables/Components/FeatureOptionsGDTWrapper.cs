/*
 * Builds the list of GD&T check kinds a user can pick for the selected checks, and tracks the
 * chosen one. The constructor seeds the list with the current kind and adds every kind valid for
 * the first check's bucket. It then drops any kind that some other selected check's bucket does
 * not offer. Choosing a different entry removes the mixed-selection placeholder and forwards the
 * choice through SelectionChangedAction, which is still unset while the constructor runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UI.BusinessLogic.ViewModels.Base;
using GARSALIA.Core;
using GARSALIA.GDT;
using GARSALIA.Logging;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;

namespace UI.BusinessLogic.Bindables.Components
{
    public class FeatureOptionsGDTWrapper : RefreshableVmBase
    {
        private readonly Func<IList<GDTCheckToy>> _getCheckToys;
        private GDTCheckWrapperItem _selectedGeomCharacteristic;

        private SafeObservableCollection<GDTCheckWrapperItem> _geomCharacteristicsList;

        public IList<GDTCheckToy> CheckToys => _getCheckToys.Invoke();

        public FeatureOptionsGDTWrapper(Func<IList<GDTCheckToy>> getCheckToys)
        {
            _getCheckToys = getCheckToys;
            CreateWrapperItems();
        }

        private void CreateWrapperItems()
        {
            GDTCheckWrapperItem currentlySelected = null;
            // When every check shares the first check's runtime type, the current kind is that
            // type; otherwise a multi item stands for the mixed selection. An empty selection
            // passes All and wraps a null check.
            if (CheckToys.All(c => c.GetType() == CheckToys.FirstOrDefault()?.GetType()))
            {
                currentlySelected = new GDTCheckWrapperItem(CheckToys.FirstOrDefault());
            }
            else
            {
                currentlySelected = new MultiGDTCheckWrapperItem(CheckToys.FirstOrDefault());
            }
            // The selection is set before the list exists, so the setter's null-conditional access
            // to GeomCharacteristicsList skips removing any placeholder.
            SelectedGeomCharacteristic = currentlySelected;

            GeomCharacteristicsList = new SafeObservableCollection<GDTCheckWrapperItem>();
            GeomCharacteristicsList.Add(currentlySelected);

            var validBuckets = CheckToys.Select(c => c.GetFirstGDTBucketHolder()).Where(c => c != null).ToList();
            
            var wrappers = CreateWrappersItemsForGDTBucket(validBuckets.FirstOrDefault(), false);
            GeomCharacteristicsList.AddRange(wrappers);

            //keep only the checks that can be made for all the selected checks
            foreach (var wrappedItem in GeomCharacteristicsList.ToList())
            {
                // Keeps an item only if every other bucket offers its type, and this includes the
                // seeded current item. Example: the first bucket offers X, Y and Z, a second
                // offers X and Z, and the current kind is X; the list X, Y, Z becomes X, Z.
                if (!validBuckets.Skip(1).All(c => CreateWrappersItemsForGDTBucket(c, true).Any(wrapped => wrapped.CheckToy.GetType() == wrappedItem.CheckToy.GetType())))
                {
                    GeomCharacteristicsList.Remove(wrappedItem);
                }
            }
        }

        private List<GDTCheckWrapperItem> CreateWrappersItemsForGDTBucket(IGDTBucket bucket, bool ignoreCurrentSelected)
        {
            var wrappers = new List<GDTCheckWrapperItem>();
            var types = GeometryBehavior.ValidGdtCheckTypesForGDTBucketHolders(bucket.Yield());
            foreach (var type in types)
            {
                // The current kind is skipped so it is not listed twice, unless the selection is
                // mixed or the caller asks to ignore it, as the filtering pass does when comparing
                // buckets.
                if (_selectedGeomCharacteristic is MultiGDTCheckWrapperItem || ignoreCurrentSelected || (!(_selectedGeomCharacteristic is MultiGDTCheckWrapperItem) &&
                                                 _selectedGeomCharacteristic.CheckToy.GetType() != type))
                {
                    // A fresh check of each type is made through its parameterless constructor,
                    // only to carry the type for display and comparison.
                    GDTCheckToy check = (GDTCheckToy)Activator.CreateInstance(type);
                    wrappers.Add(new GDTCheckWrapperItem(check));
                }
            }
            return wrappers;
        }
        


        public GDTCheckWrapperItem SelectedGeomCharacteristic
        {
            get
            {
                return _selectedGeomCharacteristic;
            }
            set
            {
                if(_selectedGeomCharacteristic == value) return;
                _selectedGeomCharacteristic = value;
                //remove the multi mesage if we are unique
                var multi = GeomCharacteristicsList?.FirstOrDefault(g => g is MultiGDTCheckWrapperItem);
                // Once any entry other than the placeholder is chosen, the placeholder is removed,
                // so the mixed state cannot be chosen again.
                if (multi != value)
                {
                    GeomCharacteristicsList?.Remove(multi);
                }

                SelectionChanged(value);

                RaisePropertyChanged(nameof(SelectedGeomCharacteristic));
            }
        }

        public SafeObservableCollection<GDTCheckWrapperItem> GeomCharacteristicsList
        {
            get { return _geomCharacteristicsList; }
            set
            {
                _geomCharacteristicsList = value;
                RaisePropertyChanged(nameof(GeomCharacteristicsList));
            }
        }
        
        private void SelectionChanged(GDTCheckWrapperItem newItem)
        {
            SelectionChangedAction?.Invoke(newItem);
        }

        public Action<GDTCheckWrapperItem> SelectionChangedAction { get; set; }
    }
}
