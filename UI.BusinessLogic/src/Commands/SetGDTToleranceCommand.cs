/*
 * Sets the basic tolerance value of several GDT checks to one number in an undoable step. Do
 * records each check's old value before writing, and both Do and Undo refresh the GDT bucket.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class SetGDTToleranceCommand : GDTCommandBase
    {
        public override string Description { get; set; }

        private readonly double _newTolerance;

        private Dictionary<GDTCheckBasicTolToy, double> _previousTolerances;

        /// <summary>
        /// Filters CheckToys on every access. The constructor fills the base list only from
        /// basic-tolerance checks, so those entries pass.
        /// </summary>
        private List<GDTCheckBasicTolToy> TolCheckToys => CheckToys.OfType<GDTCheckBasicTolToy>().ToList();

        public SetGDTToleranceCommand(
            IFacade facade,
            IList<GDTCheckBasicTolToy> checkToys,
            double newTolerance ) :
            base(
                facade,
                new List<GDTCheckToy>( checkToys ) )
        {
            _newTolerance = newTolerance;
        }

        public override async Task Do()
        {
            _previousTolerances =
                TolCheckToys.ToDictionary(
                    t => t,
                    t => t.Tolerance );
            TolCheckToys.ForEach( t => t.Tolerance = _newTolerance );

            await UpdateGDTBucket();
        }

        public override async Task Undo()
        {
            // Restores each check's own previous value, so checks that started with different
            // tolerances get them back individually.
            _previousTolerances.ForEach( t => t.Key.Tolerance = t.Value );

            await UpdateGDTBucket();
        }
    }
}
