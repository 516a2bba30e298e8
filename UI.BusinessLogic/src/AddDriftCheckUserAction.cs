/*
 * Offers a menu action that prompts for adding a drift check to an instrument, and the command
 * that creates it. The action uses the same step order as the automeasure action: pick or take the
 * context instrument, add the drift check, show its properties, then take touchstone inputs. The
 * command adds the drift check under the building root and activates its touchstone bucket as a
 * play measurement target; unlike the automeasure command it copies no sources.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Prompting;
using UI.Localization;
using GARSALIA.Core;
using UI.BusinessLogic.Base;
using Strings = UI.Localization.Strings;
using IFacade = UI.Interfaces.Data.IFacade;

namespace UI.BusinessLogic
{
    public class AddDriftCheckUserAction : SubscribingUserAction
    {
        protected override async Task OnExecute()
        {
            var holder = new ToyHolder<DriftCheck>();
            var instrumentHolder = new ToyHolder<Instrument>();
            List<IPromptStep> steps = new List<IPromptStep>();

            if (!UseSelectedInstrument)
            {
                steps.Add(new SelectInstrumentStep(instrumentHolder));
                // The command factory runs when the step executes, so it sees the instrument
                // chosen by the previous step.
                steps.Add(new AddToyStep<DriftCheck>(() => new AddDriftCheckCommand(Facade, instrumentHolder.Toy), holder));
            }
            else
            {
                // Throws unless exactly one instrument is selected; OnCanExecute checks that count
                // first when UseSelectedInstrument is true.
                var contextInstrument = (Instrument)ContextToys.Single(t => t is Instrument);
                steps.Add(new AddToyStep<DriftCheck>(() => new AddDriftCheckCommand(Facade, contextInstrument), holder));
            }

            // holder.Toy is read lazily, after the add step has filled it.
            steps.Add(new ShowToyPropertiesStep(() => holder.Toy.Yield()));
            steps.Add(new AddTouchstoneInputsStep(() => holder.Toy));

            Facade.PromptingManager.BeginPrompt(new PromptWorkflow(Facade, steps, () => MenuTitle));
        }

        protected override Subscriptions Subscription => Subscriptions.Prompting | Subscriptions.InstrumentExistenceInFacade;

        public override string MenuTitle => Strings.Add_Drift_Check;
        public override string Tooltip => Strings.Add_Drift_Check_Tooltip;

        protected override bool OnCanExecute()
        {
            //If we want to use the selected instrument, we need one (and only one) selected.
            if (UseSelectedInstrument)
                return ContextToys.Count(t => t is Instrument) == 1;

            // Otherwise the option of instrument command will appear at the top of the context menu, so always allow the option.
            return true;
        }

        public bool UseSelectedInstrument { get; set; }
        public override string IconResource { get; } = "DriftCheckIcon";
    }
        public class AddDriftCheckCommand : CommandWithToyResult<DriftCheck>
    {
        public AddDriftCheckCommand(IFacade facade, Instrument instrumentToy) : base(facade)
        {
            InstrumentToy = instrumentToy;
        }
        public Instrument InstrumentToy { get; set; }
        /// <summary>
        /// Unlike the automeasure command, Description here is stored and settable, starting at the
        /// localized title.
        /// </summary>
        public override string Description { get; set; } = Strings.Add_Drift_Check;

        public override async Task Do()
        {
            // With no instrument, Do returns without adding anything or requesting a sweep.
            if (InstrumentToy == null)
                return;

            var instrument = InstrumentToy;
            var driftCheck = new DriftCheck();

            var driftCheckCubby = Building.AddDriftCheck(Building.Root, Strings.Drift_Check + "1", instrument, driftCheck);
            AddToUndo(driftCheckCubby);

            // Set touchstone as the results table.
            var activateTouchstoneActualCommand = new AddPlayToyAndSetActiveCommand(Facade, new AddPlayMeasurementTargetCommand(Facade, driftCheck.GetTouchstoneBucket()));
            await DoNestedCommand(activateTouchstoneActualCommand);

            RequestDirtSweep();
        }
    }
}
