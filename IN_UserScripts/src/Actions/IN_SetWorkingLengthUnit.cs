/*
 * Lets scripts read and set the working length unit through SetWorkingLengthUnitCommand by
 * translating between the scripting unit type and the core UnitOfLength.UnitType. Each direction
 * is a switch over the same five units: inch, meter, centimeter, millimeter and foot.
 */
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using IN_UserScripts.Data;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.Interfaces.Data;

namespace IN_UserScripts.Actions
{
    [ExposeToScripting(Description = "Set Working Length Unit.")]
    public class IN_SetWorkingLengthUnit : ScriptingCommandWithFacade<SetWorkingLengthUnitCommand>
    {
        /// <summary>
        /// The unit to be set
        /// </summary>
        [Input("The scripting length unit.")]
        public IN_UnitOfLength ScriptUnit { get; set; }

        protected override void OnSetThisFromCommand(SetWorkingLengthUnitCommand cmd)
        {
            if (cmd == null)
                return;

            // Inches is the fallback, so a core unit type outside the five cases below reads back
            // as inches.
            IN_UnitOfLength.IN_UnitType newUnit = IN_UnitOfLength.IN_UnitType.Inches;

            switch (cmd.NewUnit)
            {
                case GARSALIA.Core.UnitOfLength.UnitType.Inch:
                    newUnit = IN_UnitOfLength.IN_UnitType.Inches;
                    break;
                case GARSALIA.Core.UnitOfLength.UnitType.Meter:
                    newUnit = IN_UnitOfLength.IN_UnitType.Meters;
                    break;
                case GARSALIA.Core.UnitOfLength.UnitType.Centimeter:
                    newUnit = IN_UnitOfLength.IN_UnitType.Centimeters;
                    break;
                case GARSALIA.Core.UnitOfLength.UnitType.Millimeter:
                    newUnit = IN_UnitOfLength.IN_UnitType.Millimeters;
                    break;
                case GARSALIA.Core.UnitOfLength.UnitType.Foot:
                    newUnit = IN_UnitOfLength.IN_UnitType.Feet;
                    break;
            }

            // A new IN_UnitOfLength is built each time rather than the existing ScriptUnit being
            // changed.
            ScriptUnit = new IN_UnitOfLength(newUnit);
        }

        protected override SetWorkingLengthUnitCommand OnGetCommandFromThis()
        {
            // Inch is the default, used when ScriptUnit is null or holds a unit the switch does
            // not list.
            GARSALIA.Core.UnitOfLength.UnitType newUnit = GARSALIA.Core.UnitOfLength.UnitType.Inch;
            // The null-conditional makes the switch value nullable, so a null ScriptUnit matches
            // no case; for example, Centimeters gives UnitType.Centimeter, while a null ScriptUnit
            // gives a command set to Inch.
            switch (ScriptUnit?.Unit)
            {
                case IN_UnitOfLength.IN_UnitType.Inches:
                    newUnit = GARSALIA.Core.UnitOfLength.UnitType.Inch;
                    break;
                case IN_UnitOfLength.IN_UnitType.Meters:
                    newUnit = GARSALIA.Core.UnitOfLength.UnitType.Meter;
                    break;
                case IN_UnitOfLength.IN_UnitType.Centimeters:
                    newUnit = GARSALIA.Core.UnitOfLength.UnitType.Centimeter;
                    break;
                case IN_UnitOfLength.IN_UnitType.Millimeters:
                    newUnit = GARSALIA.Core.UnitOfLength.UnitType.Millimeter;
                    break;
                case IN_UnitOfLength.IN_UnitType.Feet:
                    newUnit = GARSALIA.Core.UnitOfLength.UnitType.Foot;
                    break;
            }

            return new SetWorkingLengthUnitCommand(Facade, newUnit);
        }
    }
}
