/*
 * Replaces the dimension tolerance of several dimension checks in one undoable step. Do records
 * each check's old tolerance and runs a composite reorder command built from the new tolerance. It
 * then gives each check its own copy of the new tolerance, with the plus/minus clamp applied, and
 * refreshes the GDT bucket. Undo puts the recorded tolerances back and undoes the reorder. The
 * reorder and the copies both read the same shared new-tolerance object, so the reorder has to run
 * before the copies are made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.GDT;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.BusinessLogic.Base;

namespace UI.BusinessLogic.Commands
{
    public class SetDimensionChecksToleranceCommand : GDTCommandBase
    {
        public override string Description { get; set; }

        /// <summary>
        /// Filters and copies CheckToys on each access, and Do reads it several times.
        /// </summary>
        public List<GDTCheckDimensionToy> DimensionChecks => CheckToys.OfType<GDTCheckDimensionToy>().ToList();

        private readonly GDTDimensionTol _newTolerance;
        private ICommandBase _reorderCommand;
        private SetPropertyOrFieldCommand _setProp;
        /// <summary>
        /// Keyed by check instance. It holds the original tolerance objects themselves, so Undo
        /// reassigns those exact objects.
        /// </summary>
        private Dictionary<GDTCheckDimensionToy, GDTDimensionTol> _previousTolerances;

        public SetDimensionChecksToleranceCommand(
            IFacade facade,
            IList<GDTCheckDimensionToy> dimensionChecks,
            GDTDimensionTol newTolerance ) :
            base(
                facade,
                new List<GDTCheckToy>( dimensionChecks ) )
        {
            _newTolerance = newTolerance;
        }

        private void SetTolerance(
            GDTCheckDimensionToy checkToy,
            GDTDimensionTol value )
        {
            checkToy.Tolerance = value;
        }

        public override async Task Do()
        {
            // Snapshotted before the reorder touches anything, so Undo can restore the prior
            // tolerance objects.
            _previousTolerances =
                DimensionChecks.ToDictionary(
                    t => t,
                    t => t.Tolerance );
            // Runs on _newTolerance before the per-check copies are taken, so every copy carries
            // any reordering.
            _reorderCommand = GetReorderCommand();
            if ( _reorderCommand != null )
            {
                await _reorderCommand.Do();
            }
            // Each check gets its own copy of the new tolerance.
            var newTolerances = DimensionChecks.ToDictionary( d => d, d => _newTolerance.MakeCopy() );
            foreach(var dimensionCheck in DimensionChecks)
            {
                // The clamp applies only when both the current tolerance and the new copy are
                // plus/minus tolerances. The nominal comes from the check's current tolerance, not
                // the new one.
                var tol = dimensionCheck.Tolerance as GDTDimensionTolPlusMinus;
                if ( tol != null &&
                     newTolerances[dimensionCheck] is GDTDimensionTolPlusMinus newTol )
                {
                    // For plus/minus tolerances the minus is clamped so nominal minus it cannot go
                    // below zero. Example: nominal 2 with minus 3 sets Minus to -2. The clamp
                    // edits only this check's copy, which Undo replaces with the old tolerance.
                    if ( ( tol.Nominal - Math.Abs( newTol.Minus ) ) < 0 )
                    {
                        _setProp = new SetPropertyOrFieldCommand( Facade, newTol, "Minus", -1 * tol.Nominal );
                        await _setProp.Do();
                    }
                }
            }
            // Assignment happens after all clamps, so each check receives its finished copy.
            newTolerances.ForEach( d => SetTolerance( d.Key, d.Value ) );
            await UpdateGDTBucket();
        }

        /// <summary>
        /// Tolerances are restored first, then the reorder is undone. The reorder commands were
        /// given the shared new tolerance rather than the checks.
        /// </summary>
        public override async Task Undo()
        {
            _previousTolerances.ForEach( d => SetTolerance( d.Key, d.Value ) );
            await _reorderCommand.Undo();
            await UpdateGDTBucket();
        }

        /// <summary>
        /// Builds one ReorderIfNeededCommand for each check whose current and new tolerances are
        /// the same kind, either both plus/minus without nominal or both limit; other checks yield
        /// null and are filtered out. The last argument names the field that changed: Plus (or
        /// High) when it differs from the current value within tolerance, otherwise Minus (or Low).
        /// For example, current Plus 0.1 and new Plus 0.2 passes Plus. Every inner command gets the
        /// same _newTolerance. The GenericCommand's Do runs them as nested commands, and its Undo
        /// undoes them in the same order.
        /// </summary>
        private ICommandBase GetReorderCommand()
        {
            var genCmd = new GenericCommand( Facade );
            var reorderCmds = DimensionChecks.Select( dimensionCheck =>
                {
                    if ( dimensionCheck.Tolerance is GDTDimensionTolPlusMinusNoNominal currentTol &&
                         _newTolerance is GDTDimensionTolPlusMinusNoNominal newTol )
                    {
                        IPropFieldEx minus = newTol.GetPropOrField( "Minus" );
                        IPropFieldEx plus = newTol.GetPropOrField( "Plus" );
                        if ( !newTol.Plus.IsEqualWithinTolerance( currentTol.Plus ) )
                        {
                            return new ReorderIfNeededCommand( Facade, new List<IPropFieldEx> { minus, plus }, _newTolerance, plus );
                        }
                        else
                        {
                            return new ReorderIfNeededCommand( Facade, new List<IPropFieldEx> { minus, plus }, _newTolerance, minus );
                        }
                    }
                    else if ( dimensionCheck.Tolerance is GDTDimensionTolLimit currentLimit &&
                              _newTolerance is GDTDimensionTolLimit newLimit )
                    {
                        IPropFieldEx low = newLimit.GetPropOrField( "Low" );
                        IPropFieldEx high = newLimit.GetPropOrField( "High" );
                        if ( !newLimit.High.IsEqualWithinTolerance( currentLimit.High ) )
                        {
                            return new ReorderIfNeededCommand( Facade, new List<IPropFieldEx> { low, high }, _newTolerance, high );
                        }
                        else
                        {
                            return new ReorderIfNeededCommand( Facade, new List<IPropFieldEx> { low, high }, _newTolerance, low );
                        }
                    }
                    return null;
                } )
            .Where(cmd => cmd != null)
            .ToList();

            genCmd.OnDo = async () =>
            {
                foreach ( var cmd in reorderCmds )
                {
                    await DoNestedCommand( cmd );
                }
            };
            genCmd.OnUndo = async () =>
            {
                foreach ( var cmd in reorderCmds )
                {
                    await cmd.Undo();
                }
            };
            return genCmd;
        }
    }
}
