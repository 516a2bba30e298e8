/*
 * Starts the create-pattern workflow from a menu action and performs the pattern creation. The
 * user action builds a CreatePatternCommand and hands a prompt workflow to the prompting manager.
 * The workflow's first step adds the pattern, and when no context toys are used, a second step
 * fills the pattern's features bucket. The command adds the pattern under a parent cubby, records
 * it for undo, and copies any given toys into the features bucket.
 */
using System.Linq;
using System.Threading.Tasks;
using GARSALIA;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Interfaces.UI;
using UI.Injection;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class CreatePatternUserAction : SubscribingUserAction
    {
        public string PatternCustomName { get; set; }

        protected override async Task OnExecute()
        {
            // Context toys become the input only when Alt is held outside a unit test. Otherwise
            // toys stays null and the extra prompt step fills the bucket instead.
            var toys = Globals.InUnitTest ? null : IoC.GetInstance<IKeyboardHelper>().IsModifierKeyPressed(ModifierKeys.Alt) ? ContextToys : null;
            var command = new CreatePatternCommand(Facade, toys) { CustomName = PatternCustomName };
            var newToy = new ToyHolder<PatternToy>();
            var steps = new System.Collections.Generic.List<IPromptStep> { new AddToyStep<PatternToy>(() => command, newToy) };
            if (toys == null)
            {
                // The bucket is fetched through a lambda because newToy holds no pattern until the
                // add step has run.
                steps.Add(new AddToPatternInputBucketStep(() => newToy.Toy.GetFeaturesBucket()));
            }
            Facade.PromptingManager.BeginPrompt(new PromptWorkflow(Facade, steps, () => MenuTitle));
        }

        public override string MenuTitle => Strings.Create_Pattern;
        public override string IconResource => "PatternIcon";

        public override string Tooltip => Strings.CreatePatternTooltip;
    }

    public class CreatePatternCommand : CommandWithToyResult<PatternToy>
    {
        public System.Collections.Generic.List<Toy> ToysForInput { get; }
        public Cubby ParentCubby { get; }
        public string CustomName { get; set; }

        public CreatePatternCommand(IFacade facade, System.Collections.Generic.List<Toy> toysForInput, Cubby parentCubby = null)
            : base(facade)
        {
            this.ToysForInput = toysForInput;
            this.ParentCubby = parentCubby;
        }

        public override async Task Do()
        {
            var parentCubby = (this.ParentCubby ?? Facade.Building.Root);

            // A missing parent falls back to the building root, and a missing name to the Pattern
            // string plus "1".
            var (newCubby, newPattern) = Facade.Building.AddPatternToy(parentCubby, CustomName ?? Strings.Pattern + "1");
            AddToUndo(newCubby); // add now post-undoablequeue for connectivity
            var featuresBucket = newPattern.GetFeaturesBucket();

            if (ToysForInput != null && ToysForInput.Any())
            {
                var cmd = new CopyCommand(Facade, ToysForInput.Select(t => t.GetFirstHolderOfMe()), featuresBucket)
                {
                    // The nested copy runs with BlockSweeps set, and this command requests its own
                    // dirt sweep at the end of Do.
                    BlockSweeps = true
                };
                await DoNestedCommand(cmd);
            }

            RequestDirtSweep();
        }



        public override string Description
        {
            get => Strings.Create_Pattern;
            set { }
        }

    }
}
