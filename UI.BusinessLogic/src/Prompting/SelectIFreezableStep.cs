/*
 * Lets the user pick any toy that implements IFreezable and stores it in a caller-owned ToyHolder.
 * The stored value comes from an `as` cast to MetrologyBuildingToy. An IFreezable of another type
 * therefore leaves null in the holder. No command runs, so the holder is written directly.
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

namespace UI.BusinessLogic.Prompting
{
    /// <summary>
    /// Selects a Freezable.
    /// </summary>
    public class SelectIFreezableStep : SelectionStep
    {
        private readonly ToyHolder<MetrologyBuildingToy> _holder;

        /// <summary>
        /// The prompt string is captured in the lambda, so it stays fixed for the life of this
        /// step.
        /// </summary>
        public SelectIFreezableStep(ToyHolder<MetrologyBuildingToy> holder, string promptText) : base(() => promptText)
        {
            _holder = holder;
        }

        protected override IPromptStep OnMakeCopy()
        {
            // PromptText is read back and wrapped again, so the copy keeps the same prompt and
            // writes to the same holder.
            return new SelectIFreezableStep(_holder, PromptText);
        }

        /// <summary>
        /// Basic and advanced prompting use the same flags, so ambiguity handling does not depend
        /// on the prompting mode.
        /// </summary>
        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.AssumeConstructions | AmbiguityResolutionBehavior.AssumeCloudBundle;
        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.AssumeConstructions | AmbiguityResolutionBehavior.AssumeCloudBundle;
        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;
        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            return toyVmCandidate.GetToy() is IFreezable;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects,
            SelectionSource selectionSource)
        {
            var toyVm = (IToyViewModel) selectedObjects[0];
            // Overwrites any toy the holder held before. One selection replaces the previous one.
            _holder.Toy = toyVm.GetToy() as MetrologyBuildingToy;
            return null;
        }
    }
}
