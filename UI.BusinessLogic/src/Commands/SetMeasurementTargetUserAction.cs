/*
 * Offers "set measurement target" as a user action for the toy in context.
 * ValidMeasurementTargetToy decides whether the action is available and supplies both the target
 * and the primary HUD instrument. OnCanExecute uses only whether that result is non-null.
 * OnExecute stops play-toy playback and runs a SetMeasurementTargetCommand that also syncs the
 * play toy selection.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class SetMeasurementTargetUserAction : UserAction
    {
        public SetMeasurementTargetUserAction(IFacade facade) : base(facade)
        {

        }

        protected override async Task OnExecute()
        {
            Instrument primaryInst;
            IMeasurementTarget tgt = ValidMeasurementTargetToy(out primaryInst);
            if (tgt == null)
                return;

            // Playback is stopped before the command is built and run.
            Facade.PlayToysManager.StopPlayback();
            SetMeasurementTargetCommand cmd = new SetMeasurementTargetCommand(Facade, primaryInst, tgt, syncWithPlayToy: true);
            await cmd.Run();
        }

        /// <summary>
        /// Used by the SetMeasurementTargetUserAction to tell whether or not it should be considered
        /// a 'valid' action to be executed in the current context
        /// </summary>
        /// <returns></returns>
        protected override bool OnCanExecute()
        {
            Instrument primaryHud;
            return ValidMeasurementTargetToy(out primaryHud) != null;
        }

        private IMeasurementTarget ValidMeasurementTargetToy(out Instrument instrument)
        {
            // The out value is cleared first, so every early return below leaves it null.
            instrument = null;

            List<Toy> sel = ContextToys;
            // Exactly one context toy must be present, and it must implement IMeasurementTarget.
            // Zero or several toys give null.
            var target = sel.Count != 1 ? null : sel[0] as IMeasurementTarget;    
            if (target == null)
                return null;
            IInstrumentToyViewModel primaryHud = Facade.InstManager.PrimaryHudModel;
            if (primaryHud == null)
                return null;
            // When the target is already the one being measured, the action is not offered,
            // because running it would change nothing.
            if (primaryHud.MeasurementController.MeasurementTarget == target)
                return null;
            instrument = primaryHud.Toy;
            return target;
        }

        public override string MenuTitle => Localization.Strings.Set_Measurement_Target;
        public override int Priority => 310;
    }
}
