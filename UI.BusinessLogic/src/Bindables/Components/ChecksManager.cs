/*
 * Keeps a thread-safe set of check wrappers in step with the check toys supplied by a delegate.
 * Wrappers whose toy is gone are dropped and new toys get a wrapper. The set is then copied on the
 * dispatcher into the bindable AvailableChecks collection, and a refresh is requested for each
 * entry. This sync runs at construction and on every ProcessorRefresh. SelectableGDTWrapper wraps
 * the cubby holding a check and exposes descriptors for the check and its parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Settings;

namespace UI.BusinessLogic.Bindables.Components
{
    public class ChecksManager : RefreshableVmBase
    {
        private readonly IFacade _facade;
        private readonly Func<List<GDTCheckToy>> _checkToys;

        /// <summary>
        /// Calls the delegate on every access. SetupAvailableChecks reads it once, so both loops
        /// work on the same snapshot.
        /// </summary>
        public List<GDTCheckToy> CheckToys => _checkToys.Invoke();

        public SafeObservableCollection<SelectableGDTWrapper> AvailableChecks { get; } = new SafeObservableCollection<SelectableGDTWrapper>();

        private GarsaliaThreadSafeHashSet<SelectableGDTWrapper> Checks { get; } = new GarsaliaThreadSafeHashSet<SelectableGDTWrapper>();

        public ChecksManager(IFacade facade, Func<List<GDTCheckToy>> checkToys)
        {
            _facade = facade;
            _checkToys = checkToys;
            SetupAvailableChecks();
        }

        /// <summary>
        /// Reads the background set, which is updated synchronously, so this value is current even
        /// before the queued copy into AvailableChecks has run.
        /// </summary>
        public bool HasChecks => Checks.Any();

        private void SetupAvailableChecks()
        {
            var availableToys = CheckToys;
            // Removes entries from the set while enumerating it; this depends on
            // GarsaliaThreadSafeHashSet allowing that.
            foreach (var check in Checks)
            {
                if (!availableToys.Contains(check.CheckToy))
                {
                    Checks.Remove(check);
                }
            }

            foreach (var check in availableToys)
            {
                // Matches by toy reference. The new wrapper stores the toy's holder cubby, and its
                // CheckToy reads that cubby's Data back, so the next sync recognises the toy and
                // does not add it again.
                if (Checks.All(c => c.CheckToy != check))
                {
                    Checks.Add(new SelectableGDTWrapper(_facade, check.GetFirstHolderOfMe()));
                }
            }

            // BeginInvoke queues the copy, so the UI-bound collection only changes on the
            // dispatcher thread, after this method has returned. Every wrapper is then given its
            // own refresh request; this call is skipped when there is no facade.
            Dispatcher.BeginInvoke(new Action(() =>
             {
                 AvailableChecks.Synchronize(Checks.ToList());
                 AvailableChecks.ForEach(a =>
                 {
                     _facade?.RequestRefresh(a);
                 });
             }));
        }

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            SetupAvailableChecks();
            // HasChecks is computed from the set rather than stored, so it has to be raised after
            // each sync.
            RaisePropertyChanged(nameof(HasChecks));
        }
    }

    public class SelectableGDTWrapper : RefreshableVmBase
    {
        private readonly IFacade _facade;

        public Cubby GDTCheckToyCubby { get; }
        /// <summary>
        /// Null when there is no cubby, or when the cubby's data is not a GDTCheckToy.
        /// </summary>
        public GDTCheckToy CheckToy => GDTCheckToyCubby?.Data as GDTCheckToy;

        [Refreshable]
        public Facade.CubbyViewModel CheckToyDescriptor => GDTCheckToyCubby?.GetViewModel(_facade);

        [Refreshable]
        public Facade.CubbyViewModel ParentDescriptor => (CheckToy?.GetFirstGDTBucketHolder() as Toy)?.GetFirstHolderOfMe()?.GetViewModel(_facade);

        public SelectableGDTWrapper(IFacade facade, Cubby gdtCheckCubby)
        {
            _facade = facade;
            GDTCheckToyCubby = gdtCheckCubby;
        }

        public override bool Equals(object obj)
        {
            // Two wrappers are equal when their cubbies compare equal with ==.
            return obj is SelectableGDTWrapper wrapper && GDTCheckToyCubby == wrapper.GDTCheckToyCubby;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
