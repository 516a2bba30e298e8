/*
 * Defines prompt steps for picking point clouds or individual cloud points. A shared base limits
 * object picks to CloudBundle toys, and each subclass narrows that further and puts its result in
 * a holder the caller supplies: a single ToyHolder, a growing list, or, for point picks, a
 * RemoveCloudPointsCommand that runs at once. OnMakeCopy hands the same holder objects to each
 * copy, so the original step, its copies and the caller all read and write shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;

namespace UI.BusinessLogic.Prompting
{
    /// <summary>
    /// Base for cloud-object steps: ambiguous picks resolve as cloud bundles in both basic and
    /// advanced prompting, and only CloudBundle toys pass the selectability test.
    /// </summary>
    public abstract class SelectCloudStepBase : SelectionStep
    {
        protected SelectCloudStepBase(Func<string> promptText) : base(promptText)
        {
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;
        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.AssumeCloudBundle;
        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.AssumeCloudBundle;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toy = toyVmCandidate.GetToy();
            if (!(toy is CloudBundle)) return false;
            return true;
        }
    }

    public class SelectFixedOrMovingCloudForCloudToCloudAlignmentStep : SelectCloudStepBase
    {
        /// <summary>
        /// Receives the chosen cloud. The caller and every copy share it, and each selection
        /// overwrites it.
        /// </summary>
        private readonly ToyHolder<CloudBundle> _holder;
        /// <summary>
        /// Holders whose current clouds are excluded; null means nothing is excluded. The holders
        /// are read at test time, so one filled after construction still takes effect.
        /// </summary>
        private readonly List<ToyHolder<CloudBundle>> _holdersOfCloudsThatShouldntBeSelectable;

        public SelectFixedOrMovingCloudForCloudToCloudAlignmentStep(Func<string> promptText, ToyHolder<CloudBundle> holder, List<ToyHolder<CloudBundle>> holdersOfCloudsThatShouldntBeSelectable = null ) : base(promptText)
        {
            _holder = holder;
            _holdersOfCloudsThatShouldntBeSelectable = holdersOfCloudsThatShouldntBeSelectable;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SelectFixedOrMovingCloudForCloudToCloudAlignmentStep(_promptText, _holder, _holdersOfCloudsThatShouldntBeSelectable);
        }

        #region Overrides of SelectCloudStepBase

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            // The base type check runs first, so the loop only compares clouds. A candidate is
            // rejected if any listed holder currently holds that same toy, compared with ==.
            if (!base.IsSelectable(toyVmCandidate)) return false;

            if (_holdersOfCloudsThatShouldntBeSelectable == null) return true;
            foreach (var h in _holdersOfCloudsThatShouldntBeSelectable)
            {
                if (h.Toy == toyVmCandidate.GetToy()) return false;
            }
            return true;
        }

        #endregion

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // Only the first selected object is taken, and IsSelectable has already ensured it
            // wraps a CloudBundle.
            _holder.Toy = (CloudBundle)((IToyViewModel)selectedObjects[0]).GetToy();
            return null;
        }

        public override async Task<IEnumerable<IPromptStep>> PromptConfirmedWithNoSelection()
        {
            // Confirming with nothing selected returns this step itself as the only follow-up step
            // instead of leaving the holder empty.
            return this.Yield();
        }
    }

    public class SelectManyCloudsStep : SelectCloudStepBase
    {
        private readonly List<CloudBundle> _holder;
        /// <summary>
        /// The last cloud this instance added, kept so that OnUndo takes back exactly that pick.
        /// </summary>
        private CloudBundle _added;

        public SelectManyCloudsStep(Func<string> promptText, List<CloudBundle> holder) : base(promptText)
        {
            _holder = holder;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SelectManyCloudsStep(_promptText, _holder);
        }

        protected override bool RepeatAfterSelection { get { return true; } }

        #region Overrides of SelectCloudStepBase
        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toy = toyVmCandidate.GetToy();
            var cloud = toy as CloudBundle;
            if (cloud == null) return false;

            if (_holder.Contains<Toy>(toy)) return false;
            // Rejects clouds already picked and any cloud in an ancestor or descendant relation
            // with a picked one, so picked clouds never nest. For example, with bundle A picked,
            // its child B fails the second check because A is on B's path to root, and A's parent
            // fails the first check.
            foreach (var h in _holder)
            {
                if (h.IsThingInPathsToRoot(cloud)) return false;
                if (cloud.IsThingInPathsToRoot(h)) return false;
            }

            return true;
        }
        #endregion
        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            var toy = (CloudBundle)((IToyViewModel)selectedObjects[0]).GetToy();
            _added = toy;
            _holder.Add(toy);
            return null;
        }

        /// <summary>
        /// Removes only the latest cloud this instance added. If nothing was added, _added is null
        /// and Remove finds nothing to remove.
        /// </summary>
        protected override void OnUndo()
        {
            _holder.Remove(_added);
        }
    }

    public class DeleteCloudPointsStep : SelectionStep
    {
        private readonly HashSet<CloudPointSelection> _holder;

        public DeleteCloudPointsStep(Func<string> promptText, HashSet<CloudPointSelection> holder) : base(promptText)
        {
            _holder = holder;
        }

        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.None;
        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.None;
        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.CloudComponent;
        public override bool AllowMultipleSelection => true;
        protected override bool RepeatAfterSelection => true;

        /// <summary>
        /// Takes the base features and turns on per-point results, so a cloud pick returns
        /// individual points rather than the whole cloud.
        /// </summary>
        public override GARSALIA.Graphics.SelectionModeFeatures MouseGeomSelectionFeatures
        {
            get
            {
                var pointsToys = base.MouseGeomSelectionFeatures;
                pointsToys.CloudSelectionReturnIndividualPoints = true;
                return pointsToys;
            }
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new DeleteCloudPointsStep(_promptText, _holder);
        }


        /// <summary>
        /// Only a CloudToy whose points RemoveCloudPointsCommand reports as deletable can take part
        /// in component selection.
        /// </summary>
        public override bool IsToyValidForComponentSelection(Toy toy)
        {
            CloudToy cloudToy = toy as CloudToy;

            if (cloudToy == null) return false;
            return RemoveCloudPointsCommand.CanPointsBeDeletedFromCloud(cloudToy);
        }

        protected override bool IsSelectable(CloudSelection cloudSelection)
        {
            return true;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // Objects that are not CloudSelection are silently dropped, and if none remain no
            // command runs. All remaining selections go into one RemoveCloudPointsCommand, which
            // is awaited before the step returns.
            var pointsSelections = new List<ICloudSelection>();
            foreach (var obj in selectedObjects)
            {
                CloudSelection s = obj as CloudSelection;
                if (s != null) pointsSelections.Add(s);
            }
            if (pointsSelections.Any())
            {
                var cmd = new RemoveCloudPointsCommand(Facade, pointsSelections);
                await cmd.Run();
            }

            return null;
        }
    }
}
