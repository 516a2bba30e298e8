/*
 * Changes which target an instrument measures, as an undoable command that also carries related
 * state. The constructor reads the instrument's current target. Do stops early and disables undo
 * when the target is unchanged or the instrument's view model is missing or disconnected.
 * Otherwise it may clear quick comparison mode, snapshots the projection plane and sets the new
 * target. It can also run a nested command that selects the matching play target, and it always
 * runs a nested MeasurementTargetChangedCommand, keeping the nested commands in _commands. Undo
 * and Redo reapply a target, restore the quick comparison mode change, swap the projection plane
 * and replay the nested commands.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Localization;
using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetMeasurementTargetCommand : CommandBase
    {
        public readonly Instrument Instrument;
        /// <summary>
        /// This is read in the constructor, so "old" means the target measured when the command was
        /// built.
        /// </summary>
        private readonly IMeasurementTarget _oldTgt;
        public IMeasurementTarget NewTarget;
        private readonly bool _syncWithPlayToy;
        private ConstructionHelper<PlaneToy> _previousProjectionPlaneHelper;
        /// <summary>
        /// Nested commands are held in the order Do ran them. Undo and Redo each reverse the list
        /// in place before walking it. Undo therefore undoes the target-changed command before the
        /// play toy command, and the following Redo walks them in Do's order again.
        /// </summary>
        private readonly List<ICommandBase> _commands = new List<ICommandBase>();
        private readonly bool _suppressClearQuickComparisonModeOneShot;
        /// <summary>
        /// This is set only when Do actually turned the mode off, so Undo and Redo touch the mode
        /// only in that case.
        /// </summary>
        private bool _clearedQuickComparisonMode = false;

        /// <param name="instrument">The instrument to add this measurement to.</param>
        /// <param name="newTgt">The target to measure</param>
        /// <param name="syncWithPlayToy"> when true, force the associated play toy selection to become selected. useful when choosing a target that's associated to both one's instrument
        /// and one's playmachines </param>
        /// <param name="suppressClearQuickComparisonModeOneShot">`true` suppresses clearing quick comparison mode (automatically clears per requirements upon user changing measurement target to anything other than a measured target)and instead it quick comparison mode is cleared one use </param>
        public SetMeasurementTargetCommand(IFacade facade, Instrument instrument, IMeasurementTarget newTgt, bool syncWithPlayToy = false, bool suppressClearQuickComparisonModeOneShot = false)
            : base(facade)
        {
            Instrument = instrument;
            NewTarget = newTgt;
            _syncWithPlayToy = syncWithPlayToy;
            _oldTgt = (Facade.ViewModelForToy(Instrument) as IInstrumentToyViewModel)?.MeasurementController.MeasurementTarget;
            _suppressClearQuickComparisonModeOneShot = suppressClearQuickComparisonModeOneShot;
        }

        private bool _canUndo = true;

        protected override bool Undoable => _canUndo;

        public override async Task Do()
        {
            // This is a reference comparison. Choosing the target that is already measured makes
            // Do a no-op, and the Undoable property then reports false.
            if (_oldTgt == NewTarget)
            {
                _canUndo = false;
                return;
            }

            var instVm = Instrument.GetViewModel(Facade) as InstrumentToyViewModel;
            if (instVm == null || !instVm.Connected)
            {
                _canUndo = false;
                return;
            }

            // When the suppression flag is true, quick comparison mode is left on even though the
            // target changes.
            if (Facade.State.QuickComparisonMode && !_suppressClearQuickComparisonModeOneShot)
            {
                Facade.State.QuickComparisonMode = false;
                this._clearedQuickComparisonMode = true;
            }

            // The plane is wrapped before the new target is set, and UpdateProjectionPlane later
            // swaps it with the live plane.
            _previousProjectionPlaneHelper = new ConstructionHelper<PlaneToy>(instVm.MeasurementController.ProjectionSettings.ProjectionPlane);
            instVm.MeasurementController.SetMeasurementTarget(NewTarget);

            if (_syncWithPlayToy)
            {
                PlayMeasurementTarget associatedPlayTgt = Facade.PlayToysManager.GetFirstPlayMeasurementTargetForTarget(NewTarget);
                SetActivePlayToyCommand setActivePlayCmd = new SetActivePlayToyCommand(Facade, associatedPlayTgt, false);
                await DoNestedCommand(setActivePlayCmd);
                _commands.Add(setActivePlayCmd);
            }
            
            // always write this command, as it disconnects the old tgt if there was one and connects the new tgt if it can
            //  we need to re-connect or disconnect when we do/undo this command
            MeasurementTargetChangedCommand measTgtChangedCmd = new MeasurementTargetChangedCommand(Facade, _oldTgt, NewTarget, Instrument);
            await DoNestedCommand(measTgtChangedCmd);
            _commands.Add(measTgtChangedCmd);
            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            if (!_canUndo)
                return;

            // When the view model is missing, Undo throws CommandFailureException instead of
            // skipping.
            IInstrumentToyViewModel vm = Facade.ViewModelForToy(Instrument) as IInstrumentToyViewModel;
            if (vm == null)
                throw new CommandFailureException(Strings.Could_not_set_measurement_target_);

            if(_clearedQuickComparisonMode)                
                Facade.State.QuickComparisonMode = true;

            // The old target is set directly before the nested commands are undone.
            vm.MeasurementController.SetMeasurementTarget(_oldTgt);
            UpdateProjectionPlane(vm);
            

            _commands.Reverse();
            foreach (ICommandBase undoTgtCmd in _commands)
                await undoTgtCmd.Undo();

            RequestDirtSweep();
        }

        public override async Task Redo()
        {
            if (!_canUndo)
                return;
            InstrumentToyViewModel vm = Facade.ViewModelForToy(Instrument) as InstrumentToyViewModel;
            if (vm == null)
                throw new CommandFailureException(Strings.Could_not_set_measurement_target_);
            // Redo swaps the plane before setting the target, while Undo sets the target first and
            // swaps afterward.
            UpdateProjectionPlane(vm);
            vm.MeasurementController.SetMeasurementTarget(NewTarget);

            if (_clearedQuickComparisonMode)
                Facade.State.QuickComparisonMode = false;
            
            _commands.Reverse();
            foreach (ICommandBase redoTgtCmd in _commands)
                await redoTgtCmd.Redo();
        }

        public override string Description
        {
            get { return Strings.Set_Measurement_Target; }
            set { }
        }


        /// <summary>
        /// This swaps the planes: the held plane becomes the live projection plane, and the live
        /// one goes into the helper. Example: Do holds plane A and the live plane becomes B. Undo
        /// makes A live and holds B, and Redo makes B live and holds A again.
        /// </summary>
        private void UpdateProjectionPlane(IInstrumentToyViewModel instVm)
        {
            PlaneToy prevProjectionPlane = _previousProjectionPlaneHelper.Current;
            _previousProjectionPlaneHelper = new ConstructionHelper<PlaneToy>(instVm.MeasurementController.ProjectionSettings.ProjectionPlane);
            instVm.MeasurementController.ProjectionSettings.ProjectionPlane = prevProjectionPlane;
        }
    }
}
