/*
 * Offers a menu action that builds a prompt workflow for adding automeasure points to an
 * instrument, and the command that creates them. The action either adds an instrument-selection
 * step or takes the one instrument in the context. It then queues an add step, a property display
 * step and a touchstone input step, and the steps pass results to each other through ToyHolder
 * objects. The command creates the points under the building root, copies any group or target
 * sources into its touchstone bucket, and makes that bucket the active play measurement target.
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
    public class AddAutomeasureUserAction : SubscribingUserAction
    {
        protected override async Task OnExecute()
        {
            // Each holder is filled by one step and read by later ones, so the lambdas below read
            // Toy only when the workflow runs them.
            var holder = new ToyHolder<AutoMeasurePoints>();
            var instrumentHolder = new ToyHolder<Instrument>();
            List<IPromptStep> steps = new List<IPromptStep>();

            if (!UseSelectedInstrument)
            {
                steps.Add(new SelectInstrumentStep(instrumentHolder));
                // Because the factory is a lambda, instrumentHolder.Toy is read after
                // SelectInstrumentStep has run, not while this list is built.
                steps.Add(new AddToyStep<AutoMeasurePoints>(() => new AddAutoMeasureCommand(Facade, instrumentHolder.Toy), holder));
            }
            else
            {
                // Single throws unless exactly one instrument is in the context; OnCanExecute
                // requires that count when UseSelectedInstrument is set.
                var contextInstrument = (Instrument)ContextToys.Single(t => t is Instrument);
                steps.Add(new AddToyStep<AutoMeasurePoints>(() => new AddAutoMeasureCommand(Facade, contextInstrument), holder));
            }

            steps.Add(new ShowToyPropertiesStep(() => holder.Toy.Yield()));
            steps.Add(new AddTouchstoneInputsStep(() => holder.Toy));

            Facade.PromptingManager.BeginPrompt(new PromptWorkflow(Facade, steps, () => MenuTitle));
        }

        protected override Subscriptions Subscription => Subscriptions.Prompting | Subscriptions.InstrumentExistenceInFacade;

        public override string MenuTitle => Strings.Add_Automeasure;
        public override string Tooltip => Strings.Add_Automeasure_Tooltip;

        protected override bool OnCanExecute()
        {
            //If we want to use the selected instrument, we need one (and only one) selected.
            if (UseSelectedInstrument)
                return ContextToys.Count(t => t is Instrument) == 1;

            // Otherwise the option of instrument command will appear at the top of the context menu, so always allow the option.
            return true;
        }

        public bool UseSelectedInstrument { get; set; }
        public override string IconResource { get; } = "AutomeasureIcon";
    }

    public class AddAutoMeasureCommand : CommandWithToyResult<AutoMeasurePoints>
    {
        public AddAutoMeasureCommand(IFacade facade, Instrument toy) : base(facade)
        {
            InstrumentToy = toy;
        }
        public Instrument InstrumentToy { get; set; }
        public override string Description { get => Strings.Add_Automeasure; set { } }

        public IEnumerable<Toy> Sources { get; set; }

        public override async Task Do()
        {
            if (InstrumentToy == null)
                return;

            var instrument = InstrumentToy;
            var autoMeasure = new AutoMeasurePoints();

            // A null Sources gives an empty list, so the copy step is skipped; only PointGroupToy
            // and TargetToy entries are kept.
            var measureableS = Sources?.Where(e => (e is PointGroupToy || e is TargetToy)).ToList() ?? new List<Toy>();

            var autoCubby = Building.AddAutoMeasurePoints(Building.Root, Strings.Automeasure+"1", instrument, autoMeasure);
            AddToUndo(autoCubby);

            if (measureableS.Any())
            {
                // Copies the first holder of each kept source into the touchstone bucket, run as a
                // nested command of this one.
                var src2Group = new CopyCommand(Facade, measureableS.Select(s => s.GetFirstHolderOfMe()), autoMeasure.GetTouchstoneBucket());
                await DoNestedCommand(src2Group);
            }

            var activateTouchstoneActualCommand = new AddPlayToyAndSetActiveCommand(Facade, new AddPlayMeasurementTargetCommand(Facade, autoMeasure.GetTouchstoneBucket()));
            await DoNestedCommand(activateTouchstoneActualCommand);

            RequestDirtSweep();
        }
    }
}
