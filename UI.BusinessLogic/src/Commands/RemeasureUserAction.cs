using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Facade;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands {
    /// <inheritdoc />
    /// <summary>
    /// Generates a ManualMeasureCommand for this selection/wand
    /// </summary>
    public class RemeasureUserAction : SubscribingUserAction {
        /// <summary>
        /// Remeasures
        /// </summary>
        /// <returns></returns>
        protected override async Task OnExecute () {
            var cmd = new RemeasureCommand ( Facade, GetToySelection() );
            await cmd.Run ();
        }

        /// <summary>
        /// Menu title
        /// </summary>
        public override string MenuTitle => Facade.InstManager.PrimaryHudModel != null ? Facade.Building.PrepareListOfMeasuredDataToRemove(GetToySelection()).Any() 
            ? Strings.Remeasure : Strings.Measure : Strings.RemoveMeasurements;

        /// <summary>
        /// Resource to use as an icons
        /// </summary>
        public override string IconResource { get; } = "RemeasureIcon";

        /// <summary>
        /// Title tooltip
        /// </summary>
        public override string Tooltip => MenuTitle + Strings.RemeasureTooltip;

        /// <inheritdoc />
        protected override SubscribingUserAction.Subscriptions Subscription { get; } = Subscriptions.Selection;

        /// <summary>
        /// Menu priority
        /// </summary>
        public override int Priority { get; } = 320 ;

        protected override bool SelectionCanExecute() {
            // With no primary HUD model the action can still run, but only if there is measured
            // data to remove, and then it acts as "Remove measurements".
            return Facade.InstManager.PrimaryHudModel != null || Facade.Building.PrepareListOfMeasuredDataToRemove(GetToySelection()).Any();
        }

        /// <summary>
        /// Returns the list of all measured toys in the building
        /// </summary>
        protected List<Toy> AllMeasurementTargetToys => Facade.Building.Root.GetSpecificChildToysAndDrillContainers<IMeasurementTarget>().OfType<Toy>().ToList();

        protected virtual List<Toy> GetToySelection() {
            var toys = ContextToys;
            // An empty context falls back to every measurement target in the building.
            return toys.Any() ? toys : AllMeasurementTargetToys;
        }
    }

    /// <summary>
    /// Remeasures all instrument-measurable toys in the building.
    /// </summary>
    public class RemeasureAllUserAction : RemeasureUserAction {
        protected override List<Toy> GetToySelection() {
            return AllMeasurementTargetToys;
        }

        /// <summary>
        /// This has no initializer, so it keeps the enum's default value instead of the base
        /// class's Selection subscription.
        /// </summary>
        protected override SubscribingUserAction.Subscriptions Subscription { get; }

        public override string Tooltip => Strings.RemeasureAllTooltip;
    }
}
