/*
 * Selects a target on an instrument's live interface as an undoable command, turning tooling off
 * first. Do remembers the previously selected target once. It disables undo and stops when the
 * target is already selected, except for six-DOF leapfrog and gravity targets. Otherwise it runs a
 * nested SetToolingCommand with null tooling and then selects the new target by name. Undo selects
 * the remembered target and then undoes the nested tooling command.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments;
using GARSALIA.Instruments.Interface;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetSelectableTargetCommand : CommandBase
    {
        public override string Description { get; set; } = Strings.Set_Selectable_Target;

        private readonly SelectableTarget _newTarget;
        private SelectableTarget _previousTarget;
        private SetToolingCommand _turnOffTooling;
        public Instrument Toy { get; }

        /// <summary>
        /// This chain of properties is resolved again on every access and is not cached.
        /// </summary>
        private InstrumentToyViewModel InstrumentToyVm
        {
            get { return Toy.GetViewModel<InstrumentToyViewModel>(Facade); }
        }

        private LiveInstrumentViewModel LiveInstrumentViewModel
        {
            get { return InstrumentToyVm.LiveInstrument as LiveInstrumentViewModel; }
        }

        private LiveInstrumentInterface LiveInstrument
        {
            get { return LiveInstrumentViewModel.LiveInstrument; }
        }

        public SetSelectableTargetCommand(IFacade facade, Instrument toy, SelectableTarget newTarget) : base(facade)
        {
            _newTarget = newTarget;
            this.Toy = toy;
        }
        private bool _canUndo = true;
        protected override bool Undoable => _canUndo;

        private void SetSelectableTarget(SelectableTarget selectableTarget)
        {
            // A null target is selected by the empty name.
            LiveInstrument.SelectTarget(selectableTarget?.name ?? "");
            Facade.RequestRefresh(LiveInstrumentViewModel);
        }

        public override async Task Do()
        {
            // The previous target is captured only on the first Do, so any later Do keeps the
            // target from before the first run.
            if (_previousTarget == null)
                _previousTarget = LiveInstrument.CurrentSelectedTarget;

            // Example: picking a target that is already selected and is not of the six-DOF
            // leapfrog or gravity type ends here with undo disabled. Those two types are selected
            // again even when they are current.
            if(LiveInstrument.CurrentSelectedTarget == _newTarget
                && _newTarget.targAtt.targType != targetType.SixDofLeapfrog && _newTarget.targAtt.targType != targetType.SixDofGravity)
            {
                _canUndo = false;
                return;
            }

            // Tooling is turned off before the target changes, and Undo restores it only after
            // selecting the previous target again.
            _turnOffTooling = new SetToolingCommand(Facade, Toy, null);
            await DoNestedCommand(_turnOffTooling);

            SetSelectableTarget(_newTarget);
        }

        public override async Task Undo()
        {
            SetSelectableTarget(_previousTarget);
            // _turnOffTooling is still null when Do returned early.
            if (_turnOffTooling != null)
                await _turnOffTooling.Undo();
        }
    }
}
