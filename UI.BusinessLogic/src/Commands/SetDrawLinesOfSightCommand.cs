/*
 * Flips the draw-lines-of-sight flag on a set of instruments as one undoable step. Do records only
 * the instruments whose view model exists and whose flag differs from the requested value, then
 * toggles them. Undo and Redo toggle that same recorded set again, so each call inverts the flags
 * instead of setting a stored value. After every toggle, the building is told of a cosmetic change
 * to the targets of all the recorded instruments' observations, and then to the instruments
 * themselves.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetDrawLinesOfSightCommand : UI.BusinessLogic.Base.CommandBase
    {
        public List<Instrument> InstrumentsToSet { get; }
        private readonly bool _drawLinesOfSight;
        private readonly List<Instrument> _changedInstruments = new List<Instrument>();


        public SetDrawLinesOfSightCommand(IFacade facade, bool drawLinesOfSight, IEnumerable<Instrument> instrumentsToSet)
            : base(facade)
        {
            InstrumentsToSet = instrumentsToSet.ToList();
            _drawLinesOfSight = drawLinesOfSight;
        }

        public override async Task Do()
        {
            foreach (Instrument inst in InstrumentsToSet)
            {
                var instTgtsVm = Facade.WaitForToyToBeWrapped(inst) as InstrumentToyViewModel;

                // Example: the request is true and three instruments have flags true, false and
                // false. Only the last two are recorded and flipped to true, and Undo flips just
                // those two back to false.
                if (instTgtsVm != null && instTgtsVm.DrawLinesOfSight != _drawLinesOfSight)
                    _changedInstruments.Add(inst);
            }
            ToggleDrawLinesOfSight();
        }

        public override async Task Undo()
        {
            ToggleDrawLinesOfSight();
        }

        public override async Task Redo()
        {
            ToggleDrawLinesOfSight();
        }

        private void ToggleDrawLinesOfSight()
        {
            foreach (Instrument inst in _changedInstruments)
            {
                var instTgtsVm = Facade.WaitForToyToBeWrapped(inst) as InstrumentToyViewModel;

                if (instTgtsVm != null)
                    instTgtsVm.DrawLinesOfSight = !instTgtsVm.DrawLinesOfSight;
            }
            // This query is lazy, so it is evaluated in the loop below, after the flags above have
            // been flipped.
            IEnumerable<TargetToy> updateTgts = _changedInstruments.SelectMany(inst => inst.GetAllObservations())
                .Select(ob => ob.GetTarget());

            foreach (TargetToy toy in updateTgts)
                Facade.Building.OnToyCosmeticChange(toy);

            foreach (Instrument inst in _changedInstruments)
                Facade.Building.OnToyCosmeticChange(inst);
        }

        protected override bool Undoable
        {
            // When no instrument needed a change, the command reports itself as not undoable.
            get { return _changedInstruments.Any(); }
        }

        public override string Description
        {
            get { return Strings.DrawLinesOfSight; }
            set { }
        }
    }
}
