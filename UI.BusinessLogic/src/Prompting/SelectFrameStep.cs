/*
 * Lets the user pick a frame that passes a caller-supplied predicate, then runs a caller-supplied
 * command built from the chosen view model. Only object selection is allowed. A copy keeps both
 * delegates, so it filters and acts the same way.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    /// <summary>
    /// Handles selection of a frame that passes the given filter
    /// </summary>
    public class SelectFrameStep : SelectionStep
    {
        /// <summary>
        /// Builds the action for the picked frame. It may return null, and then the selection is
        /// accepted but nothing runs.
        /// </summary>
        private readonly Func<IToyViewModel, ICommandBase> _commandForSelectedFrame;
        /// <summary>
        /// An extra filter that applies only to toys that are already frames.
        /// </summary>
        private readonly Predicate<Toy> _isToySelectable;

        public SelectFrameStep(Func<IToyViewModel, ICommandBase> commandForSelectedFrame, Predicate<Toy> isToySelectable) : base(() => Strings.Select_reference_frame_)
        {
            _commandForSelectedFrame = commandForSelectedFrame;
            _isToySelectable = isToySelectable;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SelectFrameStep(_commandForSelectedFrame, _isToySelectable);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;
        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;
        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toy = toyVmCandidate.GetToy();
            // The && short-circuits, so the predicate is only called for FrameToy instances and
            // never sees other toy types.
            return toy is FrameToy && _isToySelectable(toy);
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects,
            SelectionSource selectionSource)
        {
            // Only the first selected object is used, and the cast assumes it is an IToyViewModel.
            var toyVm = (IToyViewModel)selectedObjects[0];
            var command = _commandForSelectedFrame(toyVm);
            // A null command from the factory is skipped, so the step finishes without changing
            // anything.
            if( command != null)
                await command.Run();
            return null;
        }
    }
}
