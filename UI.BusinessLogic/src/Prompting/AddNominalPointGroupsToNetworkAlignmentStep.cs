/*
 * Lets the user pick point groups one at a time and copies each into the nominal points bucket of
 * an alignment network. The network comes from a delegate that is evaluated again on every check
 * and every copy. IsSelectable admits only PointGroupToy candidates that the ambiguity resolver
 * does not find already in that bucket. OnSelected copies the first holder of the first selected
 * toy there, and RepeatAfterSelection keeps the step prompting after each pick.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Core;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class AddNominalPointGroupsToNetworkAlignmentStep : SelectionStep
    {
        private readonly Func<AlignmentNetwork> _networkAlignmentFunc;

        public AddNominalPointGroupsToNetworkAlignmentStep(Func<AlignmentNetwork> networkAlignment)
            : base(() => Strings.SelectBundleReferencePoints)
        {
            _networkAlignmentFunc = networkAlignment;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new AddNominalPointGroupsToNetworkAlignmentStep(_networkAlignmentFunc);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toy = toyVmCandidate.GetToy();
            if (!(toy is PointGroupToy))
                return false;
            //Check not already been added
            if (AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(_networkAlignmentFunc().GetNominalPointsBucket().Yield(), toy))
                return false;
            return true;
        }

        protected override bool RepeatAfterSelection => true;

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // Only the first selected object is used, and its first holder rather than the point
            // group itself is copied.
            var selectedCubby = ((IToyViewModel)selectedObjects[0]).GetToy().GetFirstHolderOfMe();
            var copyCmd = new CopyCommand(Facade, selectedCubby.Yield(), _networkAlignmentFunc().GetNominalPointsBucket(), false);
            await copyCmd.Run();
            return null;
        }
    }
}
