/*
 * Sets the lower-tier tolerance of several composite GDT checks to one value and restores the old
 * values on undo. Do snapshots each check's current lower-tier tolerance before writing, and both
 * Do and Undo refresh the GDT bucket.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class SetLowerTierToleranceCommand : GDTCommandBase
    {
        public override string Description { get; set; }

        /// <summary>
        /// Recomputed on each access by filtering CheckToys. The constructor fills CheckToys only
        /// from composite checks.
        /// </summary>
        private List<GDTCheckCompositeToy> CompositeToys => CheckToys.OfType<GDTCheckCompositeToy>().ToList();

        private readonly double _newTolerance;

        /// <summary>
        /// Filled by Do and read by Undo, so Undo can only follow Do.
        /// </summary>
        private Dictionary<GDTCheckCompositeToy, double> _previousTolerances;

        public SetLowerTierToleranceCommand(
            IFacade facade,
            IList<GDTCheckCompositeToy> compositeToys,
            double newTolerance ) :
            base(
                facade,
                new List<GDTCheckToy>( compositeToys ) )
        {
            _newTolerance = newTolerance;
        }

        private void SetLowerTierTolerance(
            GDTCheckCompositeToy checkToy,
            double value )
        {
            checkToy.ToleranceLowerTier = value;
        }

        public override async Task Do()
        {
            _previousTolerances =
                CompositeToys.ToDictionary(
                    t => t,
                    t => t.ToleranceLowerTier );
            CompositeToys.ForEach( t => SetLowerTierTolerance( t, _newTolerance ) );

            await UpdateGDTBucket();
        }

        public override async Task Undo()
        {
            // Writes back each check's own earlier value. For example, checks at 0.05 and 0.1 that
            // were both set to 0.2 return to 0.05 and 0.1.
            _previousTolerances.ForEach( t => SetLowerTierTolerance( t.Key, t.Value ) );

            await UpdateGDTBucket();
        }
    }
}
