/*
 * Lets the user add several physical objects, but not clouds, to a list that the caller owns and
 * that is used for CAD export. Selected objects are appended to that shared list. Later
 * selectability checks reject anything already in it, which prevents duplicates.
 */
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;

namespace UI.BusinessLogic.Prompting
{
    public class SelectCadExportItemsStep : SelectionStep
    {
        /// <summary>
        /// Owned by the caller and mutated in place. Copies made by OnMakeCopy append to the same
        /// list.
        /// </summary>
        private readonly List<PhysicalToy> _holder;

        public SelectCadExportItemsStep(List<PhysicalToy> holder, Func<string> promptText) : base(promptText)
        {
            _holder = holder;
        }

        protected override IPromptStep OnMakeCopy() => new SelectCadExportItemsStep(_holder, _promptText);

        public override bool AllowMultipleSelection => true;
        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var baseToy = toyVmCandidate.GetToy();
            var toy = baseToy as PhysicalToy;
            if (toy == null) return false;
            // Cloud toys are PhysicalToys too, so they must be excluded explicitly after the type
            // check.
            if (baseToy is CloudToy) return false;

            //Prevent cicular references and duplicates in selections.
            if (_holder.Contains(toy)) return false;

            return true;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // The as-cast is safe in practice because IsSelectable already admitted only
            // PhysicalToys.
            _holder.AddRange(selectedObjects.Select(s => ((IToyViewModel)s).GetToy() as PhysicalToy));
            return null;
        }
    }
}
