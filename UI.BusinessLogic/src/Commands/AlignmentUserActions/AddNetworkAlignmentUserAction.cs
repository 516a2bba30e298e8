/*
 * Runs a prompt wizard that adds a bundle (network) alignment, shows its properties, then collects
 * instruments, point groups and nominal point groups before making it active. AddToyStep fills the
 * holder, and every later step reads holder.Toy through a lambda so it sees the toy only after it
 * exists.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands.AlignmentUserActions
{
    public class AddNetworkAlignmentUserAction : SubscribingUserAction
    {
        protected override Subscriptions Subscription { get; } = Subscriptions.Prompting | Subscriptions.InstrumentExistenceInFacade;

        protected override async Task OnExecute()
        {
            // ActivateAfterAdd is false, so the new alignment is not activated on creation;
            // activation happens only in the final SetAlignmentActiveStep.
            var networkAlingmentCmd = new AddNetworkAlignmentCommand(Facade) { ActivateAfterAdd = false };
            var holder = new ToyHolder<AlignmentNetwork>();
            var addNetworkAlignment = new AddToyStep<AlignmentNetwork>(() => networkAlingmentCmd, holder);
            var showProperties = new ShowToyPropertiesStep(() => holder.Toy.YieldList());
            var addInstruments = new AddInstrumentsToNetworkAlignmentStep(() => holder.Toy);
            var addPointGroups = new AddPointGroupsToNetworkAlignmentStep(() => holder.Toy);
            var addNominalPointGroups = new AddNominalPointGroupsToNetworkAlignmentStep(() => holder.Toy);
            var setActive = new SetAlignmentActiveStep(() => holder.Toy);
            
            // Steps run in list order, so activation comes after all three membership steps. The
            // title comes from the same string as MenuTitle.
            Facade.PromptingManager.BeginPrompt(new PromptWorkflow(Facade, new List<IPromptStep> {
                addNetworkAlignment,
                showProperties,
                addInstruments,
                addPointGroups,
                addNominalPointGroups,
                setActive }, () => Strings.Add_Bundle_Alignment));
        }

        public override string MenuTitle => Strings.Add_Bundle_Alignment;

        public override string IconResource => "BundleAlignmentIcon";

        public override string Tooltip => Strings.AddBundleAlignmentTooltip;
    }
}
