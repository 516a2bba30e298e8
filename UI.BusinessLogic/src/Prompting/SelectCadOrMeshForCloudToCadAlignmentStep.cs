/*
 * Sets the reference CAD model or mesh for a cloud-to-CAD alignment by copying it into the
 * alignment's nominal input bucket through ReplaceInputs. If auto-pick is enabled and the document
 * holds exactly one CAD model, that model is used and the step completes without input. Confirming
 * with no selection deletes whatever the nominal bucket holds.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class SelectCadOrMeshForCloudToCadAlignmentStep : SelectionStep
    {
        private readonly Func<Alignment> _alignment;
        private readonly bool _automaticallyPickIfOneCadToy;

        public SelectCadOrMeshForCloudToCadAlignmentStep(Func<Alignment> alignment, bool automaticallyPickIfOneCadToy) : base(() => Strings.Select_CAD_or_Mesh_Reference_)
        {
            _alignment = alignment;
            _automaticallyPickIfOneCadToy = automaticallyPickIfOneCadToy;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SelectCadOrMeshForCloudToCadAlignmentStep(_alignment, _automaticallyPickIfOneCadToy);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes
        {
            get
            {
                return SelectionManager.SelectionModes.Object;
            }
        }

        public override bool IsSelectable(IToyViewModel candidate)
        {
            var toy = candidate.GetToy();
            // A CAD model or mesh already in the nominal bucket, or whose counterpart is there,
            // cannot be picked again.
            return (toy is CADToy || toy is MeshToy) && !AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(_alignment().GetNominalInputBucket().YieldList(), toy);
        }

        protected override async Task OnBegin()
        {
            // Relies on FacadeContentInfo's count. The model itself is then looked up among all
            // descendants of the root, not only its direct children.
            if (_automaticallyPickIfOneCadToy && Facade.FacadeContentInfo.CadToyCount == 1)
            {
                var cadToy = Facade.Building.Root.GetSpecificDescendentToys<CADToy>().First();
                await ReplaceInputs(cadToy);
                RequiresInput = false;
                await StepComplete(null);
                return;
            }
            // The base OnBegin runs only on the interactive path. The auto-pick path returns
            // before reaching it.
            await base.OnBegin();
        }

        public override async Task<IEnumerable<IPromptStep>> PromptConfirmedWithNoSelection()
        {
            // Clearing the bucket's cubbies leaves the alignment with no reference.
            var cmd = new DeleteCommand(Facade, _alignment().GetNominalInputBucket().GetChildCubbies(), DeletionMode.Default);
            await cmd.Run();

            return null;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            var toy = ((IToyViewModel)selectedObjects[0]).GetToy();

            await ReplaceInputs(toy);

            return null;
        }

        private async Task ReplaceInputs(Toy toy)
        {
            // Passes true as CopyCommand's last argument. The copy source is the toy's first
            // holder.
            await new CopyCommand(Facade, new[] { toy.GetFirstHolderOfMe() }, _alignment().GetNominalInputBucket(), true).Run();
        }
    }
}
