/*
 * Lets the user pick instruments one at a time and copies each into the instruments bucket of an
 * alignment network. The network is fetched through a delegate on every check and every copy, so
 * it resolves to whatever network the delegate returns at that moment. IsSelectable admits only
 * instruments that the ambiguity resolver does not find already in that bucket. OnSelected copies
 * the holder of the first selected instrument there, and RepeatAfterSelection keeps the prompt
 * going for further picks.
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
    public class AddInstrumentsToNetworkAlignmentStep : SelectionStep
    {
        private readonly Func<AlignmentNetwork> _networkAlignmentFunc;

        public AddInstrumentsToNetworkAlignmentStep(Func<AlignmentNetwork> getNetworkAlignment)
            : base(() => Strings.SelectInstrumentsForNetworkAlignmentPrompt)
        {
            _networkAlignmentFunc = getNetworkAlignment;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new AddInstrumentsToNetworkAlignmentStep(_networkAlignmentFunc);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toy = toyVmCandidate.GetToy();
            if (!(toy is Instrument))
                return false;
            //Check not already been added
            if (AmbiguityResolver.IsCounterpartOrCandidateAlreadyInBuckets(_networkAlignmentFunc().GetInstrumentsBucket().Yield(), toy))
                return false;
            return true;
        }

        protected override bool RepeatAfterSelection => true;

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // Only the first selected object is used; the cast relies on IsSelectable having
            // admitted only instruments.
            var selectedInstrument = ((Instrument)((IToyViewModel)selectedObjects[0]).GetToy());
            var selectedCubby = selectedInstrument.GetFirstHolderOfMe();
            // The instrument's first holder, not the instrument itself, is what gets copied into
            // the bucket.
            var copyCmd = new CopyCommand(Facade, selectedCubby.Yield(), _networkAlignmentFunc().GetInstrumentsBucket(), false);
            await copyCmd.Run();
            return null;
        }
    }
}
