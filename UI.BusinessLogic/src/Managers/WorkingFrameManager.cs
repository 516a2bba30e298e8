/*
 * Tracks the building converter's working frame and passes its changes and computations on through
 * Notifier. It keeps a single subscription to the Computed event of the current frame's view
 * model. The constructor subscribes to the initial frame once it is wrapped, and SetWorkingFrame
 * swaps the subscription when the frame changes. After each computation it shows one persistent
 * warning toast while the frame is invalid and removes that toast when the frame becomes valid
 * again. Dispose releases the subscription.
 */
using System;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Managers
{
    public class WorkingFrameManager : GarsaliaLightVmBase, IWorkingFrameManager
    {
        /// <summary>
        /// Starts in the Initialized state; Changed and Computed are fired with the frame toy.
        /// </summary>
        public AsyncEventManager<WorkingFrameEvents> Notifier { get; } = new AsyncEventManager<WorkingFrameEvents>(WorkingFrameEvents.Initialized);
        private readonly IFacade _facade;

        public WorkingFrameManager(IFacade facade)
        {
            _facade = facade;
            // The handler always reads the converter's current working frame, and the token is
            // stored only when the wrap callback runs.
            _facade.OnToyWrapped(_facade.Building.Converter.WorkingFrameToy, vm => { _token = vm.EventManager.Register(ToyVmEvent.Computed, async () => await OnComputedHandler(_facade.Building.Converter.WorkingFrameToy)); });
        }

        public async Task SetWorkingFrame(FrameToy toy)
        {
            // Checked before the null test, so passing null while the current frame is also null
            // returns without throwing.
            if (_facade.Building.Converter.WorkingFrameToy == toy)
                return;
            if (toy == null)
                throw new ArgumentNullException(nameof(toy));
            if (!toy.Valid)
                throw new ArgumentException("Toy '" + toy.Name + "' is an invalid frame!");
            var wrapper = _facade.WaitForToyToBeWrapped(toy);
            // Resets the toast flag and removes any toast tied to the old frame, because toasts
            // are keyed by the frame toy.
            _toastedInvalidState = false;
            Aggregator.GetEvent<KillToastEvent>().Publish(_facade.Building.Converter.WorkingFrameToy);
            // Drops the old frame's subscription so its computations no longer fire events.
            _token?.Dispose();
            _facade.Building.Converter.WorkingFrameToy = toy;
            _token = wrapper.EventManager.Register(ToyVmEvent.Computed, async () => await OnComputedHandler(toy));
            // Changed fires only after the converter points at the new frame and the new
            // subscription exists.
            await Notifier.Fire(WorkingFrameEvents.Changed, toy);
        }

        private IDisposable _token;
        /// <summary>
        /// True while an invalid-frame toast is showing, so each invalid period raises only one
        /// toast.
        /// </summary>
        private bool _toastedInvalidState;
        private async Task OnComputedHandler(FrameToy toy)
        {
            await Notifier.Fire(WorkingFrameEvents.Computed, toy);

            // set toast after Computed is published on bus
            if (toy.Valid)
            {
                // A kill is sent only when a toast was actually shown.
                if (_toastedInvalidState)
                    Aggregator.GetEvent<KillToastEvent>().Publish(toy);
                _toastedInvalidState = false;
            }
            else if (!toy.Valid && !_toastedInvalidState)
            {
                // ToastID is the frame toy, so a KillToastEvent published with the same toy
                // removes this toast.
                var payload = new ShowToastPayload(Strings.Invalid_Active_Frame, Strings.ActiveFrameInvalid, ToastSeverity.Warning)
                {
                    ToastDuration = TimeSpan.Zero,
                    ToastID = toy
                };

                Aggregator.GetEvent<ShowToastEvent>().Publish(payload);
                _toastedInvalidState = true;
            }
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            // Runs after the base cleanup and stops the current frame's Computed callbacks.
            _token?.Dispose();
        }
    }
}
