/*
 * Turns enum values from many parts of the program into display text drawn from the Strings
 * resource classes, plus one reflection helper that reads an attribute off an enum member. Each
 * GetLocalizationKey overload is an extension method chosen at compile time by the enum type of
 * its receiver, and maps each handled member through a switch. A few overloads join several
 * entries with fixed text, and some return literal punctuation or words instead of a Strings
 * entry. A value a switch does not name, such as a number cast to the enum type, falls through to
 * an empty string; the target-type overload instead returns the enum's own name, and GetAttribute
 * returns null. No method keeps state, so calls can come in any order and from any caller.
 */
using System;
using GARSALIA.GDT;
using GARSALIA.Graphics;
using GARSALIA.Core;
using UI.Interfaces;
using UI.Interfaces.Data;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Instruments;
using static GARSALIA.Instruments.Measurement;
using UI.Localization;
using GARSALIA.GraphicsPanes;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels;
using UI.Interfaces.Dialogs;
using UI.Interfaces.InstrumentInterfaces;
using UI.Interfaces.Reports;
using UI.Interfaces.Settings;
using UI.Settings;
using GARSALIA.WorkSpace;
using GARSALIA.CAD;
using GARSALIA.Data.Metrology.Import;
using GARSALIA.Geometry;
using UI.Data;
using Strings = UI.Localization.Strings;


namespace UI.BusinessLogic.Helpers
{
    /// <summary>
    /// Static and stateless. The overloads share one name and differ only by the receiver's enum
    /// type, so a call such as mode.GetLocalizationKey() binds to the matching switch at compile
    /// time. Several unit overloads add an optional abbreviated flag that picks a short entry
    /// instead of the full one.
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>The attribute of the given type on the enum member, or null.</summary>
        public static TAttribute GetAttribute<TAttribute, TEnum>(TEnum value) where TAttribute : Attribute
        {
            // The field lookup succeeds only when the value prints as exactly one member name. An
            // undefined value 7 prints as "7", and a flags combination prints as "A, B"; neither
            // is a field name, so member is null. If two members share a numeric value, ToString
            // yields one of their names, and that member's attribute is the one read. TEnum is
            // unconstrained, so a null value throws here.
            var member = typeof(TEnum).GetField(value.ToString());
            // GetCustomAttribute returns null when the member carries no attribute of this type,
            // and throws AmbiguousMatchException when it carries more than one. It filters by
            // typeof(TAttribute), so a non-null result always passes the cast.
            return member == null ? null : (TAttribute)Attribute.GetCustomAttribute(member, typeof(TAttribute));
        }

        /// <summary>
        /// Unlike the other overloads, this one has its own method name, so callers write
        /// orientation.GetLocalizationKeyOrientation() rather than GetLocalizationKey(). It handles
        /// Landscape and Portrait with their own entries.
        /// </summary>
        public static string GetLocalizationKeyOrientation(this PageOrientation pageOrientation)
        {
            switch (pageOrientation)
            {
                case PageOrientation.Landscape:
                    return Strings.LandscapePageOrientation;
                case PageOrientation.Portrait:
                    return Strings.PortraitPageOrientation;
            }

            // Reached for any PageOrientation that is neither Landscape nor Portrait, for example
            // (PageOrientation)5. The caller gets an empty string rather than an exception.
            return string.Empty;
        }

        /// <summary>
        /// Round and Square each map to their own SlotType_ entry. Any other Slot.TypeOfSlot value
        /// falls out of the switch and gives an empty string.
        /// </summary>
        public static string GetLocalizationKey(this Slot.TypeOfSlot slotType)
        {
            switch (slotType)
            {
                case Slot.TypeOfSlot.Round:
                    return Strings.SlotType_Round;
                case Slot.TypeOfSlot.Square:
                    return Strings.SlotType_Square;
            }

            return string.Empty;
        }

        /// <summary>
        /// Line reuses the general Line entry, the same one AnnotationType.Line returns, so a line
        /// graphic and a line annotation show identical text. Spike has its own entry.
        /// </summary>
        public static string GetLocalizationKey(this VectorGraphicType graphicType)
        {
            switch (graphicType)
            {
                case VectorGraphicType.Line:
                    return Strings.Line;
                case VectorGraphicType.Spike:
                    return Strings.Spike;
            }

            return string.Empty;
        }

        /// <summary>
        /// Ignore is shown with the None entry, not a label of its own. The three handled modes
        /// therefore read as the Auto, Reverse_Offset and None entries.
        /// </summary>
        public static string GetLocalizationKey(this GeometryPlanarSettings.Mode mode)
        {
            switch (mode)
            {
                case GeometryPlanarSettings.Mode.Auto:
                    return Strings.Auto;
                case GeometryPlanarSettings.Mode.ReverseOffset:
                    return Strings.Reverse_Offset;
                case GeometryPlanarSettings.Mode.Ignore:
                    return Strings.None;
            }

            return string.Empty;
        }

        /// <summary>
        /// Follows the planar mode mapping: Auto maps to the shared Auto entry and Ignore maps to
        /// None. Inside and Outside get their own entries. A value outside these four gives an
        /// empty string.
        /// </summary>
        public static string GetLocalizationKey(this GeometryRadialSettings.OffsetMode offsetMode)
        {
            switch (offsetMode)
            {
                case GeometryRadialSettings.OffsetMode.Auto:
                    return Strings.Auto;
                case GeometryRadialSettings.OffsetMode.Inside:
                    return Strings.Inside;
                case GeometryRadialSettings.OffsetMode.Outside:
                    return Strings.Outside;
                case GeometryRadialSettings.OffsetMode.Ignore:
                    return Strings.None;
            }

            return string.Empty;
        }
        
        /// <summary>
        /// Handles Auto, Inward and Outward. Auto shares the Auto entry with the offset and planar
        /// modes above, so all three controls show the same word for their automatic choice.
        /// </summary>
        public static string GetLocalizationKey(this GeometryRadialSettings.SurfaceDirection surfaceDir)
        {
            switch (surfaceDir)
            {
                case GeometryRadialSettings.SurfaceDirection.Auto:
                    return Strings.Auto;
                case GeometryRadialSettings.SurfaceDirection.Inward:
                    return Strings.Inward;
                case GeometryRadialSettings.SurfaceDirection.Outward:
                    return Strings.Outward;
            }

            return string.Empty;
        }

        /// <summary>
        /// None maps to the None entry. VectorGroup shares the Vector_Group entry with
        /// Group.VectorGroup, so the output choice and the property group carry the same text.
        /// Cloud and Mesh have their own entries.
        /// </summary>
        public static string GetLocalizationKey(this ComparisonSettings.OutputMode outputMode)
        {
            switch (outputMode)
            {
                case ComparisonSettings.OutputMode.None:
                    return Strings.None;
                case ComparisonSettings.OutputMode.VectorGroup:
                    return Strings.Vector_Group;
                case ComparisonSettings.OutputMode.Cloud:
                    return Strings.Cloud;
                case ComparisonSettings.OutputMode.Mesh:
                    return Strings.Mesh;
            }

            return string.Empty;
        }

        /// <summary>
        /// Five handled zone types, each with its own entry. Cylindrical here uses the plain
        /// Cylindrical entry, which differs from the CylindricalCoordinateSystem entry that
        /// CoordinateSystem.Cylindrical returns further down.
        /// </summary>
        public static string GetLocalizationKey(this MergedZoneTypeForUi zoneType)
        {
            switch (zoneType)
            {
                case MergedZoneTypeForUi.None:
                    return Strings.None;
                case MergedZoneTypeForUi.Cylindrical:
                    return Strings.Cylindrical;
                case MergedZoneTypeForUi.Planar:
                    return Strings.Planar;
                case MergedZoneTypeForUi.Spherical:
                    return Strings.Spherical;
                case MergedZoneTypeForUi.Surface:
                    return Strings.Surface;
            }

            return string.Empty;
        }

