/*
 * Tracks the open watch windows in one static map, keyed by the watch window toy, where each toy
 * has a list of view model bundles. Show builds a view model and asks the workspace manager for a
 * pane. Only when the pane is added does it register the view model and send it an initial probe
 * update. Per-instrument calls (close, rename, probe update, validity) find windows by the view
 * model's Instrument. Per-toy calls take the first registered view model whose Toy matches.
 * Closing removes the bundle, drops the key when its list becomes empty, and closes the transient
 * pane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables.Instruments;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Injection;
using UI.Interfaces.Managers;

namespace UI.BusinessLogic.Managers
{
    public static class WatchWindowManager
    {
        /// <summary>
        /// One toy can map to several bundles; a key exists only while its list is non-empty.
        /// </summary>
        private static readonly GarsaliaThreadSafeDictionary<WatchWindowToy, List<WatchWindowBundle>> WatchWindowLookup = new();

        public static async void Show(WatchWindowToy toy, Instrument instrument)
        {
            if (toy == null)
                return;
            var vm = new WatchWindowViewModel(toy.GetFacade(), toy, instrument);
            // A view model whose pane is not added is never registered, so no later lookup returns
            // it.
            if (IoC.Current.Container.GetInstance<IWorkspaceManager>().AddPane(PaneType.WatchWindow, vm, toy))
                PositionAndShowWindow(vm);
        }

        private static void PositionAndShowWindow(WatchWindowViewModel wwViewModel)
        {
            var bundle = new WatchWindowBundle
            {
                vm = wwViewModel
            };
            // Locks the map so the check-then-add for a toy happens as one step.
            lock (WatchWindowLookup)
                if (WatchWindowLookup.ContainsKey(wwViewModel.Toy))
                    WatchWindowLookup[wwViewModel.Toy].Add(bundle);
                else
                    WatchWindowLookup.Add(wwViewModel.Toy, new List<WatchWindowBundle>{ bundle });
            // Called after registration, so the window already shows data when it appears.
            wwViewModel.ReceiveProbeUpdate();
        }

        public static void CloseWatchWindows(Instrument toy)
        {
            foreach (var vm in MyWatchWindows(toy))
                CloseWatchWindow(vm.vm);
        }

        /// <summary>
        /// If the toy has no registered window, the lookup yields null and the overload does
        /// nothing.
        /// </summary>
        public static void CloseWatchWindow(WatchWindowToy toy)=> CloseWatchWindow(FindMyWindowModel(toy));

        public static void CloseWatchWindow(WatchWindowViewModel vm)
        {
            if (vm != null)
            {
                lock (WatchWindowLookup)
                    if (WatchWindowLookup.ContainsKey(vm.Toy))
                    {
                        // Bundles are matched by reference to the view model.
                        var bundle = WatchWindowLookup[vm.Toy].FirstOrDefault(w => w.vm == vm);
                        if (bundle != null)
                        {
                            WatchWindowLookup[vm.Toy].Remove(bundle);
                            // Removing the empty list keeps ContainsKey true only for toys that
                            // still have windows.
                            if (WatchWindowLookup[vm.Toy].Count == 0)
                                WatchWindowLookup.Remove(vm.Toy);
                        }
                    }

                // The pane is closed even if the view model was not found in the map.
                IoC.Current.Container.GetInstance<IWorkspaceManager>().CloseTransientPane(vm);
            }
        }

        public static void NotifyWindowThatToyHasChanged(WatchWindowToy wwToy)
        {
            var vm = FindMyWindowModel(wwToy);
            vm?.Facade.RequestRefresh(vm);
        }

        /// <summary>
        /// Returns null when the toy has no window. For example, Mag returns DeltaMagDisplay, and
        /// any component not listed throws InvalidOperationException.
        /// </summary>
        public static double? GetCurrentDeltaInDisplayButWithoutOffsets(WatchWindowToy toy, WatchWindowComponent component) 
        {
            var vm = FindMyWindowModel(toy);
            if (vm == null)
                return null;
            return component switch
            {
                WatchWindowComponent.X => vm.DeltaXDisplay,
                WatchWindowComponent.Y => vm.DeltaYDisplay,
                WatchWindowComponent.Z => vm.DeltaZDisplay,
                WatchWindowComponent.Mag => vm.DeltaMagDisplay,
                WatchWindowComponent.R => vm.DeltaRDisplay,
                WatchWindowComponent.Theta => vm.DeltaThetaDisplay,
                _ => throw new InvalidOperationException(),
            };
        }

        public static void RefreshInstrumentName(Instrument inst)
        {
            foreach (var vm in MyWatchWindows(inst))
            {
                // Raises change notification on the header so it shows the new instrument name.
                vm.vm.RaisePropertyChanged("WindowHeaderString");
                vm.vm.ProcessProbeUpdate();
            }
        }

        public static void ReceiveProbeUpdate(Instrument inst)
        {
            foreach (var vm in MyWatchWindows(inst))
            {
                vm.vm.ReceiveProbeUpdate();
            }
        }

        public static void SetValid(Instrument instrument, bool isValid, bool minimize = false)
        {
            if (MyWatchWindows(instrument).Any())
                foreach (var vm in MyWatchWindows(instrument))
                    vm.vm.SetValid(isValid);
        }

        /// <summary>
        /// Searches every bundle across all toys and returns the first view model whose Toy equals
        /// the given toy, or null.
        /// </summary>
        private static WatchWindowViewModel FindMyWindowModel(WatchWindowToy toy)=>
            WatchWindowLookup.Values.SelectMany(w => w).FirstOrDefault(w => w.vm.Toy == toy)?.vm;

        private static List<WatchWindowBundle> MyWatchWindows(Instrument inst)
        {
            if (inst == null)
                return new List<WatchWindowBundle>();
            // Builds a new list, so callers can close windows while looping over it; a null
            // instrument gives an empty list.
            return WatchWindowLookup.Where(k => k.Value.Any(t => t.vm.Instrument == inst)).SelectMany(k => k.Value).ToList();
        }

        private static void RemoveAllWatchWindows()
        {
            // Keys and lists are copied with ToList first, because CloseWatchWindow removes
            // entries from the map during the loop.
            foreach (var toy in WatchWindowLookup.Keys.ToList())
                foreach (var vm in WatchWindowLookup[toy].ToList())
                    CloseWatchWindow(vm.vm.Toy);
            WatchWindowLookup.Clear();
        }

        /// <summary>
        /// Holder for one registered view model in a toy's list.
        /// </summary>
        private class WatchWindowBundle
        {
            public WatchWindowViewModel vm;
        }
    }
}
