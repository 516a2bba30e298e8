/*
 * Models the tooling on a probe or fixture as a set of ToolingType subclasses that differ in which
 * of the radial and planar offsets apply and whether the two are tied together. ToolingDefinition
 * wraps one tooling type with a probe radius, unit settings and a profile name, and builds a
 * display name from them. Both round-trip through ISerializable using entries named after their
 * fields. ToolingDefinition also gives copying and value equality over effective offsets.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Newtonsoft.Json;
using GARSALIA.Core;
using UI.Settings.Base;
using UI.Localization;

namespace UI.Settings.SettingsModels
{
    /// <summary>
    /// Stored offsets are kept even when a subclass reports them as zero, so a value survives while
    /// an offset is switched off.
    /// </summary>
    [Serializable]
    public abstract class ToolingType : SettingsViewModelBase, IHaveRadialAndPlanarOffsets, ISerializable
    {
        private double _radialOffset;
        private double _planarOffset;

        /// <summary>
        /// Must read the same keys that GetObjectData writes. The fields are set directly,
        /// bypassing the setters, so a tied pair cannot overwrite one stored value with the other
        /// during load.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected ToolingType(SerializationInfo info, StreamingContext context)
        {
            info.GetValue("_radialOffset", ref _radialOffset);
            info.GetValue("_planarOffset", ref _planarOffset);
        }

        /// <summary>
        /// Virtual so that subclasses with extra state can call this first and then append their
        /// own entries.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("_radialOffset", _radialOffset);
            info.AddValue("_planarOffset", _planarOffset);
        }

        /// <summary>
        /// Goes through the setters, which call the subclass overrides. Where RadialPlanarEqual is
        /// true, the later planar assignment wins: RetroProbeToolingType(0.1, 0.2) ends with both
        /// offsets at 0.2.
        /// </summary>
        public ToolingType(double radialOffset, double planarOffset)
        {
            RadialOffset = radialOffset;
            PlanarOffset = planarOffset;
        }

        /// <summary>
        /// Reads the source through its getters, so an offset the source does not apply arrives as
        /// 0.
        /// </summary>
        public ToolingType(IHaveRadialAndPlanarOffsets radialPlanarOffsets)
        {
            RadialOffset = radialPlanarOffsets.RadialOffset;
            PlanarOffset = radialPlanarOffsets.PlanarOffset;
        }

        /// <summary>
        /// Copies effective values. For example, a retro probe whose tip is not Ball reports both
        /// offsets as 0, so its copy stores 0 for both.
        /// </summary>
        public ToolingType(ToolingType other)
        {
            RadialOffset = other.RadialOffset;
            PlanarOffset = other.PlanarOffset;
        }

        public virtual bool RadialPlanarEqual => false;
        public virtual bool AffectsRadialOffset => true;
        public virtual bool AffectsPlanarOffset => true;

        /// <summary>
        /// The getter returns 0 when this tooling ignores the radial offset, but the stored field
        /// keeps its value. When the two offsets are tied, the setter writes both fields.
        /// </summary>
        public double RadialOffset
        {
            get
            {
                if (!AffectsRadialOffset)
                {
                    return 0.0;
                }

                return _radialOffset;
            }
            set
            {
                _radialOffset = value;
                if (RadialPlanarEqual)
                {
                    _planarOffset = value;
                }
            }
        }

        /// <summary>
        /// Mirrors RadialOffset for the planar direction, including the tie.
        /// </summary>
        public double PlanarOffset
        {
            get
            {
                if (!AffectsPlanarOffset)
                {
                    return 0.0;
                }

                return _planarOffset;
            }
            set
            {
                _planarOffset = value;
                if (RadialPlanarEqual)
                {
                    _radialOffset = value;
                }
            }
        }

        public abstract string Name { get; }
        public abstract string ToolingIconResName { get; }       // These icons should not change with language
        public abstract string AddToolingIconResName { get; }    // These icons should not change with language
    }

    /// <summary>
    /// Neither offset applies, so both read as 0 whatever is stored. The two icon properties have
    /// no setter or initializer, so they read null.
    /// </summary>
    [Serializable]
    public class NoneToolingType : ToolingType
    {
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected NoneToolingType(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public NoneToolingType() : base(0.0, 0.0)
        {
        }

        public NoneToolingType(NoneToolingType other) : base(other)
        {
        }

        public NoneToolingType(IHaveRadialAndPlanarOffsets radialPlanarOffsets) : base(radialPlanarOffsets)
        {
        }

        public override bool AffectsRadialOffset => false;
        public override bool AffectsPlanarOffset => false;
        public override bool RadialPlanarEqual => true;
        
        public override string Name => "None";
        public override string ToolingIconResName { get;  }
        public override string AddToolingIconResName { get;  }
    }

    /// <summary>
    /// Uses the base defaults: both offsets apply and are independent.
    /// </summary>
    [Serializable]
    public class PinNestToolingType : ToolingType
    {
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected PinNestToolingType(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public PinNestToolingType(double radialOffset, double planarOffset) : base(radialOffset, planarOffset)
        {
        }

        public PinNestToolingType(PinNestToolingType other) : base(other)
        {
        }

        public override string Name => Strings.Pin_Nest;
        public override string ToolingIconResName => "PinNestIcon";
        public override string AddToolingIconResName => "SMRwithPinNestAndDimension";
    }

    [Serializable]
    public class EdgeNestToolingType : ToolingType
    {
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected EdgeNestToolingType(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Radial is passed as 0 and also reads as 0, since AffectsRadialOffset is false. Only the
        /// planar offset matters.
        /// </summary>
        public EdgeNestToolingType(double planarOffset) : base(0.0, planarOffset)
        {
        }

        public EdgeNestToolingType(EdgeNestToolingType other) : base(other)
        {
        }

        public override bool AffectsRadialOffset => false;
        public override string Name => Strings.Edge_Nest;
        public override string ToolingIconResName => "EdgeNestIcon";
        public override string AddToolingIconResName => "SMRwithEdgeNestAndDimension";
    }

    [Serializable]
    public class FlatNestToolingType : ToolingType
    {
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected FlatNestToolingType(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public FlatNestToolingType(double planarOffset) : base(0.0, planarOffset)
        {
        }

        public FlatNestToolingType(FlatNestToolingType other) : base(other)
        {
        }

        public override bool AffectsRadialOffset => false;
        public override string Name => Strings.Flat_Nest;
        public override string ToolingIconResName => "FlatNestIcon";
        public override string AddToolingIconResName => "SMRwithFlatNestAndDimension";
    }

    /// <summary>
    /// Whether the offsets apply depends on the tip kind. While they apply, they are tied.
    /// </summary>
    [Serializable]
    public class RetroProbeToolingType : ToolingType
    {
        private RetroProbe _retroProbe;

        /// <summary>
        /// The base constructor has restored the offsets by the time the tip is read.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected RetroProbeToolingType(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            info.GetValue("_retroProbe", ref _retroProbe);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("_retroProbe", _retroProbe);
        }

        public RetroProbeToolingType(double radialOffset, double planarOffset) : base(
            radialOffset, planarOffset)
        {
        }

        public RetroProbeToolingType(RetroProbeToolingType other) : base(other)
        {
            // Set after the base copy, so the offsets were read while the other instance's tip
            // decided whether they applied.
            RetroProbe = other.RetroProbe;
        }

        public RetroProbe RetroProbe
        {
            get => _retroProbe;
            set => SetProperty(ref _retroProbe, value);
        }

        /// <summary>
        /// Only a Ball tip applies offsets. Any other tip reports both as 0.
        /// </summary>
        public override bool AffectsRadialOffset => RetroProbe == RetroProbe.Ball;
        public override bool AffectsPlanarOffset => RetroProbe == RetroProbe.Ball;
        public override bool RadialPlanarEqual => true;
        public override string Name => Strings.Retro_Probe;
        public override string ToolingIconResName => "RetroProbeIcon";
        public override string AddToolingIconResName => RetroProbe == RetroProbe.Ball ? 
            "BallProbeTipAndDimension" : "PointProbeTipAndDimension";
    }

    /// <summary>
    /// Equality and hashing cover units, radius, the tooling's runtime type and its effective
    /// offsets. The profile name is not compared.
    /// </summary>
    [Serializable]
    public class ToolingDefinition : SettingsViewModelBase, ISerializable
    {
        public static double DefaultRadial = 0.125;

        private UnitOfLength.UnitType _displayAs;
        private double _forProbeRadius;
        private UnitOfLength.UnitType _probeUnits;

        private string _profileName;
        private ToolingType _toolingDefinitionType;

        /// <summary>
        /// RestoreDefaults runs first, so the tooling type starts as a zero-offset PinNest before
        /// the stored entries are read. The keys must match those in GetObjectData.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected ToolingDefinition(SerializationInfo info, StreamingContext context)
        {
            RestoreDefaults();
            info.GetValue("_forProbeRadius", ref _forProbeRadius);
            info.GetValue("_probeUnits", ref _probeUnits);
            info.GetValue("_displayAs", ref _displayAs);
            // The tooling type is stored as its own serialized object, so its subclass constructor
            // restores its offsets and any extra state.
            info.GetValue("_toolingDefinitionType", ref _toolingDefinitionType);
            info.GetValue("_profileName", ref _profileName);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("_forProbeRadius", _forProbeRadius);
            info.AddValue("_probeUnits", _probeUnits);
            info.AddValue("_displayAs", _displayAs);
            info.AddValue("_toolingDefinitionType", _toolingDefinitionType);
            info.AddValue("_profileName", _profileName);
        }

        public ToolingDefinition()
        {
            RestoreDefaults();
        }

        /// <summary>
        /// Does not call RestoreDefaults. Every field comes from the source, and the tooling type
        /// is the result of MakeCopy rather than the source's instance.
        /// </summary>
        public ToolingDefinition(ToolingDefinition tooling)
        {
            DisplayAs = tooling.DisplayAs;
            ForProbeRadius = tooling.ForProbeRadius;
            ProfileName = tooling.ProfileName;
            ToolingDefinitionType = tooling.ToolingDefinitionType.MakeCopy();
            ProbeUnits = tooling.ProbeUnits;
        }

        /// <summary>
        /// Left out of JSON because it only forwards to ToolingDefinitionType, which carries the
        /// offsets itself. Reading with no tooling type gives 0. Setting needs a tooling type to be
        /// present.
        /// </summary>
        [JsonIgnore]
        public double PlanarOffset
        {
            get => ToolingDefinitionType?.PlanarOffset ?? 0;
            set => ToolingDefinitionType.PlanarOffset = value;
        } 
        [JsonIgnore] 
        public double RadialOffset
        {
            get => ToolingDefinitionType?.RadialOffset ?? 0;
            set => ToolingDefinitionType.RadialOffset = value;
        }

        /// <summary>
        /// DisplayName treats this value as a radius in inches.
        /// </summary>
        public double ForProbeRadius
        {
            get => _forProbeRadius;
            set => _forProbeRadius = value;
        }

        public UnitOfLength.UnitType ProbeUnits
        {
            get => _probeUnits;
            set => _probeUnits = value;
        }

        public UnitOfLength.UnitType DisplayAs
        {
            get => _displayAs;
            set => _displayAs = value;
        }

        public ToolingType ToolingDefinitionType
        {
            get => _toolingDefinitionType;
            set => SetProperty(ref _toolingDefinitionType, value);
        }

        public string ProfileName
        {
            get => _profileName;
            set => _profileName = value;
        }

        /// <summary>
        /// The None tooling shows a fixed localized label. Otherwise the radius is shown as a
        /// diameter converted from inches into ProbeUnits.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (ToolingDefinitionType is NoneToolingType)
                {
                    return Strings.None;
                }

                return BuildNameDiameterAndUnitString(ProfileName, ForProbeRadius,
                    UnitOfLength.UnitType.Inch, ProbeUnits);
            }
        }


        /// <summary>
        /// Resets only the tooling type. Radius, units and profile name keep their values.
        /// </summary>
        public void RestoreDefaults()
        {
            ToolingDefinitionType = new PinNestToolingType(0.0, 0.0);
        }

        /// <summary>
        /// Example: name "Probe", radius 0.0625, from and to both Inch gives diameter 0.125 and the
        /// result Probe (0.125"). The number uses double.ToString, so the decimal separator follows
        /// the current culture.
        /// </summary>
        public static string BuildNameDiameterAndUnitString(string name, double radius, UnitOfLength.UnitType from,
            UnitOfLength.UnitType to)
        {
            var finalStr = name;
            // Convert length from units to output units and quantize to .0001

            var displayedValue = radius * 2;
            if (from != to)
            {
                displayedValue = UnitOfLength.Convert(displayedValue, from, to).Quantize();
            }
            else
            {
                displayedValue = displayedValue.Quantize();
            }

            // A diameter of zero or less returns just the name, which is null when the name is
            // null. An empty or null name with a positive diameter yields the number and unit
            // without parentheses.
            if (displayedValue > 0)
            {
                if (name?.Length > 0)
                {
                    finalStr += " (";
                }

                finalStr += displayedValue.ToString();
                // Units other than Inch and Meter get no suffix.
                if (to == UnitOfLength.UnitType.Inch)
                {
                    finalStr += "\"";
                }

                if (to == UnitOfLength.UnitType.Meter)
                {
                    finalStr += "mm";
                }

                if (name?.Length > 0)
                {
                    finalStr += ")";
                }
            }

            return finalStr;
        }

        /// <summary>
        /// Offsets are compared through their getters, so values a tooling ignores count as 0. A
        /// retro probe's tip is not compared directly, only through the offsets it switches on or
        /// off.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ToolingDefinition;
            if (other is null)
            {
                return false;
            }

            return other.DisplayAs == DisplayAs &&
                   other.ForProbeRadius.IsEqualWithinTolerance(ForProbeRadius) &&
                   other.ProbeUnits == ProbeUnits &&
                   other.ToolingDefinitionType.GetType() == ToolingDefinitionType.GetType() &&
                   other.PlanarOffset.IsEqualWithinTolerance(PlanarOffset) &&
                   other.RadialOffset.IsEqualWithinTolerance(RadialOffset);
        }

        /// <summary>
        /// Two nulls are equal. A null on the right only is unequal, because Equals returns false
        /// for null.
        /// </summary>
        public static bool operator ==(ToolingDefinition tooling1, ToolingDefinition tooling2)
        {
            if (tooling1 is null)
            {
                return tooling2 is null;
            }

            return tooling1.Equals(tooling2);
        }

        public static bool operator !=(ToolingDefinition tooling1, ToolingDefinition tooling2)
        {
            return !(tooling1 == tooling2);
        }

        public override int GetHashCode()
        {
            // Combines the same members that Equals compares, by XOR.
            return DisplayAs.GetHashCode() ^ ForProbeRadius.GetHashCode() ^ ToolingDefinitionType.GetType().GetHashCode() ^
                   ProbeUnits.GetHashCode() ^ PlanarOffset.GetHashCode() ^ RadialOffset.GetHashCode();
        }
    }
}
