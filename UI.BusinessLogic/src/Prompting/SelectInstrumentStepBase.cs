/*
 * Shared base for steps that pick an instrument. It allows object selection only and applies an
 * optional filter. It casts the first selected toy to Instrument and runs whatever command the
 * subclass builds for it. Enter with nothing selected returns a fresh copy, so the prompt repeats
 * unless a subclass overrides that.
 */
using System;
using System.Collections.Generic;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Threading.Tasks;
using GARSALIA.Core;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;

namespace UI.BusinessLogic.Prompting
{
    /// <summary>
    /// Subclasses supply GetCommandFromSelectedObjects and may add an OnBegin.
    /// </summary>
    public abstract class SelectInstrumentStepBase : SelectionStep
    {
        /// <summary>
        /// When set, this filter decides selectability on its own, replacing the default Instrument
        /// type check.
        /// </summary>
        protected readonly Func<Toy, bool> _optionalSelectableFilter;

        public SelectInstrumentStepBase(Func<string> promptText, Func<Toy, bool> optionalSelectableFilter = null) : base(promptText)
        {
            _optionalSelectableFilter = optionalSelectableFilter;
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;
        public override async Task<IEnumerable<IPromptStep>> PromptConfirmedWithNoSelection()
        {
            // Re-queues an identical step, which makes a selection mandatory.
            return MakeCopy().Yield();
        }

        /// <summary>
        /// Maps the chosen instrument to the command that applies it. OnSelected calls it, and some
        /// subclasses also call it from OnBegin.
        /// </summary>
        public abstract Func<Instrument, ICommandBase> GetCommandFromSelectedObjects { get; }

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toy = toyVmCandidate.GetToy();
            // With a filter, its answer is used as is and the Instrument check is skipped. Without
            // one, only Instrument toys are selectable.
            return _optionalSelectableFilter?.Invoke(toy) ?? toy is Instrument;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            var toyVm = (IToyViewModel)selectedObjects[0];
            // Only the first selected object is used, cast to Instrument.
            var instrument = (Instrument)toyVm.GetToy();
            await GetCommandFromSelectedObjects(instrument).Run();
            return null;
        }

    }
}
