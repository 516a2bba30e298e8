/*
 * Defines the serializable check classes for individual geometric tolerance types. Each class
 * builds on a shared check base and adds only the options its characteristic needs. Every class
 * has a copy constructor that calls the virtual Set. Classes with their own fields override Set:
 * it runs base.Set first, then copies its own values through an as-cast, so a source of another
 * check type resets them to defaults or null. Scale multiplies length-valued optional fields by
 * sLength after the base has run, and leaves null values null. The boolean overrides tell callers
 * which options, such as zone type, cross-section criteria and direction, apply to each check.
 */
using GARSALIA.Data.Framework;
using GARSALIA.GDT;
using GARSALIA.Logging;
using System;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Two-tier composite true position check: Mod and ModLowerTier are separate material modifiers
    /// for the upper and lower tier, and ProjectedZoneLowerTier is a nullable flag rather than a
    /// length.
    /// </summary>
    [Serializable]
    public class GDTCheckCompositeTruePositionToy : GDTCheckCompositeToy
    {
        #region Methods & Functions

        // Upgrade path - after deserializing
        [System.Runtime.Serialization.OnDeserializedAttribute()]
        internal void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Each tier is checked on its own, so when both tiers were stored as MMB they are both
            // set to RFS and OnThingChanged is called twice.
            if (Mod == GDTMatMod.MMB)
            {
                Mod = GDTMatMod.RFS;
                GetBuilding().OnThingChanged(this, true, true);
            }

            if (ModLowerTier == GDTMatMod.MMB)
            {
                ModLowerTier = GDTMatMod.RFS;
                GetBuilding().OnThingChanged(this, true, true);
            }
        }
        #endregion

        #region Interface Member functions
        public override string DescriptiveName => Strings.Composite_True_Position;
        #endregion

        #region Interface Member Vars
        /// <summary>
        /// The setter stores the value directly, with no validation and no change notification.
        /// </summary>
        public GDTTruePositionZoneType ZoneType
        {
            get { return zoneType; }
            set
            {
                zoneType = value;
            }
        }
        /// <summary>
        /// Length value where null means no projected zone; Scale multiplies it, and Set copies it
        /// only from another composite true position.
        /// </summary>
        public double? ProjectedZone { get; set; }
        /// <summary>
        /// A nullable flag rather than a length, so Scale does not touch it.
        /// </summary>
        public bool? ProjectedZoneLowerTier { get; set; }
        /// <summary>
        /// A length that Scale multiplies; whether it applies is decided per evaluation method by
        /// IsCrossSectionCriteriaValidForEvaluationMethod.
        /// </summary>
        public double? CrossSectionCriteria { get; set; }
        /// <summary>
        /// Only the deserialization hook turns MMB into RFS; the setter accepts MMB at runtime
        /// unchanged.
        /// </summary>
        public GDTMatMod Mod
        {
            get { return mod; }
            set {  mod = value; }
        }
        public GDTMatMod ModLowerTier
        {
            get { return modLowerTier; }
            set { modLowerTier = value; }
        }

        #endregion

        #region Constructors

        public GDTCheckCompositeTruePositionToy()
        {
        }

        /// <summary>
        /// Because source is this same type, Set copies every own field as well as the base fields.
        /// </summary>
        public GDTCheckCompositeTruePositionToy(GDTCheckCompositeTruePositionToy source)
        {
            Set(source);
        }

        public override void Set(GDTCheckToy source)
        {
            // Base fields are copied first, then this class's own fields are set.
            base.Set(source);

            // The as-cast yields null for other check types, so each field falls back to
            // Cylindrical, RFS or null. Example: copying from a GDTCheckTruePositionToy, which is
            // not a subclass of this class, discards its zone type and projected zone.
            var src = source as GDTCheckCompositeTruePositionToy;
            ZoneType = src?.ZoneType ?? GDTTruePositionZoneType.Cylindrical;
            Mod = src?.Mod ?? GDTMatMod.RFS;
            ModLowerTier = src?.ModLowerTier ?? GDTMatMod.RFS;
            ProjectedZone = src?.ProjectedZone;
            ProjectedZoneLowerTier = src?.ProjectedZoneLowerTier;
            CrossSectionCriteria = src?.CrossSectionCriteria;
        }
        #endregion

        #region Misc Member Methods

        /// <summary>
        /// Unset nullable values print as the literal text null, so an unset value can be told
        /// apart from an empty one.
        /// </summary>
        public override string ToString()
        {
            return base.ToString()
                + $@", ZoneType: {ZoneType}"
                + $@", Mod: {Mod}"
                + $@", ModLowerTier: {ModLowerTier}"
                + @", ProjectedZone: " + (ProjectedZone?.ToString() ?? "null")
                + @", ProjectedZoneLowerTier: " + (ProjectedZoneLowerTier?.ToString() ?? "null")
                + @", CrossSectionCriteria: " + (CrossSectionCriteria?.ToString() ?? "null");
        }

        /// <summary>
        /// Example: with sLength 25.4, a ProjectedZone of 0.5 becomes 12.7 and null stays null.
        /// ZoneType and the modifiers are not length values and are left as they are; sAngle is
        /// only passed on to the base.
        /// </summary>
        public override void Scale(double sLength, double sAngle)
        {
            base.Scale(sLength, sAngle);
            if (ProjectedZone != null)
            {
                ProjectedZone = ProjectedZone * sLength;
            }
            if (CrossSectionCriteria != null)
            {
                CrossSectionCriteria = CrossSectionCriteria * sLength;
            }
        }

        public override bool HasZoneType => true;

        public override bool HasCrossSectionCriteria => true;

        /// <summary>
        /// Compares against the enum member's name as text, so any member whose name contains the
        /// uppercase substring ISO returns true and every other member returns false. Renaming enum
        /// members changes the result.
        /// </summary>
        public override bool IsCrossSectionCriteriaValidForEvaluationMethod(GDTEvaluationMethods method)
        {
            if (method.ToString().Contains("ISO"))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region Member Vars
        /// <summary>
        /// Backing fields for ZoneType, Mod and ModLowerTier, which are the names serialization
        /// sees for these values.
        /// </summary>
        private GDTTruePositionZoneType zoneType;
        private GDTMatMod mod;
        private GDTMatMod modLowerTier;
        #endregion
    }

    /// <summary>
    /// Concentricity check with a material modifier inherited from its base. Its only own option is
    /// a nullable cross-section length.
    /// </summary>
    [Serializable]
    public class GDTCheckConcentricityToy : GDTCheckBasicTolWithMatModToy
    {
        #region Interface Member Functions
        public override string DescriptiveName => Strings.Concentricity;
        #endregion

        #region Interface Member Variables
        public double? CrossSectionCriteria { get; set; }
        #endregion

        #region Constructors
        public GDTCheckConcentricityToy()
        {
        }

        public GDTCheckConcentricityToy(GDTCheckConcentricityToy source)
        {
            Set(source);
        }

        /// <summary>
        /// A source of another check type leaves CrossSectionCriteria null after the base fields
        /// are copied.
        /// </summary>
        public override void Set(GDTCheckToy source)
        {
            base.Set(source);
            var src = source as GDTCheckConcentricityToy;
            CrossSectionCriteria = src?.CrossSectionCriteria;
        }
        #endregion

        #region Misc
        public override string ToString()
        {
            return base.ToString()
                + @", CrossSectionCriteria: " + (CrossSectionCriteria?.ToString() ?? "null");
        }

        /// <summary>
        /// Only the cross-section length is multiplied; a null value stays null.
        /// </summary>
        public override void Scale(double sLength, double sAngle)
        {
            base.Scale(sLength, sAngle);
            if (CrossSectionCriteria != null)
            {
                CrossSectionCriteria = CrossSectionCriteria * sLength;
            }
        }

        public override bool HasCrossSectionCriteria => true;

        /// <summary>
        /// Unlike true position, cross-section criteria are accepted for every evaluation method.
        /// </summary>
        public override bool IsCrossSectionCriteriaValidForEvaluationMethod(GDTEvaluationMethods method)
        {
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Cylindricity has no options of its own, so the copy constructor relies on the inherited Set.
    /// </summary>
    [Serializable]
    public class GDTCheckCylindricityToy : GDTCheckBasicTolToy
    {
        #region Interface Member Functions
        public override string DescriptiveName => Strings.Cylindricity;
        #endregion

        public GDTCheckCylindricityToy()
        {
        }

        public GDTCheckCylindricityToy(GDTCheckCylindricityToy source)
        {
            Set(source);
        }

        public override bool DataTransformAffectsResults => false;
    }

    /// <summary>
    /// Diameter dimension check with no fields of its own; copying and scaling come from the
    /// length-units base.
    /// </summary>
    [Serializable]
    public class GDTCheckDiameterToy : GDTCheckDimensionLengthUnitsToy
    {
        #region Interface Member Functions
        public override string DescriptiveName => Strings.Diameter;
        #endregion

        public GDTCheckDiameterToy()
        {
        }

        public GDTCheckDiameterToy(GDTCheckDiameterToy source)
        {
            Set(source);
        }

        public override bool DataTransformAffectsResults => false;
    }

    /// <summary>
    /// Flatness check with optional per-unit-area evaluation, selected by PerUnitAreaType and sized
    /// by the nullable lengths below.
    /// </summary>
    [Serializable]
    public class GDTCheckFlatnessToy : GDTCheckBasicTolToy
    {
        public override string DescriptiveName => Strings.Flatness;

        public GDTFlatnessPerUnitAreaType PerUnitAreaType { get; set; }
        public double? PerUnitAreaLength { get; set; }
        public double? PerUnitAreaWidth { get; set; }
        public double? PerUnitAreaDiameter { get; set; }
        /// <summary>
        /// The two step-over percentages are copied by Set but never scaled, because they are
        /// percentages rather than lengths.
        /// </summary>
        public double? PerUnitAreaLengthStepOverPercent { get; set; }
        public double? PerUnitAreaWidthStepOverPercent { get; set; }

        public GDTCheckFlatnessToy()
        {
        }

        public GDTCheckFlatnessToy(GDTCheckFlatnessToy source)
        {
            Set(source);
        }

        public override void Set(GDTCheckToy source)
        {
            base.Set(source);

            var src = source as GDTCheckFlatnessToy;
            // A non-flatness source resets the type to None and clears all per-unit-area
            // sizes.
            PerUnitAreaType = src?.PerUnitAreaType ?? GDTFlatnessPerUnitAreaType.None;
            PerUnitAreaLength = src?.PerUnitAreaLength;
            PerUnitAreaWidth = src?.PerUnitAreaWidth;
            PerUnitAreaDiameter = src?.PerUnitAreaDiameter;
            PerUnitAreaLengthStepOverPercent = src?.PerUnitAreaLengthStepOverPercent;
            PerUnitAreaWidthStepOverPercent = src?.PerUnitAreaWidthStepOverPercent;
        }

        public override string ToString()
        {
            return base.ToString()
                + $@", PerUnitAreaType: {PerUnitAreaType}"
                + @", PerUnitAreaLength: " + (PerUnitAreaLength?.ToString() ?? "null")
                + @", PerUnitAreaWidth: " + (PerUnitAreaWidth?.ToString() ?? "null")
                + @", PerUnitAreaDiameter: " + (PerUnitAreaDiameter?.ToString() ?? "null")
                + @", PerUnitAreaLengthStepOverPercent: " + (PerUnitAreaLengthStepOverPercent?.ToString() ?? "null")
                + @", PerUnitAreaWidthStepOverPercent: " + (PerUnitAreaWidthStepOverPercent?.ToString() ?? "null");
        }

        /// <summary>
        /// Example: with sLength 2, a length of 10 and a width of 5 become 20 and 10, while a
        /// step-over of 50 percent stays 50. A null diameter stays null.
        /// </summary>
        public override void Scale(double sLength, double sAngle)
        {
            base.Scale(sLength, sAngle);
            if (PerUnitAreaLength != null)
            {
                PerUnitAreaLength = PerUnitAreaLength * sLength;
            }
            if (PerUnitAreaWidth != null)
            {
                PerUnitAreaWidth = PerUnitAreaWidth * sLength;
            }
            if (PerUnitAreaDiameter != null)
            {
                PerUnitAreaDiameter = PerUnitAreaDiameter * sLength;
            }
        }

        /// <summary>
        /// Flatness accepts a direction, which the basic shape checks such as cylindricity do not
        /// override to allow.
        /// </summary>
        public override bool SupportsDirection => true;

        public override bool DataTransformAffectsResults => false;
    }

    /// <summary>
    /// Line profile check with an optional outer tolerance and cross-section criteria. Both are
    /// lengths and both are scaled.
    /// </summary>
    [Serializable]
    public class GDTCheckLineProfileToy : GDTCheckBasicTolToy
    {
        #region Interface Member Functions
        public override string DescriptiveName => Strings.Line_Profile;
        #endregion

        #region Interface Member Variables
        public double? OuterTolerance { get; set; }
        public double? CrossSectionCriteria { get; set; }
        #endregion


        #region Constructors
        public GDTCheckLineProfileToy()
        {
        }

        public GDTCheckLineProfileToy(GDTCheckLineProfileToy source)
        {
            Set(source);
        }

        /// <summary>
        /// A source that is not a line profile, including a surface profile, clears both
        /// OuterTolerance and CrossSectionCriteria.
        /// </summary>
        public override void Set(GDTCheckToy source)
        {
            base.Set(source);
            var src = source as GDTCheckLineProfileToy;
            OuterTolerance = src?.OuterTolerance;
            CrossSectionCriteria = src?.CrossSectionCriteria;
        }
        #endregion

        #region Misc
        public override string ToString()
        {
            return base.ToString()
                + @", OuterTolerance: " + (OuterTolerance?.ToString() ?? "null")
                + @", CrossSectionCriteria: " + (CrossSectionCriteria?.ToString() ?? "null");
        }

        public override void Scale(double sLength, double sAngle)
        {
            base.Scale(sLength, sAngle);
            if (OuterTolerance != null)
            {
                OuterTolerance = OuterTolerance * sLength;
            }
            if (CrossSectionCriteria != null)
            {
                CrossSectionCriteria = CrossSectionCriteria * sLength;
            }
        }

        public override bool SupportsDirection => true;

        public override bool HasCrossSectionCriteria => true;

        /// <summary>
        /// Cross-section criteria are accepted for every evaluation method here.
        /// </summary>
        public override bool IsCrossSectionCriteriaValidForEvaluationMethod(GDTEvaluationMethods method)
        {
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Parallelism has no state of its own; Set, Scale and ToString come from the orientation base.
    /// </summary>
    [Serializable]
    public class GDTCheckParallelismToy : GDTCheckOrientationToy
    {
        #region Interface Member Functions
        public override string DescriptiveName => Strings.Parallelism;
        #endregion

        public GDTCheckParallelismToy()
        {
        }

        public GDTCheckParallelismToy(GDTCheckParallelismToy source)
        {
            Set(source);
        }
    }

    /// <summary>
    /// Same shape as parallelism; only the descriptive name differs.
    /// </summary>
    [Serializable]
    public class GDTCheckPerpendicularityToy : GDTCheckOrientationToy
    {
        #region Interface Member Functions
        public override string DescriptiveName => Strings.Perpendicularity;
        #endregion

        public GDTCheckPerpendicularityToy()
        {
        }

        public GDTCheckPerpendicularityToy(GDTCheckPerpendicularityToy source)
        {
            Set(source);
        }
    }

    /// <summary>
    /// Radius dimension check with no fields of its own.
    /// </summary>
    [Serializable]
    public class GDTCheckRadiusToy : GDTCheckDimensionLengthUnitsToy
    {
        #region Interface Member Functions
        public override string DescriptiveName => Strings.Radius;
        #endregion

        public GDTCheckRadiusToy()
        {
        }

        public GDTCheckRadiusToy(GDTCheckRadiusToy source)
        {
            Set(source);
        }

        public override bool DataTransformAffectsResults => false;
    }

    /// <summary>
    /// Straightness check with a material modifier from its base, plus a zone type, per-unit-length
    /// evaluation and cross-section criteria.
    /// </summary>
    [Serializable]
    public class GDTCheckStraightnessToy : GDTCheckBasicTolWithMatModToy
    {
        #region Interface Member Functions
        public override string DescriptiveName => Strings.Straightness;
        #endregion

        #region Member Variables
        /// <summary>
        /// The setter stores the value directly; the parameterless constructor leaves the enum's
        /// zero value.
        /// </summary>
        public GDTStraightnessZoneType ZoneType
        {
            get { return zoneType; }
            set
            {
                zoneType = value;
            }
        }
        public double? PerUnitLength { get; set; }
        public double? PerUnitLengthStepOverPercent { get; set; }
        public double? CrossSectionCriteria { get; set; }
        #endregion

        #region Constructors
        public GDTCheckStraightnessToy()
        {
        }

        public GDTCheckStraightnessToy(GDTCheckStraightnessToy source)
        {
            Set(source);
        }

        public override void Set(GDTCheckToy source)
        {
            base.Set(source);

            var src = source as GDTCheckStraightnessToy;
            // Defaults to Surface when the source is another check type. The
            // parameterless constructor leaves the enum's zero value instead.
            ZoneType = src?.ZoneType ?? GDTStraightnessZoneType.Surface;
            PerUnitLength = src?.PerUnitLength;
            PerUnitLengthStepOverPercent = src?.PerUnitLengthStepOverPercent;
            CrossSectionCriteria = src?.CrossSectionCriteria;
        }
        #endregion

        #region Misc Member Methods
        public override string ToString()
        {
            return base.ToString()
                + $@", ZoneType: {ZoneType}"
                + @", PerUnitLength: " + (PerUnitLength?.ToString() ?? "null")
                + @", PerUnitLengthStepOverPercent: " + (PerUnitLengthStepOverPercent?.ToString() ?? "null")
                + @", CrossSectionCriteria: " + (CrossSectionCriteria?.ToString() ?? "null");
        }

        /// <summary>
        /// Example: with sLength 0.5, a PerUnitLength of 40 becomes 20, while
        /// PerUnitLengthStepOverPercent is left unchanged because it is not a length.
        /// </summary>
        public override void Scale(double sLength, double sAngle)
        {
            base.Scale(sLength, sAngle);
            if (PerUnitLength != null)
            {
                PerUnitLength = PerUnitLength * sLength;
            }
            if (CrossSectionCriteria != null)
            {
                CrossSectionCriteria = CrossSectionCriteria * sLength;
            }
        }

        public override bool HasZoneType => true;

        public override bool SupportsDirection => true;

        public override bool HasCrossSectionCriteria => true;

        /// <summary>
        /// Cross-section criteria are accepted for every evaluation method.
        /// </summary>
        public override bool IsCrossSectionCriteriaValidForEvaluationMethod(GDTEvaluationMethods method)
        {
            return true;
        }

        public override bool DataTransformAffectsResults => false;
        #endregion

        private GDTStraightnessZoneType zoneType;
    }

    /// <summary>
    /// Surface profile check that adds only an outer tolerance; it does not override
    /// HasCrossSectionCriteria, unlike line profile.
    /// </summary>
    [Serializable]
    public class GDTCheckSurfaceProfileToy : GDTCheckBasicTolToy
    {
        #region Interface Member Functions
        public override string DescriptiveName => Strings.Surface_Profile;
        #endregion

        #region Interface Member Variables
        public double? OuterTolerance { get; set; }
        #endregion

        #region Constructors
        public GDTCheckSurfaceProfileToy()
        {
        }

        public GDTCheckSurfaceProfileToy(GDTCheckSurfaceProfileToy source)
        {
            Set(source);
        }

        public override void Set(GDTCheckToy source)
        {
            base.Set(source);
            var src = source as GDTCheckSurfaceProfileToy;
            OuterTolerance = src?.OuterTolerance;
        }
        #endregion

        #region Misc
        public override string ToString()
        {
            return base.ToString()
                + @", OuterTolerance: " + (OuterTolerance?.ToString() ?? "null");
        }

        /// <summary>
        /// Only OuterTolerance is scaled here; a null value stays null.
        /// </summary>
        public override void Scale(double sLength, double sAngle)
        {
            base.Scale(sLength, sAngle);
            if (OuterTolerance != null)
            {
                OuterTolerance = OuterTolerance * sLength;
            }
        }
        #endregion
    }

    /// <summary>
    /// Total runout has no options of its own and relies on the inherited Set and Scale.
    /// </summary>
    [Serializable]
    public class GDTCheckTotalRunoutToy : GDTCheckBasicTolToy
    {
        #region Interface Member Functions
        public override string DescriptiveName => Strings.Total_Runout;
        #endregion

        public GDTCheckTotalRunoutToy()
        {
        }

        public GDTCheckTotalRunoutToy(GDTCheckTotalRunoutToy source)
        {
            Set(source);
        }
    }

    /// <summary>
    /// Single-tier true position check that takes its material modifier from its base. Unlike the
    /// composite class, it has no deserialization step that rewrites modifiers.
    /// </summary>
    [Serializable]
    public class GDTCheckTruePositionToy : GDTCheckBasicTolWithMatModToy
    {
        #region Interface Member Functions
        public override string DescriptiveName => Strings.True_Position;
        #endregion

        #region Interface Member Variables
        public GDTTruePositionZoneType ZoneType
        {
            get { return zoneType; }
            set
            {
                zoneType = value;
            }
        }
        public double? ProjectedZone { get; set; }
        public double? CrossSectionCriteria { get; set; }
        #endregion

        #region Constructors

        public GDTCheckTruePositionToy()
        {
        }

        public GDTCheckTruePositionToy(GDTCheckTruePositionToy source)
        {
            Set(source);
        }

        public override void Set(GDTCheckToy source)
        {
            base.Set(source);

            // Copying from a composite true position does not keep its zone type or projected
            // zone, because that class does not derive from this one; the values fall back to
            // Cylindrical and null.
            var src = source as GDTCheckTruePositionToy;
            ZoneType = src?.ZoneType ?? GDTTruePositionZoneType.Cylindrical;
            ProjectedZone = src?.ProjectedZone;
            CrossSectionCriteria = src?.CrossSectionCriteria; 
        }
        #endregion

        #region Misc Member Methods

        public override string ToString()
        {
            return base.ToString()
                + $@", ZoneType: {ZoneType}"
                + @", ProjectedZone: " + (ProjectedZone?.ToString() ?? "null")
                + @", CrossSectionCriteria: " + (CrossSectionCriteria?.ToString() ?? "null");
        }

        /// <summary>
        /// ProjectedZone and CrossSectionCriteria are the only lengths multiplied; ZoneType is left
        /// unchanged.
        /// </summary>
        public override void Scale(double sLength, double sAngle)
        {
            base.Scale(sLength, sAngle);
            if (ProjectedZone != null)
            {
                ProjectedZone = ProjectedZone * sLength;
            }
            if (CrossSectionCriteria != null)
            {
                CrossSectionCriteria = CrossSectionCriteria * sLength;
            }
        }

        public override bool HasZoneType => true;

        public override bool HasCrossSectionCriteria => true;

        /// <summary>
        /// Same name-substring test as the composite check: a method is valid only when its enum
        /// name contains ISO.
        /// </summary>
        public override bool IsCrossSectionCriteriaValidForEvaluationMethod(GDTEvaluationMethods method)
        {
            if (method.ToString().Contains("ISO"))
            {
                return true;
            }
            return false;
        }
        #endregion

        private GDTTruePositionZoneType zoneType;
    }

    /// <summary>
    /// Width dimension check with no fields of its own; copying and scaling come from the
    /// length-units base.
    /// </summary>
    [Serializable]
    public class GDTCheckWidthToy : GDTCheckDimensionLengthUnitsToy
    {
        #region Interface Member Functions
        public override string DescriptiveName => Strings.Width;
        #endregion

        public GDTCheckWidthToy()
        {
        }

        public GDTCheckWidthToy(GDTCheckWidthToy source)
        {
            Set(source);
        }

        public override bool DataTransformAffectsResults => false;
    }
}