        /// <summary>
        /// Unlike most overloads here, this switch has an explicit default rather than a return
        /// after the switch; the result is the same, an empty string for any unnamed value. Several
        /// construction methods share one label, so the text cannot be mapped back to a single
        /// method.
        /// </summary>
        public static string GetLocalizationKey(this ConstructionMethod constructionMethod)
        {
            switch (constructionMethod)
            {
                case ConstructionMethod.Unknown:
                    // Returns a fixed English literal, not a Strings entry. This text stays the
                    // same whatever the Strings resource holds.
                    return "Unknown";
                case ConstructionMethod.Auto:
                    return Strings.Auto;
                case ConstructionMethod.FitToPoints:
                    return Strings.Fit_To_Points;
                case ConstructionMethod.FitToCloud:
                    return Strings.Fit_to_Cloud;
                // MeasuredSinglePoint and SinglePoint both map to Single_Point. The two methods
                // are indistinguishable by their label.
                case ConstructionMethod.MeasuredSinglePoint:
                    return Strings.Single_Point;
                case ConstructionMethod.SinglePoint:
                    return Strings.Single_Point;
                case ConstructionMethod.ExtractFromCloud:
                    return Strings.Extract_From_Cloud;
                case ConstructionMethod.CylinderPlaneIntersection:
                    return Strings.Cylinder_Plane_Intersection;
                case ConstructionMethod.ConePlaneIntersection:
                    return Strings.Cone_Plane_Intersection;
                case ConstructionMethod.PlanePlaneIntersection:
                    // PlanePlaneIntersection uses the Plane_to_Plane_Intersection entry. The
                    // Strings entry names do not follow the enum member names one for one, so
                    // search by the Strings name when changing a label.
                    return Strings.Plane_to_Plane_Intersection;
                case ConstructionMethod.LineProjectedToPlane:
                    return Strings.Line_Projected_to_Plane;
                case ConstructionMethod.MutualPerpendicular:
                    return Strings.Mutual_Perpendicular;
                case ConstructionMethod.BetweenPointAndLine:
                    return Strings.Between_Point_and_Line;
                case ConstructionMethod.BetweenPointAndIPlanar:
                    return Strings.Between_Point_And_Planar;
                case ConstructionMethod.FromObjectAxis:
                    return Strings.From_Object_Axis;
                case ConstructionMethod.LineLineBisector:
                    return Strings.Line_to_Line_Bisector;
                case ConstructionMethod.ParallelThroughPoint:
                    return Strings.Parallel_Through_Point;
                case ConstructionMethod.PlanePlaneBisector:
                    return Strings.Plane_to_Plane_Bisector;
                case ConstructionMethod.PointAndDirection:
                    return Strings.Point_and_Direction;
                case ConstructionMethod.OffsetPlane:
                    return Strings.Offset_Plane;
                case ConstructionMethod.FromObject:
                    return Strings.From_Object;
                case ConstructionMethod.LinePlaneIntersection:
                    return Strings.Line_to_Plane_Intersection;
                case ConstructionMethod.ThreePlaneIntersection:
                    return Strings.Three_Plane_Intersection;
                case ConstructionMethod.PointProjectedToLine:
                    return Strings.Point_Projected_to_Line;
                case ConstructionMethod.LineLineMutualPerpMidpoint:
                    // The entry name carries a double underscore,
                    // Line_to_Line__Mutual_Perpendicular_Midpoint. It must be spelled exactly so
                    // for the Strings property to resolve.
                    return Strings.Line_to_Line__Mutual_Perpendicular_Midpoint;
                case ConstructionMethod.ObjectMidPoint:
                    return Strings.Object_Midpoint;
                case ConstructionMethod.PlanarLineLineIntersection:
                    return Strings.Planar_Line_to_Line_Intersection;
                case ConstructionMethod.ConeCylinderIntersection:
                    return Strings.Cone_Cylinder_Intersection;
                // Any ConstructionMethod not listed above, including an undefined numeric value,
                // yields an empty string.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// FromObject is labelled with the From_Object key, the same text used for
        /// ConstructionMethod.FromObject.
        /// </summary>
        public static string GetLocalizationKey(this FrameWizardBehaviorSettings.FrameWizardMethod method)
        {
            switch (method)
            {
                case FrameWizardBehaviorSettings.FrameWizardMethod.FromAxes:
                    // FromAxes is labelled with the From_Features entry, not a From_Axes entry.
                    // The label text is therefore shared with anything else that shows
                    // From_Features.
                    return Strings.From_Features;
                case FrameWizardBehaviorSettings.FrameWizardMethod.FromObject:
                    return Strings.From_Object;
            }

            // Any wizard method other than FromAxes and FromObject gives an empty string.
            return string.Empty;
        }

        /// <summary>
        /// Grid and General each map to their own entry. An unnamed MeshMethod falls through to an
        /// empty string.
        /// </summary>
        public static string GetLocalizationKey(this MeshMakerSettings.MeshMethod method)
        {
            switch (method)
            {
                case MeshMakerSettings.MeshMethod.Grid:
                    return Strings.Grid;
                case MeshMakerSettings.MeshMethod.General:
                    return Strings.General;
            }

            return string.Empty;
        }

        /// <summary>
        /// Manual maps to the Manual entry, also used by ScaleMethod.Manual. Multiple maps to
        /// Multi_Pass, so the text differs from the enum member name.
        /// </summary>
        public static string GetLocalizationKey(this MeasurementMode modeType)
        {
            switch (modeType)
            {
                case MeasurementMode.Manual:
                    return Strings.Manual;
                case MeasurementMode.Multiple:
                    return Strings.Multi_Pass;
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps the two alignment choices to the Activate and Deactivate verbs. Deactivate is the
        /// same entry DialogButton.Deactivate returns.
        /// </summary>
        public static string GetLocalizationKey(this ActivateOrDeactivateAlignmentOption playAlignmentOption)
        {
            switch (playAlignmentOption)
            {
                case ActivateOrDeactivateAlignmentOption.Activate:
                    return Strings.Activate;
                case ActivateOrDeactivateAlignmentOption.Deactivate:
                    return Strings.Deactivate;
            }

            return string.Empty;
        }

        /// <summary>
        /// Freeze and Thaw each map to their own verb entry. Any other value gives an empty string.
        /// </summary>
        public static string GetLocalizationKey(this FreezeOrThawOption playStateOption)
        {
            switch (playStateOption)
            {
                case FreezeOrThawOption.Freeze:
                    return Strings.Freeze;
                case FreezeOrThawOption.Thaw:
                    return Strings.Thaw;
            }

            return string.Empty;
        }

        /// <summary>
        /// Connect and Disconnect map to the verb entries. These are separate from Connected and
        /// Disconnected, which the instrument status overload returns.
        /// </summary>
        public static string GetLocalizationKey(this ConnectOrDisconnectOption connectOption)
        {
            switch (connectOption)
            {
                case ConnectOrDisconnectOption.Connect:
                    return Strings.Connect;
                case ConnectOrDisconnectOption.Disconnect:
                    return Strings.Disconnect;
            }

            return string.Empty;
        }

        /// <summary>
        /// Open and Close map to the matching verb entries. An unnamed value gives an empty string.
        /// </summary>
        public static string GetLocalizationKey(this OpenOrCloseOption playWatchOption)
        {
            switch (playWatchOption)
            {
                case OpenOrCloseOption.Open:
                    return Strings.Open;
                case OpenOrCloseOption.Close:
                    return Strings.Close;
            }

            return string.Empty;
        }
        /// <summary>
        /// Four drawing kinds, each with its own entry. TitlePage and PageTemplate use
        /// underscore-joined entries, Title_Page and Page_Template.
        /// </summary>
        public static string GetLocalizationKey(this DrawingType drawingType)
        {
            switch (drawingType)
            {
                case DrawingType.Drawing:
                    return Strings.Drawing;
                case DrawingType.Figure:
                    return Strings.Figure;
                case DrawingType.TitlePage:
                    return Strings.Title_Page;
                case DrawingType.PageTemplate:
                    return Strings.Page_Template;
            }

            return string.Empty;
        }

        /// <summary>
        /// Seven labels cover eight handled styles. Continuous and TolerancedContinuous stay
        /// distinct, and the discrete styles map to Discrete_8, Discrete_16 and Discrete_32.
        /// </summary>
        public static string GetLocalizationKey(this ColorizerStyleType styleType)
        {
            switch (styleType)
            {
                case ColorizerStyleType.Continuous:
                    return Strings.Continuous;
                case ColorizerStyleType.TolerancedGoNoGo:
                    return Strings.Toleranced_Go_NoGo;
                case ColorizerStyleType.TolerancedContinuous:
                    return Strings.Toleranced_Continuous;
                case ColorizerStyleType.Shrinking:
                // Shrinking falls through to this case. It shows the same
                // Toleranced_Go_NoGo_WithWarning text as TolerancedGoNoGoWithWarning.
                case ColorizerStyleType.TolerancedGoNoGoWithWarning:
                    return Strings.Toleranced_Go_NoGo_WithWarning;
                case ColorizerStyleType.Discrete8Step:
                    return Strings.Discrete_8;
                case ColorizerStyleType.Discrete16Step:
                    return Strings.Discrete_16;
                case ColorizerStyleType.Discrete32Step:
                    return Strings.Discrete_32;
            }

            return string.Empty;
        }

        /// <summary>
        /// Each of the seven stop kinds has its own entry. Percentage is the same entry
        /// StopValDataType.Percentage returns, so both lists show identical text for it.
        /// </summary>
        public static string GetLocalizationKey(this ColorizerStopType stopType)
        {
            switch (stopType)
            {
                case ColorizerStopType.HighLimit:
                    return Strings.High_Limit;
                case ColorizerStopType.HighWarning:
                    return Strings.High_Warning;
                case ColorizerStopType.HighTolerance:
                    return Strings.High_Tolerance;
                case ColorizerStopType.LowLimit:
                    return Strings.Low_Limit;
                case ColorizerStopType.LowWarning:
                    return Strings.Low_Warning;
                case ColorizerStopType.LowTolerance:
                    return Strings.Low_Tolerance;
                case ColorizerStopType.Percentage:
                    return Strings.Percentage;
            }

            return string.Empty;
        }

        /// <summary>
        /// The entry names do not mirror each other. MaxError uses Max_Error while MinError uses
        /// DataMinVal, Source uses From_Source, and the sigma cases use Plus3SigmaVal and
        /// Minus3SigmaVal.
        /// </summary>
        public static string GetLocalizationKey(this StopValDataType stopValType)
        {
            switch (stopValType)
            {
                case StopValDataType.MaxError:
                    return Strings.Max_Error;
                case StopValDataType.MinError:
                    return Strings.DataMinVal;
                case StopValDataType.Source:
                    return Strings.From_Source;
                case StopValDataType.Percentage:
                    return Strings.Percentage;
                case StopValDataType.Custom:
                    return Strings.Custom;
                case StopValDataType.Plus3Sigma:
                    return Strings.Plus3SigmaVal;
                case StopValDataType.Minus3Sigma:
                    return Strings.Minus3SigmaVal;
                case StopValDataType.PercentOfToleranceRange:
                    return Strings.Percent_Of_Tolerance_Range;
            }

            return string.Empty;
        }

        /// <summary>
        /// The parameter type is written fully qualified, though the switch cases use the short
        /// name from the imported DisplayProperties namespace. Both name the same enum.
        /// </summary>
        public static string GetLocalizationKey(this UI.BusinessLogic.DisplayProperties.DisplayPropertyTooltip tooltipType)
        {
            switch (tooltipType)
            {
                case DisplayPropertyTooltip.None:
                    // None returns an empty string on purpose, the same result as the fallback
                    // below. Thickness is the only handled tooltip that yields text.
                    return string.Empty;
                case DisplayPropertyTooltip.Thickness:
                    return Strings.LinearDimensionThicknessTooltip;
            }

            return string.Empty;
        }

        /// <summary>
        /// The abbreviated flag defaults to false, so unit.GetLocalizationKey() gives the full
        /// name. For example, Inch with abbreviated true returns Inches_Abbreviated, and without
        /// the flag it returns Inches. Kilometer, Pica, Yard and Mile take their full names from
        /// CADSettingsViewModel_ entries. Those are the same entries the CADModelUnits overload
        /// returns, so both unit lists show matching text.
        /// </summary>
        public static string GetLocalizationKey(this UnitOfLength.UnitType unitType, bool abbreviated = false)
        {
            switch (unitType)
            {
                case UnitOfLength.UnitType.Inch:
                    return abbreviated ? Strings.Inches_Abbreviated : Strings.Inches;
                case UnitOfLength.UnitType.Meter:
                    return abbreviated ? Strings.Meters_Abbreviated : Strings.Meters;
                case UnitOfLength.UnitType.Centimeter:
                    return abbreviated ? Strings.Centimeters_Abbreviated : Strings.Centimeters;
                case UnitOfLength.UnitType.Millimeter:
                    return abbreviated ? Strings.Millimeters_Abbreviated : Strings.Millimeters;
                case UnitOfLength.UnitType.Foot:
                    return abbreviated ? Strings.Feet_Abbreviated : Strings.Feet;
                case UnitOfLength.UnitType.Micron:
                    return abbreviated ? Strings.Microns_Abbreviated : Strings.Microns;
                case UnitOfLength.UnitType.Kilometer:
                    return abbreviated ? Strings.Kilometers_Abbreviated : Strings.CADSettingsViewModel_GetStringForCADModelUnit_Kilometers;
                case UnitOfLength.UnitType.Point:
                    return abbreviated ? Strings.Points_Abbreviated : Strings.Points;
                case UnitOfLength.UnitType.Pica:
                    return abbreviated ? Strings.Picas_Abbreviated : Strings.CADSettingsViewModel_GetStringForCADModelUnit_Picas;
                case UnitOfLength.UnitType.Yard:
                    return abbreviated ? Strings.Yards_Abbreviated : Strings.CADSettingsViewModel_GetStringForCADModelUnit_Yards;
                case UnitOfLength.UnitType.Mile:
                    return abbreviated ? Strings.Miles_Abbreviated : Strings.CADSettingsViewModel_GetStringForCADModelUnit_Miles;
            }

            return string.Empty;
        }
        
        /// <summary>
        /// Takes no abbreviated flag and always returns the full name. Unknown maps to the Unknown
        /// entry, as in the construction-method and status overloads. A CADModelUnits value without
        /// a case here gives an empty string.
        /// </summary>
        public static string GetLocalizationKey(this CADModelUnits cadUnitType)
        {
            switch (cadUnitType)
            {
                case CADModelUnits.Inch:
                    return Strings.Inches;
                case CADModelUnits.Meter:
                    return Strings.Meters;
                case CADModelUnits.Centimeter:
                    return Strings.Centimeters;
                case CADModelUnits.Millimeter:
                    return Strings.Millimeters;
                case CADModelUnits.Foot:
                    return Strings.Feet;
                case CADModelUnits.Kilometer:
                    return Strings.CADSettingsViewModel_GetStringForCADModelUnit_Kilometers;
                case CADModelUnits.Point:
                    return Strings.Points;
                case CADModelUnits.Pica:
                    return Strings.CADSettingsViewModel_GetStringForCADModelUnit_Picas;
                case CADModelUnits.Yard:
                    return Strings.CADSettingsViewModel_GetStringForCADModelUnit_Yards;
                case CADModelUnits.Mile:
                    return Strings.CADSettingsViewModel_GetStringForCADModelUnit_Miles;
                case CADModelUnits.Unknown:
                    return Strings.Unknown;
            }

            return string.Empty;
        }

        /// <summary>
        /// The abbreviated flag works as in the length overload. ArcSeconds is the exception to the
        /// naming pattern: its short form is the arcsec entry rather than an Arcseconds_Abbreviated
        /// entry.
        /// </summary>
        public static string GetLocalizationKey(this UnitOfAngle.UnitType angleType, bool abbreviated = false)
        {
            switch (angleType)
            {
                case UnitOfAngle.UnitType.Degree:
                    return abbreviated ? Strings.Degrees_Abbreviated : Strings.Degrees;
                case UnitOfAngle.UnitType.Radian:
                    return abbreviated ? Strings.Radians_Abbreviated : Strings.Radians;
                case UnitOfAngle.UnitType.Gons:
                    return abbreviated ? Strings.Gons_Abbreviated : Strings.Gons;
                case UnitOfAngle.UnitType.MilliRadians:
                    return abbreviated ? Strings.Milliradians_Abbreviated : Strings.Milliradians;
                case UnitOfAngle.UnitType.ArcSeconds:
                    return abbreviated ? Strings.arcsec : Strings.Arcseconds;
            }

            return string.Empty;
        }

        /// <summary>
        /// Fahrenheit and Celsius each have full and abbreviated entries, chosen by the flag. Any
        /// other temperature unit gives an empty string whatever the flag.
        /// </summary>
        public static string GetLocalizationKey(this UnitOfTemperature.UnitType tempType, bool abbreviated = false)
        {
            switch (tempType)
            {
                case UnitOfTemperature.UnitType.Fahrenheit:
                    return abbreviated ? Strings.Fahrenheit_Abbreviated : Strings.Fahrenheit;
                case UnitOfTemperature.UnitType.Celsius:
                    return abbreviated ? Strings.Celsius_Abbreviated : Strings.Celsius;
            }

            return string.Empty;
        }

        /// <summary>
        /// Pairs of cases fall through to one label. Torr shows the millimetres-of-mercury text,
        /// and PSI shows the PsiAbsolute text, in both full and abbreviated forms.
        /// </summary>
        public static string GetLocalizationKey(this UnitOfPressure.UnitType pressureType, bool abbreviated = false)
        {
            switch (pressureType)
            {
                case UnitOfPressure.UnitType.Torr:
                case UnitOfPressure.UnitType.MillimetersOfMercury:
                    return abbreviated ? Strings.MillimetersofMercury_Abbreviated : Strings.MillimetersofMercury;
                case UnitOfPressure.UnitType.InchesOfWater:
                    return abbreviated ? Strings.InchesOfWater_Abbreviated : Strings.InchesOfWater;
                case UnitOfPressure.UnitType.InchesOfMercury:
                    return abbreviated ? Strings.InchesOfMercury_Abbreviated : Strings.InchesOfMercury;
                case UnitOfPressure.UnitType.PSI:
                case UnitOfPressure.UnitType.PsiAbsolute:
                    // PSI and PsiAbsolute both land here. With abbreviated true, either one
                    // returns PsiAbsolute_Abbreviated.
                    return abbreviated ? Strings.PsiAbsolute_Abbreviated : Strings.PsiAbsolute;
                case UnitOfPressure.UnitType.MilliBar:
                    return abbreviated ? Strings.Millibar_Abbreviated : Strings.Millibar;
            }

            return string.Empty;
        }

        /// <summary>
        /// Seconds and Milliseconds map to their own entries. This overload has no abbreviated
        /// flag.
        /// </summary>
        public static string GetLocalizationKey(this UnitOfTime.UnitType timeType)
        {
            switch (timeType)
            {
                case UnitOfTime.UnitType.Seconds:
                    return Strings.Seconds;
                case UnitOfTime.UnitType.Milliseconds:
                    return Strings.Milliseconds;
            }

            return string.Empty;
        }

        /// <summary>
        /// Uses the same three entries as the cylinder fit below. A circle fit and a cylinder fit
        /// with the same fit type show identical text.
        /// </summary>
        public static string GetLocalizationKey(this CircleFit.FitType fitType)
        {
            switch (fitType)
            {
                case CircleFit.FitType.LeastSquares:
                    return Strings.Least_Squares_FitType;
                case CircleFit.FitType.MinCircumscribe:
                    return Strings.Minimum_Circumscribed;
                case CircleFit.FitType.MaxInscribe:
                    return Strings.Maximum_Inscribed;
            }

            return string.Empty;
        }

        /// <summary>
        /// Mirrors the circle fit mapping: LeastSquares, MinCircumscribe and MaxInscribe map to the
        /// Least_Squares_FitType, Minimum_Circumscribed and Maximum_Inscribed entries.
        /// </summary>
        public static string GetLocalizationKey(this CylinderFit.FitType fitType)
        {
            switch (fitType)
            {
                case CylinderFit.FitType.LeastSquares:
                    return Strings.Least_Squares_FitType;
                case CylinderFit.FitType.MinCircumscribe:
                    return Strings.Minimum_Circumscribed;
                case CylinderFit.FitType.MaxInscribe:
                    return Strings.Maximum_Inscribed;
            }

            return string.Empty;
        }

        /// <summary>
        /// Shares only LeastSquares with the other fit overloads. LeastSquaresMaxPoint shows
        /// Highest_PlaneFitType and LeastSquaresMinPoint shows Lowest_PlaneFitType.
        /// </summary>
        public static string GetLocalizationKey(this PlaneFit.FitType fitType)
        {
            switch (fitType)
            {
                case PlaneFit.FitType.LeastSquares:
                    return Strings.Least_Squares_FitType;
                case PlaneFit.FitType.LeastSquaresMaxPoint:
                    return Strings.Highest_PlaneFitType;
                case PlaneFit.FitType.LeastSquaresMinPoint:
                    return Strings.Lowest_PlaneFitType;
            }

            return string.Empty;
        }

        /**
         * Localize target names based on known target type enumeration with fall-back to the instrument-designated target name if unknown.
         */
        public static string GetLocalizationKey(this targetType targetType)
        {
            // The parameter has the same name as its enum type. C# resolves targetType.tt_none in
            // each case label to the enum member, and the switch subject to the parameter, because
            // a simple name that names both a variable and that variable's own type may be used
            // either way.
            switch (targetType)
            {
                case targetType.tt_none:
                    // tt_none is shown as Targetless, not with the None entry used elsewhere.
                    return Strings.Targetless;
                case targetType.tt_probe_default:
                    return Strings.DefaultProbe;
                case targetType.tt_reflector_default:
                    return Strings.DefaultReflector;
                case targetType.tt_reflector_rrr:
                    return Strings.AlrinorRedRingRefletor;
                case targetType.tt_reflector_brr:
                    return Strings.AlrinorBreakResistantReflector;
                case targetType.tt_reflector_tbr:
                    return Strings.AlrinorToolingBallReflector;
                case targetType.tt_reflector_mirror:
                    return Strings.Mirror;
                case targetType.tt_reflector_cateye:
                    return Strings.CatEyeRetroreflector;
                case targetType.tt_reflector_sce:
                    return Strings.AlrinorSuperCatEyeReflector;
                case targetType.tt_scantarget:
                    return Strings.ScanTarget;
                case targetType.tt_6D_tprobe:
                    return Strings.TProbe_6D;
                case targetType.tt_6D_bprobe:
                    return Strings.BProbe_6D;
                case targetType.tt_6D_tmac_basic:
                    return Strings.Tmac_Basic;
                case targetType.tt_6D_tmac_extended:
                    return Strings.Tmac_Extended;
                case targetType.tt_6D_tmac_frame:
                    return Strings.Tmac_Frame;
                case targetType.tt_6D_tmac_inspect:
                    return Strings.Tmac_Inspect;
                case targetType.tt_6D_tmac_multiface:
                    return Strings.Tmac_Multiface;
                case targetType.tt_linescanner_tscan:
                    return Strings.TScan;
                case targetType.tt_linescanner_LAS:
                    return Strings.LasScanner;
                case targetType.tt_6D_iprobe:
                    return Strings.iProbe_6D;
                case targetType.tt_6D_vprobe:
                    return Strings.vProbe_6D;
                case targetType.tt_linescanner_iscan:
                    return Strings.iScan;
                case targetType.tt_activetarget_minime:
                    return Strings.ApiActiveTarget;
                case targetType.tt_lineScanner_hexarmscanner:
                    return Strings.HexagonArmScanner;
                case targetType.tt_areascanner_zeus:
                    return Strings.HexagonAreaScanner_Zeus;
                case targetType.tt_linescanner_faroarmscanner:
                    return Strings.FaroArmScanner;
                case targetType.tt_probe_dynamicprobetip:
                    return Strings.ArmProbeTip;
                case targetType.tt_reflectorless:
                    return Strings.Reflectorless;
                case targetType.tt_tape:
                    return Strings.TapeReflector;
                case targetType.tt_reflector_windowed:
                    return Strings.FaroWindowedSmr;
                case targetType.tt_6D_Faro6Probe:
                    return Strings.Faro6Probe;
                default:
                    // For any member without a case, ToString gives the member's identifier as
                    // written in the enum. An undefined numeric value gives its digits, for
                    // example "42". The result is never empty here, unlike the other overloads.
                    return targetType.ToString();
            }
        }
        
        /// <summary>
        /// Points, CloudPoints and PointFeatures map to their own entries. Points is the same entry
        /// UnitOfLength Point returns in full form.
        /// </summary>
        public static string GetLocalizationKey(this ImportType importType)
        {
            switch (importType)
            {
                case ImportType.Points:
                    return Strings.Points;
                case ImportType.CloudPoints:
                    return Strings.Cloud_Points;
                case ImportType.PointFeatures:
                    return Strings.Point_Features;
            }

            return string.Empty;
        }

        /// <summary>
        /// Space maps to Space_separator rather than the plain Space entry. Other maps only to the
        /// Other entry, so the label does not include whatever character the user chose.
        /// </summary>
        public static string GetLocalizationKey(this DelimeterType delimiterType)
        {
            switch (delimiterType)
            {
                case DelimeterType.Comma:
                    return Strings.Comma;
                case DelimeterType.Space:
                    return Strings.Space_separator;
                case DelimeterType.Tab:
                    return Strings.Tab;
                case DelimeterType.Other:
                    return Strings.Other;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns words from Strings, not the mark characters themselves. This differs from the
        /// DecimalSeparators overload further down, which returns literal ".", "," and "'".
        /// </summary>
        public static string GetLocalizationKey(this DecimalMark decimalMark)
        {
            switch (decimalMark)
            {
                case DecimalMark.Point:
                    return Strings.Point;
                case DecimalMark.Comma:
                    return Strings.Comma;
                case DecimalMark.Single_Quote:
                    return Strings.Single_Quote;
            }

            return string.Empty;
        }

        /// <summary>
        /// Five separators map to word entries. Space uses Space_separator like the delimiter
        /// overload, and None maps to the shared None entry.
        /// </summary>
        public static string GetLocalizationKey(this ThousandsSeparator separator)
        {
            switch (separator)
            {
                case ThousandsSeparator.None:
                    return Strings.None;
                case ThousandsSeparator.Comma:
                    return Strings.Comma;
                case ThousandsSeparator.Space:
                    return Strings.Space_separator;
                case ThousandsSeparator.Single_Quote:
                    return Strings.Single_Quote;
                case ThousandsSeparator.Point:
                    return Strings.Point;
            }

            return string.Empty;
        }

        /// <summary>
        /// Name maps to Point_Name, and X, Y and Z map to single-letter entries.
        /// </summary>
        public static string GetLocalizationKey(this ImportField importField)
        {
            switch (importField)
            {
                case ImportField.Name:
                    return Strings.Point_Name;
                case ImportField.X:
                    return Strings.X;
                case ImportField.Y:
                    return Strings.Y;
                case ImportField.Z:
                    return Strings.Z;
                case ImportField.Folder:
                    // Uses the Strings class in GARSALIA.Data.Metrology. The full name is needed
                    // because the Strings alias at the top binds to UI.Localization.Strings.
                    return GARSALIA.Data.Metrology.Strings.Group_Name;
                case ImportField.Ignored:
                    return Strings.Ignored;
            }

            return string.Empty;
        }
        
        /// <summary>
        /// Gets the <see cref="group" /> localization key.
        /// </summary>
        /// <param name="group">The <see cref="group" />.</param>
        /// <returns>A <see cref="string" /> localization key.</returns>
        public static string GetLocalizationKey(this Group group)
        {
            // Several groups share one label. Advanced and Inputs_CloudExtraction_Advanced both
            // show Advanced. The three colorization groups all show Colorization, and FitSettings
            // and Geomfit_Settings both show Fit_Settings. Inputs and DimensionInputs show Inputs,
            // and Nominal and NominalCreate show Nominal.
            switch (group)
            {
                case Group.None:
                    return Strings.None;
                case Group.Actual:
                    return Strings.Actual;
                case Group.Advanced:
                case Group.Inputs_CloudExtraction_Advanced:
                    return Strings.Advanced;
                case Group.Baseline:
                    return Strings.Baseline;
                case Group.Checks:
                    return Strings.Checks;
                case Group.Colorization:
                    return Strings.Colorization;
                case Group.CenterToAxisColorization:
                    return Strings.Colorization;
                case Group.CenterToCenterColorization:
                    return Strings.Colorization;
                case Group.CloudSettings:
                    return Strings.Cloud_Settings;
                case Group.Output:
                    return Strings.Output;
                case Group.Geomfit_Summary:
                    return Strings.Fit_Summary;
                case Group.Summary:
                    return Strings.Summary;
                case Group.Geomfit_Settings:
                    return Strings.Fit_Settings;
                case Group.Settings:
                    return Strings.Settings;
                case Group.CrossSections:
                    return Strings.CrossSections;
                case Group.Criteria:
                    return Strings.Criteria;
                case Group.Details:
                    return Strings.Details;
                case Group.Geomfit_Details:
                    return Strings.Fit_Details;
                case Group.DrawingItems:
                    return Strings.Drawing_Items;
                case Group.DrawingOptions:
                    return Strings.Drawing_Options;
                case Group.Endpoints:
                    return Strings.Endpoints;
                case Group.Features:
                    return Strings.Features;
                case Group.Fields:
                    return Strings.Fields;
                case Group.FitSettings:
                    return Strings.Fit_Settings;
                case Group.FrameFeature:
                    // FrameFeature is labelled with the Primary_Secondary_Tertiary_Features entry,
                    // not one named after the group.
                    return Strings.Primary_Secondary_Tertiary_Features;
                case Group.Geometry:
                    return Strings.Geometry;
                case Group.Geometry_Offsets:
                    return Strings.Offsets;
                case Group.Geometry_ProjectedAngles:
                    return Strings.Projected_Angles;
                case Group.Hardpoints:
                    return Strings.Hardpoints;
                case Group.ClippingPlanes:
                    return Strings.Clipping_Planes;
                case Group.Inputs:
                case Group.DimensionInputs:
                    return Strings.Inputs;
                case Group.Inputs_CloudExtraction:
                    return Strings.Cloud_Extraction;
                case Group.Measurements:
                    return Strings.Measurements;
                case Group.MeshSettings:
                    return Strings.Mesh_Settings;
                case Group.Message:
                    // Message maps to Show_Message, and PatternInputs below maps to
                    // Features_Origin. Entry names here do not always follow group names.
                    return Strings.Show_Message;
                case Group.Nominal:
                case Group.NominalCreate:
                    return Strings.Nominal;
                case Group.NominalBestFitDetails:
                    return Strings.Nominal_Best_Fit_Details;
                case Group.VoxelCloud:
                    return Strings.Voxel_Cloud;
                case Group.PatternInputs:
                    return Strings.Features_Origin;
                case Group.Points:
                    return Strings.Points;
                case Group.ReferencePoints:
                    return Strings.Reference_Points;
                case Group.ReportItemOptions:
                    return Strings.Options;
                case Group.ReportSections:
                    return Strings.Report_Sections;
                case Group.SectionContents:
                    // SectionContents returns an empty string explicitly, the same result as the
                    // default. This group yields no label text.
                    return string.Empty;
                case Group.Statistics:
                    return Strings.Statistics;
                case Group.Tolerances:
                    return Strings.Tolerances;
                case Group.TransformGroup:
                    return Strings.Transform;
                case Group.TranslationRotation:
                    return Strings.Translation_Rotation;
                case Group.Vectors:
                    return Strings.Vectors;
                case Group.Fit_Errors:
                    return Strings.Fit_Errors;
                case Group.CenterToAxisVectors:
                    return Strings.NomAxisToActualCenter;
                case Group.CenterToCenterVectors:
                    return Strings.CenterToCenter;
                case Group.VectorGroup:
                    return Strings.Vector_Group;
                case Group.VectorSettings:
                    return Strings.Vector_Settings;
                case Group.BoolReportItemOptions:
                    // BoolReportItemOptions maps to the Include entry, while ReportItemOptions
                    // above maps to Options.
                    return Strings.Include;
                default:
                    // Any Group without a case, including an undefined numeric value, gives an
                    // empty string.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Five criteria labels. Nominal and Actual reuse the entries the Group overload returns
        /// for Group.Nominal and Group.Actual.
        /// </summary>
        public static string GetLocalizationKey(this CriteriaLabel criteriaLabel)
        {
            switch (criteriaLabel)
            {
                case CriteriaLabel.Nominal:
                    return Strings.Nominal;
                case CriteriaLabel.Actual:
                    return Strings.Actual;
                case CriteriaLabel.AmountOut:
                    return Strings.Amount_Out;
                case CriteriaLabel.LowTol:
                    return Strings.Low_Tol;
                case CriteriaLabel.HighTol:
                    return Strings.High_Tol;
            }

            return string.Empty;
        }
        
        /// <summary>
        /// Most types map to a UI Strings entry. IncludedAngle, IncludedHalfAngle, Flatness and
        /// FocalLength come from the Metrology Strings class instead. Flatness and GDTFlatness are
        /// separate types with separate entries.
        /// </summary>
        public static string GetLocalizationKey(this GARSALIA.Data.Metrology.Criteria.Type criteriaType)
        {
            switch (criteriaType)
            {
                case GARSALIA.Data.Metrology.Criteria.Type.None:
                    return Strings.None;
                case GARSALIA.Data.Metrology.Criteria.Type.AngleBetween:
                    return Strings.Angle_Between;
                case GARSALIA.Data.Metrology.Criteria.Type.Radius:
                    return Strings.Radius;
                case GARSALIA.Data.Metrology.Criteria.Type.Diameter:
                    return Strings.Diameter;
                case GARSALIA.Data.Metrology.Criteria.Type.Circularity:
                    return Strings.Circularity;
                case GARSALIA.Data.Metrology.Criteria.Type.IncludedAngle:
                    return GARSALIA.Data.Metrology.Strings.Included_Angle;
                case GARSALIA.Data.Metrology.Criteria.Type.IncludedHalfAngle:
                    return GARSALIA.Data.Metrology.Strings.Included_Half_Angle;
                case GARSALIA.Data.Metrology.Criteria.Type.Cylindricity:
                    return Strings.Cylindricity;
                case GARSALIA.Data.Metrology.Criteria.Type.MajorAxis:
                    return Strings.Major_Axis;
                case GARSALIA.Data.Metrology.Criteria.Type.MinorAxis:
                    return Strings.Minor_Axis;
                case GARSALIA.Data.Metrology.Criteria.Type.Length:
                    return Strings.Length;
                case GARSALIA.Data.Metrology.Criteria.Type.Flatness:
                    return GARSALIA.Data.Metrology.Strings.Flatness;
                case GARSALIA.Data.Metrology.Criteria.Type.Width:
                    return Strings.Width;
                case GARSALIA.Data.Metrology.Criteria.Type.Straightness:
                    return Strings.Straightness;
                case GARSALIA.Data.Metrology.Criteria.Type.MinorRadius:
                    return Strings.Minor_Radius;
                case GARSALIA.Data.Metrology.Criteria.Type.OriginX:
                    // Builds text at call time rather than reading one entry: the Origin entry, a
                    // single space, then the axis entry. If Origin held "Origin" and X held "X",
                    // the result would be "Origin X". OriginY, OriginZ, OriginR and OriginTheta
                    // follow the same pattern. The result is not itself a Strings entry.
                    return Strings.Origin + " " + Strings.X;
                case GARSALIA.Data.Metrology.Criteria.Type.OriginY:
                    return Strings.Origin + " " + Strings.Y;
                case GARSALIA.Data.Metrology.Criteria.Type.OriginZ:
                    return Strings.Origin + " " + Strings.Z;
                case GARSALIA.Data.Metrology.Criteria.Type.OriginR:
                    return Strings.Origin + " " + Strings.r;
                case GARSALIA.Data.Metrology.Criteria.Type.OriginTheta:
                    return Strings.Origin + " " + Strings.theta;
                case GARSALIA.Data.Metrology.Criteria.Type.OriginMag:
                    // OriginMag differs from the other origin cases: it reads one entry of its own
                    // instead of joining Origin with an axis.
                    return Strings.OriginMag;
                case GARSALIA.Data.Metrology.Criteria.Type.FocalLength:
                    return GARSALIA.Data.Metrology.Strings.Focal_Length;
                case GARSALIA.Data.Metrology.Criteria.Type.LengthX:
                    return Strings.LengthX;
                case GARSALIA.Data.Metrology.Criteria.Type.LengthY:
                    return Strings.LengthY;
                case GARSALIA.Data.Metrology.Criteria.Type.LengthZ:
                    return Strings.LengthZ;
                case GARSALIA.Data.Metrology.Criteria.Type.LengthXY:
                    return Strings.LengthXY;
                case GARSALIA.Data.Metrology.Criteria.Type.LengthXZ:
                    return Strings.LengthXZ;
                case GARSALIA.Data.Metrology.Criteria.Type.LengthYZ:
                    return Strings.LengthYZ;
                case GARSALIA.Data.Metrology.Criteria.Type.GDTFlatness:
                    return Strings.GDTFlatness;
                case GARSALIA.Data.Metrology.Criteria.Type.GDTCircularity:
                    return Strings.GDTCircularity;
                case GARSALIA.Data.Metrology.Criteria.Type.GDTCylindricity:
                    return Strings.GDTCylindricity;
                case GARSALIA.Data.Metrology.Criteria.Type.GDTStraightness:
                    return Strings.GDTStraightness;
                case GARSALIA.Data.Metrology.Criteria.Type.GDTLineProfile:
                    return Strings.GDTLineProfile;
                case GARSALIA.Data.Metrology.Criteria.Type.GDTSurfaceProfile:
                    return Strings.GDTSurfaceProfile;
                case GARSALIA.Data.Metrology.Criteria.Type.GDTPerpendicularity:
                    return Strings.GDTPerpendicularity;
                case GARSALIA.Data.Metrology.Criteria.Type.GDTParallelism:
                    return Strings.GDTParallelism;
                case GARSALIA.Data.Metrology.Criteria.Type.GDTAngularity:
                    return Strings.GDTAngularity;
                case GARSALIA.Data.Metrology.Criteria.Type.GDTTruePosition:
                    return Strings.GDTTruePosition;
                case GARSALIA.Data.Metrology.Criteria.Type.GDTCircularRunout:
                    return Strings.GDTCircularRunout;
                case GARSALIA.Data.Metrology.Criteria.Type.GDTTotalRunout:
                    return Strings.GDTTotalRunout;
                case GARSALIA.Data.Metrology.Criteria.Type.GDTConcentricity:
                    return Strings.GDTConcentricity;
                case GARSALIA.Data.Metrology.Criteria.Type.GDTDiameter:
                    return Strings.GDTDiameter;
                case GARSALIA.Data.Metrology.Criteria.Type.GDTRadius:
                    return Strings.GDTRadius;
                case GARSALIA.Data.Metrology.Criteria.Type.GDTWidth:
                    return Strings.GDTWidth;
                case GARSALIA.Data.Metrology.Criteria.Type.GDTCompositeTruePosition:
                    return Strings.GDTCompositeTruePosition;
                case GARSALIA.Data.Metrology.Criteria.Type.GDTCompositeSurfaceProfile:
                    return Strings.GDTCompositeSurfaceProfile;
                case GARSALIA.Data.Metrology.Criteria.Type.GDTCompositeLineProfile:
                    return Strings.GDTCompositeLineProfile;
                case GARSALIA.Data.Metrology.Criteria.Type.Repeated:
                    return Strings.Repeated;
                case GARSALIA.Data.Metrology.Criteria.Type.DiameterMin:
                    return Strings.Diameter_Min;
                case GARSALIA.Data.Metrology.Criteria.Type.DiameterMax:
                    return Strings.Diameter_Max;
                case GARSALIA.Data.Metrology.Criteria.Type.PatternAngles:
                    return Strings.PatternAngles;
                case GARSALIA.Data.Metrology.Criteria.Type.PatternRadii:
                    return Strings.PatternRadii;
                case GARSALIA.Data.Metrology.Criteria.Type.MaxFitError:
                    return Strings.Max_Fit_Error;
                case GARSALIA.Data.Metrology.Criteria.Type.Max:
                    return Strings.Max;
                case GARSALIA.Data.Metrology.Criteria.Type.Min:
                    return Strings.Min;
                case GARSALIA.Data.Metrology.Criteria.Type.Rms:
                    return Strings.RMS;
                case GARSALIA.Data.Metrology.Criteria.Type.DistanceToAxis:
                    return Strings.Distance_To_Axis;
                case GARSALIA.Data.Metrology.Criteria.Type.SurfaceDeviation:
                    return Strings.Surface_Deviation;
                case GARSALIA.Data.Metrology.Criteria.Type.RxFromY:
                    return Strings.Rx_from_Y;
                case GARSALIA.Data.Metrology.Criteria.Type.RyFromZ:
                    return Strings.Ry_from_Z;
                case GARSALIA.Data.Metrology.Criteria.Type.RzFromX:
                    return Strings.Rz_from_X;
            }
            // Reached for any criteria type without a case above. The caller gets an empty string.
            return string.Empty;
        }

        /// <summary>
        /// Each instrument status has its own entry except warningDontUnpopOnReady, which shares
        /// the Warning entry with warning. The text alone cannot tell those two states apart.
        /// Entries such as Searching___ and Measuring___ carry triple underscores in their names.
        /// </summary>
        public static string GetLocalizationKey(this hudStatusType hStatusType)
        {
            switch (hStatusType)
            {
                case hudStatusType.unknown:
                    return Strings.Unknown;
                case hudStatusType.connected:
                    return Strings.Connected;
                case hudStatusType.disconnected:
                    return Strings.Disconnected;
                case hudStatusType.error:
                    return Strings.Error;
                case hudStatusType.searching:
                    return Strings.Searching___;
                case hudStatusType.driving:
                    return Strings.Driving___;
                case hudStatusType.waitingForTarget:
                    return Strings.Waiting_for_Target;
                case hudStatusType.notReady:
                    return Strings.Not_Ready;
                case hudStatusType.ready:
                    return Strings.Ready;
                case hudStatusType.waitingForMove:
                    return Strings.Waiting_for_Move;
                case hudStatusType.waitingForStable:
                    return Strings.Waiting_for_Stable;
                case hudStatusType.changingFace:
                    return Strings.Changing_Face;
                case hudStatusType.measuring:
                    return Strings.Measuring___;
                case hudStatusType.measureStopped:
                    return Strings.Measurement_Stopped;
                case hudStatusType.acquisitionProfileChanged:
                    return Strings.Acquisition_Profile_Changed;
                case hudStatusType.waitingForLaserStabilize:
                    return Strings.Waiting_for_the_Laser_to_Stabilize;
                case hudStatusType.waitingForInitialize:
                    return Strings.Waiting_for_Initialization;
                case hudStatusType.waitingForController:
                    return Strings.Waiting_for_Controller;
                case hudStatusType.completedLaserStabilize:
                    return Strings.Completed_Laser_Stabilization;
                case hudStatusType.completedInitialize:
                    return Strings.Completed_Initialization;
                case hudStatusType.completedController:
                    return Strings.Completed_Controller;
                case hudStatusType.precondition:
                    return Strings.Pre_Condition;
                case hudStatusType.warning:
                    return Strings.Warning;
                case hudStatusType.information:
                    return Strings.Information;
                case hudStatusType.warningDontUnpopOnReady:
                    return Strings.Warning;
            }

            // An unnamed status, including an undefined numeric value, gives an empty string.
            return string.Empty;
        }

        /// <summary>
        /// Most buttons map to their namesake entry. Delete shows Delete_Settings,
        /// OverwriteNewerSettings shows Overwrite_Existing, and SaveAs shows Save_As___.
        /// </summary>
        public static string GetLocalizationKey(this DialogButton buttonType)
        {
            switch (buttonType)
            {
                case DialogButton.Ok:
                    return Strings.OK;
                case DialogButton.Yes:
                    return Strings.Yes;
                case DialogButton.No:
                    return Strings.No;
                case DialogButton.Save:
                    return Strings.Save;
                case DialogButton.Discard:
                    return Strings.Discard;
                case DialogButton.Cancel:
                    return Strings.Cancel;
                case DialogButton.Confirm:
                    return Strings.Confirm;
                case DialogButton.Exit:
                    return Strings.Exit;
                case DialogButton.Deactivate:
                    return Strings.Deactivate;
                case DialogButton.SaveAs:
                    return Strings.Save_As___;
                case DialogButton.Retry:
                    return Strings.Retry;
                case DialogButton.Delete:
                    return Strings.Delete_Settings;
                case DialogButton.OverwriteNewerSettings:
                    return Strings.Overwrite_Existing;
                case DialogButton.DoNothing:
                    return Strings.Do_Nothing;
            }

            return string.Empty;
        }

        /// <summary>
        /// Instrument comes from the Metrology Strings class. The other six modes read the UI
        /// Strings alias, and CAD is the same entry Options.Cad returns.
        /// </summary>
        public static string GetLocalizationKey(this RibbonModes modeType)
        {
            switch (modeType)
            {
                case RibbonModes.CAD:
                    return Strings.CAD;
                case RibbonModes.Instrument:
                    return GARSALIA.Data.Metrology.Strings.Instrument;
                case RibbonModes.Alignment:
                    return Strings.Alignment;
                case RibbonModes.Features:
                    return Strings.Features;
                case RibbonModes.Analysis:
                    return Strings.Analysis;
                case RibbonModes.Automation:
                    return Strings.Automation;
                case RibbonModes.Reporting:
                    return Strings.Reporting;
            }

            return string.Empty;
        }

        /// <summary>
        /// ExactlyConstrained shows the Constrained entry and RedundancyDetected shows
        /// Weakly_Constrained. The other four states use entries named after the state.
        /// </summary>
        public static string GetLocalizationKey(this AlignmentFeaturePoints.ConstraintSituation constraintType)
        {
            switch (constraintType)
            {
                case AlignmentFeaturePoints.ConstraintSituation.Unknown:
                    return Strings.Unknown;
                case AlignmentFeaturePoints.ConstraintSituation.UnderConstrained:
                    return Strings.Underconstrained;
                case AlignmentFeaturePoints.ConstraintSituation.ExactlyConstrained:
                    return Strings.Constrained;
                case AlignmentFeaturePoints.ConstraintSituation.OverConstrained:
                    return Strings.Overconstrained;
                case AlignmentFeaturePoints.ConstraintSituation.RedundancyDetected:
                    return Strings.Weakly_Constrained;
                case AlignmentFeaturePoints.ConstraintSituation.SolverFailed:
                    return Strings.Solver_Failed;
            }

            return string.Empty;
        }

        /// <summary>
        /// Application and Instrument map to their _Settings entries. Instrument_Settings is also
        /// what the getting-started DefaultInstrumentPage step returns.
        /// </summary>
        public static string GetLocalizationKey(this SettingType settingType)
        {
            switch (settingType)
            {
                case SettingType.Application:
                    return Strings.Application_Settings;
                case SettingType.Instrument:
                    return Strings.Instrument_Settings;
            }

            return string.Empty;
        }

        /// <summary>
        /// WelcomePage maps to the Next entry rather than a page title. ConfigureGDT maps to
        /// GDTOptionsViewModel_EnableGDTExtract_Check_Pre_Eval_Validator. The labels here do not
        /// follow one naming pattern.
        /// </summary>
        public static string GetLocalizationKey(this GettingStartedSteps stepType)
        {
            switch (stepType)
            {
                case GettingStartedSteps.WelcomePage:
                    return Strings.Next;
                case GettingStartedSteps.DefaultInstrumentPage:
                    return Strings.Instrument_Settings;
                case GettingStartedSteps.UnitsAndPrecisionPage:
                    return Strings.Units_and_Display_Decimal_Places;
                case GettingStartedSteps.ConfigureGDT:
                    return Strings.GDTOptionsViewModel_EnableGDTExtract_Check_Pre_Eval_Validator;
            }

            return string.Empty;
        }

        public static string GetLocalizationKey(this ColorTheme themeType)
        {
            switch (themeType)
            {
                case ColorTheme.Dark:
                    return Strings.Dark;
                case ColorTheme.Light:
                    return Strings.Light;
                case ColorTheme.NineteenNinetyTheme:
                    // Returns fixed literal text, not a Strings entry, so it reads the same under
                    // every resource set.
                    return "1990";
            }

            return string.Empty;
        }

        /// <summary>
        /// Nine option pages, each mapped to an entry. Tolerances and Reporting reuse the entries
        /// the Group and RibbonModes overloads return.
        /// </summary>
        public static string GetLocalizationKey(this Options optionType)
        {
            switch (optionType)
            {
                case Options.Interface:
                    return Strings.Interface;
                case Options.Graphics:
                    return Strings.Graphics;
                case Options.Cad:
                    return Strings.CAD;
                case Options.Units:
                    return Strings.Units;
                case Options.Measurement:
                    return Strings.Measurement;
                case Options.Tolerances:
                    return Strings.Tolerances;
                case Options.Colors:
                    return Strings.Colors;
                case Options.Gdt:
                    return Strings.Gdt;
                case Options.Reporting:
                    return Strings.Reporting;
            }

            return string.Empty;
        }

        /// <summary>
        /// GeneralSettings is the only handled value and shows the Interface entry, the same text
        /// as Options.Interface.
        /// </summary>
        public static string GetLocalizationKey(this ProjectSettingsOptions projectSettingType)
        {
            switch (projectSettingType)
            {
                case ProjectSettingsOptions.GeneralSettings:
                    return Strings.Interface;
            }

            return string.Empty;
        }

        /// <summary>
        /// Default maps to the shared Default entry, and the three named formats map to their own
        /// _Date_Format entries.
        /// </summary>
        public static string GetLocalizationKey(this DateFormat formatType)
        {
            switch (formatType)
            {
                case DateFormat.Default:
                    return Strings.Default;
                case DateFormat.American:
                    return Strings.American_Date_Format;
                case DateFormat.International:
                    return Strings.Intl_Date_Format;
                case DateFormat.Japanese:
                    return Strings.Japanese_Date_Format;
            }

            return string.Empty;
        }

        /// <summary>
        /// Only Default reads a Strings entry; the other separators return the literal character.
        /// For example, Comma returns ",".
        /// </summary>
        public static string GetLocalizationKey(this DecimalSeparators decimalSepType)
        {
            switch (decimalSepType)
            {
                case DecimalSeparators.Default:
                    return Strings.Default;
                case DecimalSeparators.Period:
                    return ".";
                case DecimalSeparators.Comma:
                    return ",";
                case DecimalSeparators.Apostrophe:
                    return "'";
            }

            return string.Empty;
        }

        /// <summary>
        /// Default maps to the Default entry, while SemiColon and Comma return the literal
        /// characters ";" and ",".
        /// </summary>
        public static string GetLocalizationKey(this ListSeparators listSepType)
        {
            switch (listSepType)
            {
                case ListSeparators.Default:
                    return Strings.Default;
                case ListSeparators.SemiColon:
                    return ";";
                case ListSeparators.Comma:
                    return ",";
            }
            return string.Empty;
        }

        /// <summary>
        /// Space goes through the Strings.Space entry, a word rather than a literal blank. Comma,
        /// Period and Apostrophe return the literal characters.
        /// </summary>
        public static string GetLocalizationKey(this DigitGroupingSeparators dgSepType)
        {
            switch (dgSepType)
            {
                case DigitGroupingSeparators.Default:
                    return Strings.Default;
                case DigitGroupingSeparators.Space:
                    return Strings.Space;
                case DigitGroupingSeparators.Comma:
                    return ",";
                case DigitGroupingSeparators.Period:
                    return ".";
                case DigitGroupingSeparators.Apostrophe:
                    return "'";
            }

            return string.Empty;
        }

        /// <summary>
        /// Image comes from the Metrology Strings class. Line shares the general Line entry with
        /// VectorGraphicType.Line.
        /// </summary>
        public static string GetLocalizationKey(this AnnotationType zoneType)
        {
            switch (zoneType)
            {
                case AnnotationType.ContentRegion:
                    return Strings.Content_Region;
                case AnnotationType.Ellipse:
                    return Strings.Ellipse;
                case AnnotationType.Image:
                    return GARSALIA.Data.Metrology.Strings.Image;
                case AnnotationType.Line:
                    return Strings.Line;
                case AnnotationType.Rectangle:
                    return Strings.Rectangle;
                case AnnotationType.TextBox:
                    return Strings.TextBox;
            }

            return string.Empty;
        }

        /// <summary>
        /// Manual, From_CTE and From_Scale_Bar map to entries of the same names. An unnamed method
        /// gives an empty string.
        /// </summary>
        public static string GetLocalizationKey(this ScaleMethod scaleMethod)
        {
            switch (scaleMethod)
            {
                case ScaleMethod.Manual:
                    return Strings.Manual;
                case ScaleMethod.From_CTE:
                    return Strings.From_CTE;
                case ScaleMethod.From_Scale_Bar:
                    return Strings.From_Scale_Bar;
            }

            return string.Empty;
        }

        /// <summary>
        /// Alloy families are built by joining a Strings family name with a literal grade in
        /// parentheses, and the grade is the same in every language. For example, AluminumAlloy6061
        /// returns Strings.AluminumAlloy followed by " (6061)". Single materials such as Glass or
        /// Invar map to one entry each.
        /// </summary>
        public static string GetLocalizationKey(this Materials material)
        {
            switch (material)
            {
                case Materials.Custom:
                    return Strings.Custom;
                case Materials.AluminumAlloy356Pt0:
                    return Strings.AluminumAlloy + " (356.0)";
                case Materials.AluminumAlloy1100:
                    return Strings.AluminumAlloy + " (1100)";
                case Materials.AluminumAlloy2011:
                    return Strings.AluminumAlloy + " (2011)";
                case Materials.AluminumAlloy2024:
                    return Strings.AluminumAlloy + " (2024)";
                case Materials.AluminumAlloy5086:
                    return Strings.AluminumAlloy + " (5086)";
                case Materials.AluminumAlloy6061:
                    return Strings.AluminumAlloy + " (6061)";
                case Materials.AluminumAlloy7075:
                    return Strings.AluminumAlloy + " (7075)";
                case Materials.CastAluminum:
                    return Strings.Cast_Aluminum;
                case Materials.CastIron:
                    return Strings.Cast_Iron;
                case Materials.Concrete:
                    return Strings.Concrete;
                case Materials.CopperC11000:
                    return Strings.CopperAlloy + " (C11000)";
                case Materials.CopperC17200:
                    return Strings.CopperAlloy + " (C17200)";
                case Materials.CopperC22000:
                    return Strings.CopperAlloy + " (C22000)";
                case Materials.CopperC23000:
                    return Strings.CopperAlloy + " (C23000)";
                case Materials.CopperC26000:
                    return Strings.CopperAlloy + " (C26000)";
                case Materials.CopperC27000:
                    return Strings.CopperAlloy + " (C27000)";
                case Materials.CopperC36000:
                    return Strings.CopperAlloy + " (C36000)";
                case Materials.CopperC51000:
                    return Strings.CopperAlloy + " (C51000)";
                case Materials.CopperC62300:
                    return Strings.CopperAlloy + " (C62300)";
                case Materials.CopperC71500:
                    return Strings.CopperAlloy + " (C71500)";
                case Materials.CopperC93200:
                    return Strings.CopperAlloy + " (C93200)";
                case Materials.Fiberglass:
                    return Strings.Fiberglass;
                case Materials.Glass:
                    return Strings.Glass;
                case Materials.Granite:
                    return Strings.Granite;
                case Materials.GraphiteAeroCarbonFiber:
                    return Strings.Graphite_AeroCarbonFiber;
                case Materials.GraphiteCommCarbonFiber:
                    return Strings.Graphite_CommCarbonFiber;
                case Materials.Inconel625:
                    return Strings.Inconel + " (625)";
                case Materials.Inconel718:
                    return Strings.Inconel + " (718)";
                case Materials.Invar:
                    return Strings.Invar;
                case Materials.Kirksite:
                    return Strings.Kirksite;
                case Materials.Kovar:
                    return Strings.Kovar;
                case Materials.MagnesiumAlloyAz31B:
                    return Strings.Magnesium_Alloy + " (AZ31B)";
                case Materials.MonelAlloy:
                    return Strings.Monel_Alloy;
                case Materials.Nickel200:
                    return Strings.Nickel200;
                case Materials.Nylon:
                    return Strings.Nylon;
                case Materials.PhosphorBronzeColdRolled:
                    return Strings.Phosphor_ColdRolled;
                case Materials.PhosphorBronzeSpringTemper:
                    return Strings.Phosphor_SpringTemper;
                case Materials.Polystyrene:
                    return Strings.Polystyrene;
                case Materials.Ren350Blue:
                    return Strings.Ren350_Blue;
                case Materials.Ren450Brown:
                    return Strings.Ren450_Brown;
                case Materials.Ren460Brown:
                    return Strings.Ren460_Brown;
                case Materials.Ren470LtGray:
                    return Strings.Ren470_LtGray;
                case Materials.Ren540LtGray:
                    return Strings.Ren540_LtGray;
                case Materials.Ren550Cream:
                    return Strings.Ren550_Cream;
                case Materials.Ren560White:
                    return Strings.Ren560_White;
                case Materials.Rubber:
                    return Strings.Rubber;
                case Materials.StainlessAlloy304:
                    return Strings.Stainless_Steel + " (304)";
                case Materials.StainlessAlloy316:
                    return Strings.Stainless_Steel + " (316)";
                case Materials.StainlessAlloy405:
                    return Strings.Stainless_Steel + " (405)";
                case Materials.StainlessAlloy440A:
                    return Strings.Stainless_Steel + " (440A)";
                case Materials.StainlessAlloy177Ph:
                    // The grade text is "(17-7PH)", written differently from the member name
                    // StainlessAlloy177Ph.
                    return Strings.Stainless_Steel + " (17-7PH)";
                case Materials.SteelAlloyA36:
                    return Strings.SteelAlloy + " (A36)";
                case Materials.SteelAlloy1020:
                    return Strings.SteelAlloy + " (1020)";
                case Materials.SteelAlloy1040:
                    return Strings.SteelAlloy + " (1040)";
                case Materials.SteelAlloy4140:
                    return Strings.SteelAlloy + " (4140)";
                case Materials.SteelAlloy4340:
                    return Strings.SteelAlloy + " (4340)";
                case Materials.Timber:
                    return Strings.Timber;
                case Materials.TitaniumAlloyPure:
                    // Unlike the other grades, "Pure" inside the parentheses comes from the Pure
                    // entry, so only this grade is localized.
                    return Strings.Titanium_Alloy + " (" + Strings.Pure + ")";
                case Materials.TitaniumAlloyTi5Al25Sn:
                    return Strings.Titanium_Alloy + " (Ti-5Al-2.5Sn)";
                case Materials.TitaniumAlloyTi6Al4V:
                    return Strings.Titanium_Alloy + " (Ti-6Al-4V)";
                case Materials.TitaniumAlloyTi8Mn:
                    return Strings.Titanium_Alloy + " (Ti-8Mn)";
                case Materials.YellowBrass:
                    return Strings.YellowBrass;
                case Materials.ZerodurEc2:
                    return Strings.Zerodur_EC2;
                case Materials.Zinc:
                    return Strings.Zinc;
            }

            return string.Empty;
        }

        /// <summary>
        /// Both values return fixed English literals, not Strings entries. Any other value gives an
        /// empty string.
        /// </summary>
        public static string GetLocalizationKey(this FilterCriteriaItems item)
        {
            switch (item)
            {
                case FilterCriteriaItems.Intersect:
                    return "Intersect";
                case FilterCriteriaItems.Union:
                    return "Union";
            }

            return string.Empty;
        }

        /// <summary>
        /// Cylindrical uses the CylindricalCoordinateSystem entry, not the plain Cylindrical entry
        /// that MergedZoneTypeForUi.Cylindrical returns.
        /// </summary>
        public static string GetLocalizationKey(this CoordinateSystem coordinateSystem)
        {
            switch (coordinateSystem)
            {
                case CoordinateSystem.Cartesian:
                    return Strings.Cartesian;
                case CoordinateSystem.Cylindrical:
                    return Strings.CylindricalCoordinateSystem;
            }

            return string.Empty;
        }

        /// <summary>
        /// The enum is written by its full name UI.Data.Data.ColorizationMode in both the parameter
        /// and the cases. Uncolored, Subdued and Colored each map to their own entry, and anything
        /// else gives an empty string.
        /// </summary>
        public static string GetLocalizationKey(this UI.Data.Data.ColorizationMode colorizationMode)
        {
            switch (colorizationMode)
            {
                case UI.Data.Data.ColorizationMode.Uncolored:
                    return Strings.Uncolored;
                case UI.Data.Data.ColorizationMode.Subdued:
                    return Strings.Subdued;
                case UI.Data.Data.ColorizationMode.Colored:
                    return Strings.Colored;
            }

            return string.Empty;
        }
    }
}
