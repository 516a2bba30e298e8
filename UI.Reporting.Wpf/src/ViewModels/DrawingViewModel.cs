/*
 * Keeps a page-numbered view of a DrawingToy in step with its DrawingToyViewModel. LoadFromToy
 * attaches to that view model, or defers through Facade.OnToyWrapped until it exists, and then
 * builds the item list. The list holds the children's drawing-item view models sorted from highest
 * ZIndex down; it is exposed as a List and mirrored into an observable collection on the
 * dispatcher. Two sets of subscriptions are kept: _toks for the view model's Refresh and Dispose
 * events, registered only when editable, and _zIndexListeners, which ask the Facade for a refresh
 * when any item's ZIndex changes. CleanUp, run on the Dispose event or on disposal, releases both
 * sets and clears ViewModel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.GDT;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingAnnotationViewModels;
using UI.Interfaces.Data;
using UI.Interfaces.UI;
using UI.Localization;
using UI.Reporting.Wpf.Views;
using UI.BusinessLogic;

namespace UI.Reporting.Wpf.ViewModels {
    public sealed class DrawingViewModel : ViewModelBase {
        /// <summary>
        /// Registrations on the current ViewModel. They are disposed on every reload and on cleanup
        /// so that a replaced view model no longer calls back into this one.
        /// </summary>
        private readonly List<IDisposable> _toks = new List<IDisposable>();
        private DrawingToyViewModel _viewModel;
        private List<IDisposable> _zIndexListeners;
        public List<DrawingItemBaseToyViewModel> DrawingItems { get; set; } = new List<DrawingItemBaseToyViewModel>();

        /// <summary>
        /// Written only by the dispatcher-queued Synchronize call in BuildItemList, so it can
        /// briefly lag behind DrawingItems.
        /// </summary>
        public ObservableCollection<DrawingItemBaseToyViewModel> DrawingItemsObservable { get; set; }
            = new ObservableCollection<DrawingItemBaseToyViewModel>();

        public List<TextBoxAnnotationViewModel> TextBoxAnnotationViewModelsForReporting { get; } =
            new List<TextBoxAnnotationViewModel>();

        public DrawingViewModel() : base() { }
        public DrawingViewModel(int pageNumber) : base() {
            PageNumber = pageNumber;
        }

        public DrawingToy Toy { get; set; }

        public DrawingToyViewModel ViewModel {
            get => _viewModel;
            // A change also raises DrawingNameForWindowTitle, because the title is derived from
            // the view model's DrawingType.
            set {
                if (value != _viewModel) {
                    _viewModel = value;
                    RaisePropertyChanged(nameof(ViewModel));
                    RaisePropertyChanged(nameof(DrawingNameForWindowTitle));
                }
            }
        }

        public int PageNumber { get; set; }

        public bool ContainsGraphics => DrawingItems.Any(di => di is DrawingGraphicalBaseToyViewModel);

        public void LoadFromToy(DrawingToy toy, bool readOnly = false) {
            // Drops earlier registrations first, so loading again does not stack handlers. A null
            // toy only clears them and leaves ViewModel as it was.
            _toks.ForEach(t => t.Dispose());
            _toks.Clear();
            Toy = toy;
            if (Toy != null) {
                ViewModel = Toy.GetViewModel() as DrawingToyViewModel;
                if (ViewModel != null)
                    LoadInternal(readOnly);
                else {
                    // The toy has no view model yet, so loading waits until the Facade reports the
                    // toy as wrapped and then reads the view model again.
                    Facade.OnToyWrapped(Toy, tvm => {
                        ViewModel = Toy.GetViewModel() as DrawingToyViewModel;
                        LoadInternal(readOnly);
                    });
                }
            }
        }

        private void LoadInternal(bool readOnly) {
            if (ViewModel != null) {
                ViewModel.ReadOnly = readOnly;
                RaisePropertyChanged(nameof(ViewModel));
                BuildItemList();
                // A read-only drawing is built once and never subscribed, so it does not follow
                // later Refresh or Dispose events.
                if (!readOnly) {
                    _toks.Add(ViewModel.EventManager.Register(ToyVmEvent.Refresh, BuildItemList));
                    _toks.Add(ViewModel.EventManager.Register(ToyVmEvent.Dispose, CleanUp));
                }
            }
        }

        private void CleanUp() {
            _toks.ForEach(t => t.Dispose());
            _toks.Clear();
            _zIndexListeners?.ForEach(t => t.Dispose());
            _zIndexListeners?.Clear();

            // Toy stays set here, so the BuildItemList call below still lists its children; only
            // the event subscriptions and the view model are dropped.
            ViewModel = null;
            RaisePropertyChanged(nameof(ViewModel));
            BuildItemList();
        }

        /// <summary>
        /// Orders items by descending ZIndex: values 1, 5, 3 sort to 5, 3, 1. List.Sort is not
        /// stable, so items with equal ZIndex may change their relative order.
        /// </summary>
        private class SortByZIndex : IComparer<DrawingItemBaseToyViewModel> {
            public int Compare(DrawingItemBaseToyViewModel a, DrawingItemBaseToyViewModel b) {
                if (a.ZIndex > b.ZIndex) {
                    return -1;
                }
                if (a.ZIndex < b.ZIndex) {
                    return 1;
                }
                return 0;
            }
        }

        private void BuildItemList() {
            // A new list replaces the old one, so bindings receive a new reference. When Toy is
            // null, the list stays empty and no change notifications are raised.
            DrawingItems = new List<DrawingItemBaseToyViewModel>();
            if (Toy != null) {
                DrawingItems.AddRange(Toy.GetChildren()
                    .Select(t => t.GetToy().GetViewModel() as DrawingItemBaseToyViewModel)
                    .Where(t => t != null)
                    .ToList());
                DrawingItems.Sort(new SortByZIndex());
                
                // Listeners on the previous items are disposed before new ones are added, so items
                // that have been removed stop triggering refreshes.
                _zIndexListeners?.ForEach(t => t.Dispose());
                _zIndexListeners?.Clear();
                _zIndexListeners = new List<IDisposable>();
                foreach (var v in DrawingItems) {
                    // Because the sort order depends on ZIndex, a ZIndex change on any item asks
                    // the Facade to refresh the whole drawing view model.
                    var tok = v.ObservePropertyChanged().Where(args => args.EventArgs.PropertyName == "ZIndex").Subscribe(
                        _ => { Facade.RequestRefresh(ViewModel); });
                    _zIndexListeners.Add(tok);
                }

                RaisePropertyChanged("DrawingItems");
                RaisePropertyChanged("ContainsGraphics");
                // The observable collection is updated through a queued dispatcher call rather
                // than inline.
                Dispatcher.BeginInvoke(new Action(() => {
                    DrawingItemsObservable.Synchronize(DrawingItems);
                }));
            }
        }

        /// <summary>
        /// For example, a translated type name of "Plan" gives "(Plan)". A null ViewModel or a null
        /// translation fails the type pattern and gives an empty string.
        /// </summary>
        public string DrawingNameForWindowTitle => ViewModel?.DrawingType.GetLocalizationKey().Translate() is string name
            ? "(" + name + ")"
            : string.Empty;

        protected override void OnDispose() {
            CleanUp();
            base.OnDispose();
        }

        public override void OnCultureChanged()
        {
            base.OnCultureChanged();
            // The title is a translated string, so it is raised again when the culture changes.
            RaisePropertyChanged("DrawingNameForWindowTitle");
        }
    }
}
