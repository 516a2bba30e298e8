/*
 * Keeps the overlay's list of callout view models in step with a supplied factory delegate. On
 * each processor refresh the delegate is called again. The stored list is replaced, and a
 * CalloutsUpdated event is fired, only when the membership of the new list differs from the old
 * one, so listeners are not notified when nothing changed.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using GARSALIA.Core;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.ViewModels.Base;
using UI.Data.Data;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;

namespace UI.Graphics3D.ViewModels
{
    public class CalloutOverlayViewModel : PaneViewModelBase, ICalloutOverlayViewModel
    {
        private readonly Func<IEnumerable<CalloutCubbyViewModel>> _getCalloutCubbyViewModels;
        private EventManager<CalloutOverlayEvent> _updateManager;

        public List<CalloutCubbyViewModel> CalloutCubbyVms { get; private set; } = new List<CalloutCubbyViewModel>();

        public IGraphicsPaneViewModel GraphicsPaneViewModel { get; }

        public EventManager<CalloutOverlayEvent> UpdateManager =>
            _updateManager ?? (_updateManager = new EventManager<CalloutOverlayEvent>(CalloutOverlayEvent.CalloutsUpdated));

        public CalloutOverlayViewModel(IFacade facade, Func<IEnumerable<CalloutCubbyViewModel>> getCalloutCubbyViewModels, IGraphicsPaneViewModel paneVm) : base(facade, false, false, false)
        {
            _getCalloutCubbyViewModels = getCalloutCubbyViewModels;
            GraphicsPaneViewModel = paneVm;
        }

        public override void ProcessorRefresh()
        {
            SetupCalloutToyVms();
            base.ProcessorRefresh();
        }

        private void SetupCalloutToyVms()
        {
            var newVms = _getCalloutCubbyViewModels().ToList();

            // Compares membership in both directions and ignores order and duplicate counts, using
            // the view models' own equality. For example, [A,B] against [B,A] fires nothing, while
            // [A] against [A,B] replaces the list and fires.
            if (CalloutCubbyVms.Any(c => !newVms.Contains(c)) || newVms.Any(c => !CalloutCubbyVms.Contains(c)))
            {
                CalloutCubbyVms = newVms;
                UpdateManager.Fire(CalloutOverlayEvent.CalloutsUpdated);
            }
        }
    }
}
