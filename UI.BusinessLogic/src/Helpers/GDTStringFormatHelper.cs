using System;
using System.Linq;
using System.Text;
using UI.BusinessLogic.Bindables.Components;
using UI.BusinessLogic.DisplayProperties;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.GDT;
using GARSALIA.Logging;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Helpers
{
    /// <summary>
    /// Helper class for information regarding how to build our GD&T strings
    /// Must maintain a 1-1 sync between this class and values in the GDTFont class
    /// </summary>
    public static class GDTStringFormatHelper
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("GDTStringFormatHelper");

        #region GDT Composite Constants

        // --------------------------------
        // 1st line of characters
        // --------------------------------

        /// <summary>
        /// Main none geom
        /// </summary>
        public const char None = ' ';

        /// <summary>
        /// Diameter Ø
        /// </summary>
        public const char Diameter = 'Ø';

        /// <summary>
        /// Spherical diameter Û
        /// </summary>
        public const char SphericalDiameter = 'Û';

        /// <summary>
        /// Flatness Plane ¸
        /// </summary>
        public const char Flatness = '\u00b8';

        /// <summary>
        /// Circularity 
        /// </summary>
        public const char Circularity = '\u00b4';

        /// <summary>
        /// Cylindricity
        /// </summary>
        public const char Cylindricity = '\u00b3';

        /// <summary>
        /// Angularity
        /// </summary>
        public const char Angularity = '\u00b2';

        /// <summary>
        /// Circular Runout
        /// </summary>
        public const char CircularRunout = '\u00bd';

        /// <summary>
        /// Line Profile
        /// </summary>
        public const char LineProfile = '\u00b9';

        /// <summary>
        /// Surface Profile
        /// </summary>
        public const char SurfaceProfile = '\u00ba';

        /// <summary>
        /// True Position
        /// </summary>
        public const char TruePosition = '\u00bf';

        /// <summary>
        /// Concentricity
        /// </summary>
        public const char Concentricity = '\u00b5';

        /// <summary>
        /// Parallelism
        /// </summary>
        public const char Parallelism = '\u00b7';

        /// <summary>
        /// Perpendicularity
        /// </summary>
        public const char Perpendicularity = '\u00bc';

        /// <summary>
        /// Radius
        /// </summary>
        public const char Radius = 'Ù';

        /// <summary>
        /// Straightness
        /// </summary>
        public const char Straightness = '\u00b6';

        /// <summary>
        /// Total Runout
        /// </summary>
        public const char TotalRunout = '\u00be';

        /// <summary>
        /// Length ¬
        /// </summary>
        public const char Length = '\u00ac';

        /// <summary>
        /// Maximum material condition Ì
        /// </summary>
        public const char MaximumMaterialCondition = '\u00cc';

        /// <summary>
        /// Least material condition Ë
        /// </summary>
        public const char LeastMaterialCondition = '\u00cb';

        /// <summary>
        /// Plus/minus ±
        /// </summary>
        public const char PlusMinus = '\u00b1';

        /// <summary>
        /// Spacer with top and bottom lines ç
        /// </summary>
        public const char SpacerWithTopBottomLines = '\u00e7';

        /// <summary>
        /// Half space ì
        /// </summary>
        public const char HalfSpace = '\u00ec';

        /// <summary>
        /// Modifier space ï
        /// </summary>
        public const char ModifierSpace = '\u00ef';

        // --------------------------------
        // 2nd line of characters
        // --------------------------------

        /// <summary>
        /// Framework start {
        /// </summary>
        public const char FrameStart = '{';

        /// <summary>
        /// Framework divider |
        /// </summary>
        public const char FrameDivider = '|';

        /// <summary>
        /// Framework end }
        /// </summary>
        public const char FrameEnd = '}';

        /// <summary>
        /// Frame line ~
        /// </summary>
        public const char FrameTopBottomBarsLong = '~';

        /// <summary>
        /// Frame line `
        /// </summary>
        public const char FrameTopBottomBarsShort = '`';

        /// <summary>
        /// Frame Ý
        /// </summary>
        public const char Frame2StartTop = '\u00dd';

        /// <summary>
        /// Frame ä
        /// </summary>
        public const char Frame2StartBottom = '\u00e4';

        /// <summary>
        /// Frame Þ
        /// </summary>
        public const char Frame2MainSymbolCloseTop = '\u00de';

        /// <summary>
        /// Frame å
        /// </summary>
        public const char Frame2MainSymbolCloseBottom = '\u00e5';

        ////////////////////////////// Composite start  //////////////////////////////

        /// <summary>
        /// Composite Line Profile - Upper Tier
        /// </summary>
        public const char CompositeLineProfileTop = '\u00f7';

        /// <summary>
        /// Composite Line Profile - Lower Tier
        /// </summary>
        public const char CompositeLineProfileBottom = '\u00f8';

        /// <summary>
        /// Composite True Position - Upper Tier
        /// </summary>
        public const char CompositeTruePositionTop = '\u00f1';

        /// <summary>
        /// Composite True Position - Lower Tier
        /// </summary>
        public const char CompositeTruePositionBottom = '\u00f2';

        /// <summary>
        /// Composite Surface Profile - Upper Tier
        /// </summary>
        public const char CompositeSurfaceProfileTop = '\u00f3';

        /// <summary>
        /// Composite Surface Profile - Lower Tier
        /// </summary>
        public const char CompositeSurfaceProfileBottom = '\u00f4';

        #endregion

        /// <summary>
        /// Set of characters that need a top and bottom bar should be put around them 
        /// </summary>
        private const string CharactersRequiringTopBottomBars = "-,.0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// Given a checkToy, retrieves the GDT character it represents
        /// </summary>
        /// <param name="checkToy">Check toy in question</param>
        /// <param name="topTier">Do we want the top tier version of this character?  If null, not composite.</param>
        /// <returns>GDT character for this toy</returns>
        public static char GetMainSymbolForCheckType(GDTCheckToy checkToy, bool? topTier)
        {
            // Checks run in order and the first match wins, so a subclass test must stay above any
            // base type it derives from, or the base glyph would be returned instead.
            if (checkToy is GDTCheckAngularityToy)
            {
                return Angularity;
            }

            if (checkToy is GDTCheckCircularityToy)
            {
                return Circularity;
            }

            if (checkToy is GDTCheckCircularRunoutToy)
            {
                return CircularRunout;
            }
            // Composite checks pick their glyph by tier: null gives the plain symbol for a single
            // frame, true the upper-tier glyph, false the lower-tier glyph.
            if (checkToy is GDTCheckCompositeLineProfileToy)
            {
                if (topTier == null)
                {
                    return LineProfile;
                }

                if (topTier == true)
                {
                    return CompositeLineProfileTop;
                }

                return CompositeLineProfileBottom;
            }

            if (checkToy is GDTCheckCompositeSurfaceProfileToy)
            {
                if (topTier == null)
                {
                    return SurfaceProfile;
                }

                if (topTier == true)
                {
                    return CompositeSurfaceProfileTop;
                }

                return CompositeSurfaceProfileBottom;
            }
            if (checkToy is GDTCheckCompositeTruePositionToy)
            {
                if (topTier == null)
                {
                    return TruePosition;
                }

                if (topTier == true)
                {
                    return CompositeTruePositionTop;
                }

                return CompositeTruePositionBottom;
            }
            if (checkToy is GDTCheckConcentricityToy)
            {
                return Concentricity;
            }

            if (checkToy is GDTCheckCylindricityToy)
            {
                return Cylindricity;
            }

            if (checkToy is GDTCheckDiameterToy)
            {
                return Diameter;
            }
            if (checkToy is GDTCheckFlatnessToy)
            {
                return Flatness;
            }
            if (checkToy is GDTCheckLineProfileToy)
            {
                return LineProfile;
            }
            if (checkToy is GDTCheckParallelismToy)
            {
                return Parallelism;
            }
            if (checkToy is GDTCheckPerpendicularityToy)
            {
                return Perpendicularity;
            }

            if (checkToy is GDTCheckRadiusToy)
            {
                return Radius;
            }

            if (checkToy is GDTCheckStraightnessToy)
            {
                return Straightness;
            }

            if (checkToy is GDTCheckSurfaceProfileToy)
            {
                return SurfaceProfile;
            }

            if (checkToy is GDTCheckTotalRunoutToy)
            {
                return TotalRunout;
            }

            if (checkToy is GDTCheckTruePositionToy)
            {
                return TruePosition;
            }
            if (checkToy is GDTCheckWidthToy)
            {
                return Length;
            }

            // Unknown check types fall through to here; callers must treat '\0' as "no glyph"
            // rather than append it.
            logger.Warn("A request for a main symbol was made for a check type that does not have a glyph!");

            return '\0';
        }

        /// <summary>
        /// Gets the character that determines diameter or spherical diameter, given a checkToy
        /// </summary>
        /// <param name="checkToy">CheckToy to test against</param>
        /// <param name="lowerTier">Get a character for lower tier?  Note: this only checks for composite check types</param>
        /// <returns>'Ø' if diameter, 'Û' if spherical diameter, otherwise '\0'</returns>
        public static char GetZoneType(GDTCheckToy checkToy, bool lowerTier)
        {
            // A composite true position yields its zone glyph for either tier; other check types
            // only yield one for the upper tier, and a lower-tier request for them always gets
            // '\0'.
            if (checkToy is GDTCheckCompositeTruePositionToy ctp)
            {
                switch (ctp.ZoneType)
                {
                    case GDTTruePositionZoneType.Cylindrical:
                        return Diameter;

                    case GDTTruePositionZoneType.Spherical:
                        return SphericalDiameter;

                    case GDTTruePositionZoneType.Planar:
                        return '\0';
                }
            }
            else if (!lowerTier)
            {
                if (checkToy is GDTCheckTruePositionToy tp)
                {
                    switch (tp.ZoneType)
                    {
                        case GDTTruePositionZoneType.Cylindrical:
                            return Diameter;
                        case GDTTruePositionZoneType.Spherical:
                            return SphericalDiameter;
                        case GDTTruePositionZoneType.Planar:
                            return '\0';
                    }
                }
                else if (checkToy is GDTCheckStraightnessToy sty)
                {
                    switch (sty.ZoneType)
                    {
                        case GDTStraightnessZoneType.Cylindrical:
                            return Diameter;

                        case GDTStraightnessZoneType.Surface:
                            return '\0';
                    }
                }
                else if (checkToy is GDTCheckOrientationToy oy)
                {
                    switch (oy.ZoneType)
                    {
                        case GDTOrientationZoneType.Planar:
                            return '\0';

                        case GDTOrientationZoneType.Cylindrical:
                            return Diameter;
                    }
                }
                else if (checkToy is GDTCheckConcentricityToy)
                {
                    return Diameter;
                }
            }
            return '\0';
        }

        /// <summary>
        /// Get the correct character adorner for a merged zone 
        /// </summary>
        /// <param name="mergedZoneType"></param>
        /// <returns></returns>
        public static char GetZoneTypeFromMergedZone(MergedZoneTypeForUi mergedZoneType)
        {
            switch (mergedZoneType)
            {
                case MergedZoneTypeForUi.Cylindrical:
                    return Diameter;

                // Planar and left-unbound zones return a space rather than '\0', so callers
                // that test only for '\0' will still append a character.
                case MergedZoneTypeForUi.Planar:
                    return None;

                case MergedZoneTypeForUi.MZLeftUnbound:
                    return None;

                case MergedZoneTypeForUi.Spherical:
                    return SphericalDiameter;

                default:
                    return '\0';
            }
        }

        /// <summary>
        /// Get a material modifier character.  (M, L, or none).
        /// </summary>
        /// <param name="matMod"></param>
        /// <returns>M, L, or none</returns>
        public static char GetMaterialModifierChar(GDTMatMod matMod)
        {
            // Any modifier other than Max or Least, including a regardless-of-size value, maps to
            // '\0' so no modifier glyph is drawn.
            switch (matMod)
            {
                case GDTMatMod.MMC:
                    return MaximumMaterialCondition;

                case GDTMatMod.LMC:
                    return LeastMaterialCondition;
            }

            return '\0';
        }

        /// <summary>
        /// Get the main and plus/minus tolerances
        /// </summary>
        /// <param name="editor"></param>
        /// <param name="lowerTier"></param>
        /// <param name="main"></param>
        /// <param name="plusTol"></param>
        /// <param name="minusTol"></param>
        /// <returns>true if any tolerances are needed to be displayed, false if none to show</returns>
        public static bool GetMainTol(GDTViewModel editor, bool lowerTier, out string main, out string plusTol, out string minusTol)
        {
            main = "";
            plusTol = "";
            minusTol = "";
            // The lower tier only ever fills main; it returns true even when the composite wrapper
            // is hidden and main is empty.
            if (lowerTier)
            {
                if (editor.CheckCompositeGDTWrapper.IsVisible)
                {
                    main = editor.CheckCompositeGDTWrapper.ToleranceLowerTier.BindableText;
                }

                return true;
            }

            if (editor.ToleranceAndMaterialModifierGdtWrapper.IsVisible)
            {
                main = editor.ToleranceAndMaterialModifierGdtWrapper.Tolerance.BindableText;
            }

            // A visible dimension control overrides the tolerance text set just above whenever a
            // plus/minus or limit mode is on.
            if (editor.DimensionControlWrapper.IsVisible)
            {
                if (editor.DimensionControlWrapper.UsingPlusMinus.BuildingValue
                    || editor.DimensionControlWrapper.UsingPlusMinusWithoutNominal.BuildingValue
                    || editor.DimensionControlWrapper.UsingTolLimit.BuildingValue)
                {
                    if (editor.DimensionControlWrapper.DimensionTolLimitGDTWrapper.IsVisible)
                    {
                        main = editor.DimensionControlWrapper.DimensionTolLimitGDTWrapper.Low.BindableText +
                               " - " +
                               editor.DimensionControlWrapper.DimensionTolLimitGDTWrapper.High.BindableText;
                    }
                    else
                    {
                        LengthValue plus = editor.DimensionControlWrapper.DimensionTolPlusMinusNoNominalWrapper.Plus;
                        LengthValue minus = editor.DimensionControlWrapper.DimensionTolPlusMinusNoNominalWrapper.Minus;
                        if (editor.DimensionControlWrapper.DimensionTolPlusMinusNoNominalWrapper.Nominal.IsVisible)
                        {
                            LengthValue nominal = editor.DimensionControlWrapper.DimensionTolPlusMinusNoNominalWrapper.Nominal;

                            // Equal plus and minus collapse to one symmetric value, for example
                            // nominal 10, plus 0.5 and minus 0.5 give "10±0.5".
                            if (minus.BuildingValue.IsEqualWithinTolerance(plus.BuildingValue))
                            {
                                main = $"{nominal.BindableText}{PlusMinus}" + plus.BindableText;
                            }
                            else
                            {
                                main = nominal.BindableText;
                                plusTol = $"+" + plus.BindableText;
                                // A zero minus gets an explicit "-" prefix so the lower line reads
                                // "-0" beside "+0.2"; a nonzero minus keeps its own text as
                                // formatted.
                                if (minus.BuildingValue.IsEqualWithinTolerance(0))
                                {
                                    minusTol = "-";
                                }

                                minusTol += minus.BindableText;
                            }
                        }
                        else
                        {
                            plusTol = plus.BindableText;
                            minusTol = minus.BindableText;
                        }
                    }
                }
                else
                {
                    // A dimension with no tolerance mode is shown as "*"; AddTopBottomBars later
                    // pads that star with spacer and bar glyphs.
                    main = "*";
                    return true;
                }
            }

            // Whitespace-only strings count as nothing to show.
            return !string.IsNullOrWhiteSpace(main) || !string.IsNullOrWhiteSpace(plusTol) || !string.IsNullOrWhiteSpace(minusTol);
        }

        /// <summary>
        /// Get the mat mod
        /// </summary>
        /// <param name="editor"></param>
        /// <param name="lowerTier"></param>
        /// <returns></returns>
        public static char GetMatMod(GDTViewModel editor, bool lowerTier = false)
        {
            // The lower tier uses its own modifier only when both the composite wrapper and its
            // modifier wrapper are visible; otherwise it falls back to the upper-tier modifier.
            if (lowerTier && editor.CheckCompositeGDTWrapper.IsVisible && editor.CheckCompositeGDTWrapper.CompositeMaterialModifierWrapper.IsVisible)
            {
                return editor.CheckCompositeGDTWrapper.CompositeMaterialModifierWrapper.MatModToy.GDTLabel;
            }

            if (editor.ToleranceAndMaterialModifierGdtWrapper.IsVisible)
            {
                return editor.ToleranceAndMaterialModifierGdtWrapper.MaterialModifierWrapper.MatModToy.GDTLabel;
            }

            return '\0';
        }

        /// <summary>
        /// Builds one datum cell: divider, spacer, primary label, an optional "-secondary", an
        /// optional modifier and a closing spacer. A hidden wrapper or a None primary gives an
        /// empty string, so that cell is dropped.
        /// </summary>
        public static string GetDatums(DatumAndMaterialModifierGDTWrapper datumWrapper)
        {
            if (!datumWrapper.IsVisible || datumWrapper.SelectedPrimaryDatum is NoneDatumWrapperObject)
            {
                return string.Empty;
            }

            StringBuilder result = new StringBuilder();

            result.Append(GDTStringFormatHelper.FrameDivider);
            result.Append(GDTStringFormatHelper.SpacerWithTopBottomLines);
            // Labels are upper-cased so they fall inside CharactersRequiringTopBottomBars and get
            // bars.
            result.Append(datumWrapper.SelectedPrimaryDatum.GDTLabel.ToUpper());
            if (datumWrapper.SelectedSecondaryDatum is NoneDatumWrapperObject == false)
            {
                result.Append("-");
                result.Append(datumWrapper.SelectedSecondaryDatum.GDTLabel.ToUpper());
            }

            if (datumWrapper.GDTMatModOptions.IsVisible)
            {
                char modString = datumWrapper.GDTMatModOptions.SelectedOption.GDTLabel;
                if (modString != '\0')
                {
                    result.Append(SpacerWithTopBottomLines);
                    result.Append(modString);
                    result.Append(GDTStringFormatHelper.FrameTopBottomBarsLong);
                }
            }
            result.Append(GDTStringFormatHelper.SpacerWithTopBottomLines);

            return result.ToString();
        }

        /// <summary>
        /// Iterate through a string and add the appropriate top and bottom borders
        /// </summary>
        /// <param name="originalString">String to iterate over</param>
        /// <param name="firstCharacterShortTopBottomBars">True if the first string should use short bars (ie `)</param>
        /// <returns>string with bars, if required</returns>
        public static string AddTopBottomBars(string originalString, bool firstCharacterShortTopBottomBars)
        {
            // The flag is inverted: when the caller asks for a short first bar, only the first
            // barred character gets "`" and every later one gets "~".
            bool shortBar = !firstCharacterShortTopBottomBars;
            StringBuilder strResult = new StringBuilder();

            foreach (char c in originalString)
            {
                strResult.Append(c);

                if (CharactersRequiringTopBottomBars.Contains(c))
                {
                    if (shortBar)
                    {
                        strResult.Append(GDTStringFormatHelper.FrameTopBottomBarsLong);
                    }
                    else
                    {
                        strResult.Append(FrameTopBottomBarsShort);
                        shortBar = true;
                    }
                }
            }

            // Each pass makes at most one insert around a "*" and then restarts the scan. Inserts
            // happen only when the neighbor is not already the wanted glyph, so the loop ends once
            // every star is padded; an empty string skips it.
            bool fixedStar = strResult.Length == 0;
            while (!fixedStar)
            {
                for (int i = 0; i < strResult.Length; i++)
                {
                    char currentChar = strResult[i];
                    int maxIndex = strResult.Length - 1;

                    if (currentChar == '*')
                    {
                        // char to left
                        int charPosLeft = i - 1;
                        // The star needs a spacer on its left, a short bar directly after it, and
                        // a half space before a following long bar.
                        if (charPosLeft >= 0 &&
                            strResult[charPosLeft] != GDTStringFormatHelper.SpacerWithTopBottomLines)
                        {
                            strResult.Insert(i, GDTStringFormatHelper.SpacerWithTopBottomLines);
                            break;
                        }

                        // char below 
                        int charPosBelow = i + 1;
                        if (charPosBelow <= maxIndex && strResult[charPosBelow] != GDTStringFormatHelper.FrameTopBottomBarsShort)
                        {
                            strResult.Insert(charPosBelow, GDTStringFormatHelper.FrameTopBottomBarsShort);
                            break;
                        }

                        // char above 
                        int charPosAbove = charPosBelow + 1;
                        if (charPosAbove <= maxIndex)
                        {
                            char foundCharAbove = strResult[charPosAbove];
                            if (foundCharAbove != GDTStringFormatHelper.ModifierSpace &&
                                foundCharAbove != GDTStringFormatHelper.SpacerWithTopBottomLines)
                            {
                                if (foundCharAbove == GDTStringFormatHelper.FrameTopBottomBarsLong)
                                {
                                    strResult.Insert(charPosAbove, GDTStringFormatHelper.HalfSpace);
                                    break;
                                }
                            }
                        }
                    }

                    // The pass is only marked complete after the last index is reached with no
                    // insert, so any break forces another full scan.
                    if (i == maxIndex)
                    {
                        fixedStar = true;
                    }
                }
            }

            return strResult.ToString();
        }
        /// <summary>
        /// Get the datums for the lower tier for a composite runout or profile
        /// </summary>
        /// <param name="editor"></param>
        /// <param name="prescribedChild"></param>
        /// <returns></returns>
        public static string GetDatumsLowerTier(GDTViewModel editor, PrescribedChild prescribedChild)
        {
            if (!editor.CheckCompositeGDTWrapper.IsVisible)
            {
                return string.Empty;
            }

            // A lower-tier datum slot is shown only if its matching Use*Datums flag is set, and it
            // reuses the upper-tier datum wrapper for that slot.
            if (prescribedChild == PrescribedChild.CheckCompositeRunoutPrimaryToy && editor.CheckCompositeGDTWrapper.UsePrimaryDatums.BuildingValue)
            {
                return GetDatums(editor.DatumPrimary);
            }

            if (prescribedChild == PrescribedChild.CheckCompositeRunoutSecondaryToy && editor.CheckCompositeGDTWrapper.UseSecondaryDatums.BuildingValue)
            {
                return GetDatums(editor.DatumSecondary);
            }

            if (prescribedChild == PrescribedChild.CheckCompositeRunoutTertiaryToy && editor.CheckCompositeGDTWrapper.UseTertiaryDatums.BuildingValue)
            {
                return GetDatums(editor.DatumTertiary);
            }

            return string.Empty;
        }

        #region Formatting GDT on the PMI tree
        /// <summary>
        /// Converts simple form check (ex: profile vs surface) into the GDT composite character as shown in the PMI tree.
        /// </summary>
        /// <param name="formCheck">Type of form check (circ, cylind, flatness, or profile surface --no line)</param>
        /// <returns>the composite symbol (¸,´,³,¶) for the given form check</returns>
        private static char ConvertSimpleFormCheck(GDTSimpleFormCheckType formCheck)
        {
            switch (formCheck)
            {
                case GDTSimpleFormCheckType.Flatness: return Flatness;
                case GDTSimpleFormCheckType.Circularity: return Circularity;
                case GDTSimpleFormCheckType.Cylindricity: return Cylindricity;
                case GDTSimpleFormCheckType.Straightness: return Straightness;
                default: return '\0';
            }
        }

        /// <summary>
        /// Converts tolerance and datum values into the GDT composite string as displayed in the PMI tree.
        /// </summary>
        /// <param name="formCheck">Numeric rep's type of form check (circ, cylind, flatness, or profile surface --no line)</param>
        /// <param name="formattedValue">Formatted tolerance and datums.</param>
        /// <returns>The GDT composite string for the given form check and tol/datum values</returns>
        public static string FormatGDTFormValueForDisplay(GDTSimpleFormCheckType formCheck, string formattedValue)
        {
            // Null or empty input yields an empty string, so no empty frame is drawn.
            if (string.IsNullOrEmpty(formattedValue))
            {
                return "";
            }
            StringBuilder formatted = new StringBuilder();
            formatted.Append("{");
            char formChar = ConvertSimpleFormCheck(formCheck);
            if (formChar != '\0')
            {
                formatted.Append(formChar);
            }
            // Every value character is followed by "`" so each one sits under the frame's short
            // bar.
            formatted.Append("`_|");
            foreach (char c in formattedValue)
            {
                formatted.Append(c + "`");
            }
            formatted.Append("}");
            return formatted.ToString();
        }
        #endregion
    }
}
