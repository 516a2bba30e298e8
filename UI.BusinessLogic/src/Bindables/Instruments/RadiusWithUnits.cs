/*
 * Pairs a radius with a length unit and serializes the pair through ISerializable under the keys
 * Radius and Unit. It also supplies a fixed list of three inch radii. GetDiameterOptions wraps
 * that list in a SelectableValue and labels each option by its doubled value and a translated unit
 * name. Two instances are equal when their units match exactly and their radii match within
 * tolerance.
 */
using System.Collections.Generic;
using GARSALIA.Core;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Commands.Base;
using UI.Localization;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using System.Runtime.Serialization;
using System;
using System.Security.Permissions;
using Strings = UI.Localization.Strings;


namespace UI.BusinessLogic.Bindables.Instruments
{
    [Serializable]
    public class RadiusWithUnits : ISerializable
    {
        private GARSALIA.Core.UnitOfLength.UnitType _unit;
        private double _radius;

        /// <summary>
        /// Deserialization constructor: it reads back the same two keys that GetObjectData writes,
        /// so renaming a key on only one side stops stored values from loading.
        /// </summary>
        protected RadiusWithUnits(SerializationInfo info, StreamingContext context)
        {
            info.GetValue("Radius", out _radius);
            info.GetValue("Unit", out _unit);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Radius", Radius);
            info.AddValue("Unit", Unit);
        }
        
        public RadiusWithUnits(GARSALIA.Core.UnitOfLength.UnitType unit, double radius)
        {
            Unit = unit;
            Radius = radius;
        }

        public GARSALIA.Core.UnitOfLength.UnitType Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }
        public double Radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

        /// <summary>
        /// Every call of GetDiameterOptions lists this same list instance. The radii 0.25, 0.4375
        /// and 0.75 inch are shown as the diameters 0.5, 0.875 and 1.5.
        /// </summary>
        public static List<RadiusWithUnits> StaticRadiusOptions { get; } = new List<RadiusWithUnits>()
        {
            new RadiusWithUnits(GARSALIA.Core.UnitOfLength.UnitType.Inch, 0.25),
            new RadiusWithUnits(GARSALIA.Core.UnitOfLength.UnitType.Inch, 0.4375),
            new RadiusWithUnits(GARSALIA.Core.UnitOfLength.UnitType.Inch, 0.75)
        };

        public static SelectableValue<RadiusWithUnits> GetDiameterOptions(Func<RadiusWithUnits> getCurrentRadiusSelected)
        {
            return new SelectableValue<RadiusWithUnits>(
                false,
                () => StaticRadiusOptions,
                getCurrentRadiusSelected,
                () => Strings.Probe_Diameter,
                DisplayPropertyTooltip.None)
            {
                NamerFunc = (RadiusWithUnits radius) =>
                {
                    // Only the exact type is named; an instance of a derived type gets an empty
                    // label.
                    if (radius.GetType() != typeof(RadiusWithUnits))
                        return "";

                    // Labels show the diameter, not the radius: 0.4375 becomes 0.875, which is
                    // passed through Quantize(0.001) and followed by the translated unit name.
                    double diameter = radius.Radius * 2;
                    String unitType = EnumHelper.GetLocalizationKey(radius.Unit).Translate();
                    return diameter.Quantize(0.001) + " " + unitType;
                }
            };
        }

        public override bool Equals(object obj)
        {
            RadiusWithUnits other = obj as RadiusWithUnits;
            if (other == null)
                return false;
            // The unit must match exactly, so an inch value and a millimetre value of the same
            // physical length are not equal.
            return other.Radius.IsEqualWithinTolerance(this.Radius) && other.Unit == this.Unit;
        }

        public override int GetHashCode()
        {
            return Radius.GetHashCode() ^ Unit.GetHashCode();
        }
    }
}
