/*
 * Sets the length unit in Facade.Settings.UnitsProfile to NewUnit on Do, and on Undo restores the
 * unit captured at construction.
 */
using static GARSALIA.Core.UnitOfLength;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class SetWorkingLengthUnitCommand : CommandBase
    {
        private UnitType newValue;

        public UnitType NewUnit { get => newValue; private set => newValue = value; }

        private readonly UnitType oldValue;

        public SetWorkingLengthUnitCommand(IFacade facade,
            UnitType newValue) : base(facade)
        {
            NewUnit = newValue;
            // The old value is captured when the command is built, not when Do runs, so Undo
            // restores the unit current at construction even if it changed before Do.
            oldValue = facade.Settings.UnitsProfile.LengthUnits;
        }

        public override async Task Do()
        {
            Facade.Settings.UnitsProfile.LengthUnits = NewUnit;
        }

        public override async Task Undo()
        {
            // undo local changes
            Facade.Settings.UnitsProfile.LengthUnits = oldValue;
        }

        public override string Description
        {
            get => Strings.Working_units_change;
            set { }
        }
    }
}
