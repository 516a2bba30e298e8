/*
 * Holds a length unit choice for scripts among five enum values. Scripts can set it through the
 * Unit property or call the parameterless method for a unit, which assigns that value.
 */
using UI.BusinessLogic.Scripting;
using IN_UserScripts.Data.Base;
using System;

namespace IN_UserScripts.Data
{
    [ExposeToScripting(Description = "Length Units Data Object.")]
    public class IN_UnitOfLength : ScriptableObject
    {
        /// <summary>
        /// Backs the Unit property. Every setter method writes here through Unit, and the
        /// constructor that takes a value writes here directly.
        /// </summary>
        IN_UnitType scriptUnit;
        public enum IN_UnitType
        {
            Inches,
            Meters,
            Centimeters,
            Millimeters,
            Feet
        }

        /// <summary>
        /// Defaults to Inches, which is also the enum's first member and so the field's zero value.
        /// </summary>
        public IN_UnitOfLength()
        {
            Inches();
        }

        public IN_UnitOfLength(IN_UnitType newValue)
        {
            scriptUnit = newValue;
        }

        [Input("Unit of Length")]
        public IN_UnitType Unit
        {
            get { return scriptUnit; }
            set {scriptUnit = value; }
        }

        [ScriptableMethod("Set Unit to Inches")]
        public void Inches()
        {
            Unit = IN_UnitType.Inches;
        }

        [ScriptableMethod("Set Unit to Meters")]
        public void Meters()
        {
            Unit = IN_UnitType.Meters;
        }

        [ScriptableMethod("Set Unit to Centimeters")]
        public void Centimeters()
        {
            Unit = IN_UnitType.Centimeters;
        }

        [ScriptableMethod("Set Unit to Millimeters")]
        public void Millimeters()
        {
            Unit = IN_UnitType.Millimeters;
        }

        [ScriptableMethod("Set Unit to Feet")]
        public void Feet()
        {
            Unit = IN_UnitType.Feet;
        }
    }
}
