/*
 * Shows which working frame is active and gives the user a toggle button that starts a prompt
 * workflow to set a new one. Label and WorkingFrameIsInvalidOrDisconnected are computed on each
 * read from the facade's current working frame toy, and the button is built lazily on first read.
 * When the facade is swapped, the old button and notifier registration are dropped, a fresh
 * registration for working-frame Computed events is made, and bindings are told to re-read. Each
 * Computed event asks the facade to refresh this view model, and ProcessorRefresh re-raises the
 * label and status notifications.
 */
using System;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels
{
    public class SelectWorkingFrameViewModel : ViewModelBase
    {
        /// <summary>
        /// Registration token for Computed events; it is replaced on each facade swap and released
        /// on dispose.
        /// </summary>
        private IDisposable _computedToken;
        /// <summary>
        /// Cleared on facade swap so the next read of SelectWorkingFrame rebuilds it against the
        /// current facade.
        /// </summary>
        private PromptToggleButtonValue _selectWorkingFrame;

        public SelectWorkingFrameViewModel() : base(false, true)
        {
        }

        /// <summary>
        /// Null when there is no facade or no view model exists for the working frame toy.
        /// </summary>
        private IToyViewModel WorkingFrameToyVm =>
            Facade?.ViewModelForToy(Facade.Building.Converter.WorkingFrameToy);

        /// <summary>
        /// With no toy view model, falls back to a TextValue whose DataSource yields the invalid
        /// string.
        /// </summary>
        public ITextValue Label =>
            WorkingFrameToyVm?.Name ?? new TextValue(() => Facade, () => string.Empty) { DataSource = () => Strings.Invalid };

        [Refreshable]
        public PromptToggleButtonValue SelectWorkingFrame
        {
            get
            {
                if (_selectWorkingFrame == null)
                {
                    // Both text delegates read Label.BindableText when called, so the button text
                    // follows the label. The Workflow delegate builds a new PromptWorkflow with a
                    // fresh SetWorkingFrameStep each time it is invoked.
                    _selectWorkingFrame = new PromptToggleButtonValue(
                        () => Facade?.PromptingManager,
                        () => Label.BindableText,
                        () => Label.BindableText,
                        DisplayPropertyTooltip.None,
                        HorizontalAlignment.Left)
                    {
                        Workflow = () => new PromptWorkflow(Facade, new SetWorkingFrameStep(), () => Strings.Set_Working_Frame)
                    };
                }

                return _selectWorkingFrame;
            }
        }

        public bool WorkingFrameIsInvalidOrDisconnected
        {
            get
            {
                // The null-conditional chain yields null when there is no facade, which counts as
                // invalid below.
                var workingFrame = Facade?.Building.Converter.WorkingFrameToy;

                if (workingFrame == null)
                {
                    return true;
                }

                // False is returned only for a frame that exists, is connected and is valid.
                if (workingFrame.IsDisconnected() || !workingFrame.Valid)
                {
                    return true;
                }

                return false;
            }
        }

        public override void ProcessorRefresh()
        {
            RaisePropertyChanged(nameof(Label));
            RaisePropertyChanged(nameof(WorkingFrameIsInvalidOrDisconnected));
            base.ProcessorRefresh();
        }

        protected override void OnDispose()
        {
            _selectWorkingFrame?.Dispose();
            _computedToken?.Dispose();
            base.OnDispose();
        }

        protected override async Task OnFacadeSwappedOut(object param)
        {
            await base.OnFacadeSwappedOut(param);

            _selectWorkingFrame?.Dispose();
            _selectWorkingFrame = null;

            // The previous registration is released first, so at most one Computed handler from
            // this view model is active.
            _computedToken?.Dispose();

            if (Facade != null)
            {
                // The handler does no work itself; awaiting the completed task only satisfies the
                // async signature.
                _computedToken = Facade.WorkingFrameManager.Notifier.Register(WorkingFrameEvents.Computed, async _ =>
                {
                    Facade.RequestRefresh(this);
                    await Task.CompletedTask;
                });
            }

            // Raising SelectWorkingFrame makes bindings call its getter, which rebuilds the button
            // cleared above.
            RaisePropertyChanged(nameof(Label));
            RaisePropertyChanged(nameof(WorkingFrameIsInvalidOrDisconnected));
            RaisePropertyChanged(nameof(SelectWorkingFrame));
        }
    }
}
