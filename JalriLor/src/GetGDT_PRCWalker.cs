/*
 * Caps the PRC walk at annotation depth and offers helpers that turn GDT markup data into GDT
 * check objects. GetGDT_CreateCheck maps a GDT type code to a new check. For line profile, surface
 * profile and position, it calls GetGDT_CreateCompositeCheck instead, which reads and may remove
 * the last entry of the caller's results list; merging two frames into a composite therefore
 * depends on the previously created check being last in that list. The other helpers set zone type
 * and material modifiers on whichever check subtypes the object turns out to be, and look up
 * datums by the letters in parentheses at the end of their name.
 */
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.GDT;
using GARSALIA.Logging;
using System.Text.RegularExpressions;
using GARSALIA.CAD;


internal class GetGDT_PRCWalker : PRCWalker
{
    /// <summary>
    /// Set in the constructor to a LogItTestDouble; only GetGDT_SetCylindricalToleranceZone writes
    /// to it.
    /// </summary>
    ILogIt logger;

    public GetGDT_PRCWalker()
    {
        logger = new LogItTestDouble();
    }
    public override unsafe void VisitBegin(PRCWalkContextM ctxM, PRCWalkContext* ctx, string indent, bool* keepWalking)
    {
        // Runs at the start of each walk, setting the base walker's depth limit to the annotation
        // entity level.
        SetDepthLimit(PRCEntityType.Annotation);
    }
    /// <summary>See if the specified list of GDT's has a datum that has the specified ID.</summary>
    /// <param name="datID">The datum ID, e.g. A.</param>
    /// <param name="gdtList">The list to search.</param>
    /// <returns>The matching datum, or null.</returns>
    public GDTDatum GetGDT_FindDatum(string datID, List<GDTBase> gdtList)
    {
        // Scans in list order and returns the first match, skipping entries that are not GDTDatum;
        // a null list throws.
        for (int iR = 0; iR < gdtList.Count; iR++)
        {
            GDTDatum datum = (gdtList[iR] as GDTDatum);
            if (datum != null)
            {
                // Captures the uppercase letters in parentheses at the very end of the name:
                // "Datum (A)" gives "A" and "Datum (AB)" gives "AB", while "Datum (a)" or "Datum
                // (A) " does not match; the comparison with datID is exact and case-sensitive.
                Match m = Regex.Match(datum.Name, @".*\(([A-Z]+)\)$");
                if (m != null && m.Success && m.Groups.Count == 2 && m.Groups[1].Value == datID)
                {
                    return datum;
                }
            }
        }
        return null;
    }
    public GDTBase GetGDT_CreateCheck(EA3DGDTType checkType, List<GDTBase> results)
    {
        GDTBase result = null;
        // Any type not listed below leaves result null, so callers get null for unhandled check
        // types.
        switch (checkType)
        {
            case EA3DGDTType.KEA3DGDTTypeStraightness:
                result = new GDTCheckStraightness();
                break;
            case EA3DGDTType.KEA3DGDTTypeFlatness:
                result = new GDTCheckFlatness();
                break;
            case EA3DGDTType.KEA3DGDTTypeCircularity:
                result = new GDTCheckCircularity();
                break;
            case EA3DGDTType.KEA3DGDTTypeCylindricity:
                result = new GDTCheckCylindricity();
                break;
            case EA3DGDTType.KEA3DGDTTypeLineProfile:
                result = GetGDT_CreateCompositeCheck(results, new GDTCheckLineProfile(), new GDTCheckCompositeLineProfile());
                break;
            case EA3DGDTType.KEA3DGDTTypeSurfaceProfile:
                result = GetGDT_CreateCompositeCheck(results, new GDTCheckSurfaceProfile(), new GDTCheckCompositeSurfaceProfile());
                break;
            case EA3DGDTType.KEA3DGDTTypeAngularity:
                result = new GDTCheckAngularity();
                break;
            case EA3DGDTType.KEA3DGDTTypePerpendicularity:
                result = new GDTCheckPerpendicularity();
                break;
            case EA3DGDTType.KEA3DGDTTypeParallelism:
                result = new GDTCheckParallelism();
                break;
            case EA3DGDTType.KEA3DGDTTypePosition:
                result = GetGDT_CreateCompositeCheck(results, new GDTCheckTruePosition(), new GDTCheckCompositeTruePosition());
                break;
            case EA3DGDTType.KEA3DGDTTypeConcentricity:
                result = new GDTCheckConcentricity();
                break;
            case EA3DGDTType.KEA3DGDTTypeCircularRunout:
                result = new GDTCheckCircularRunout();
                break;
            case EA3DGDTType.KEA3DGDTTypeTotalRunout:
                result = new GDTCheckTotalRunout();
                break;
        }
        return result;
    }

    
    public GDTBase GetGDT_CreateCompositeCheck(List<GDTBase> results, GDTBase singleCheck, GDTBase compositeCheck)
    {
        GDTBase retVal;
        // With no earlier results there is nothing to merge with, so the plain single check is
        // returned.
        if (results.Count == 0)
        {
            retVal = singleCheck;
        }
        else
        {
            GDTBase previousCheck = results[results.Count - 1];
            // A previous composite is never extended, so a third identical frame starts a new
            // single check: Position, Position, Position ends up as composite then single.
            if (previousCheck is GDTCheckComposite)
            {
                retVal = singleCheck;
            }
            else if (previousCheck.GetType() != singleCheck.GetType())
            {
                // Merging needs the previous check to be the same concrete class as the new single
                // check; a flatness check followed by a position check gives a plain position
                // check.
                retVal = singleCheck;
            }
            else
            {
                // The fresh singleCheck argument is dropped here, and the earlier check becomes
                // the source of the values carried into the composite.
                singleCheck = previousCheck;
                retVal = compositeCheck;
                // Removes the earlier check so that once the caller appends the returned
                // composite, it takes that check's place: [Flatness, Position] becomes [Flatness]
                // plus the returned composite.
                results.RemoveAt(results.Count - 1);

                GDTCheck singleCheckAsCheck = singleCheck as GDTCheck;
                GDTCheck compositeCheckAsCheck = compositeCheck as GDTCheck;
                if (singleCheckAsCheck != null && compositeCheckAsCheck != null)
                {
                    // The upper tier's datums, tolerance and (for position) modifier move to the
                    // composite only when both objects are of the matching type; each block is
                    // checked on its own.
                    compositeCheckAsCheck.Datums = singleCheckAsCheck.Datums;
                }
                GDTCheckBasicTol singleCheckAsTolCheck = singleCheck as GDTCheckBasicTol;
                GDTCheckBasicTol compositeCheckAsTolCheck = compositeCheck as GDTCheckBasicTol;
                if (singleCheckAsTolCheck != null && compositeCheckAsTolCheck != null)
                {
                    compositeCheckAsTolCheck.Tolerance = singleCheckAsTolCheck.Tolerance;
                }
                GDTCheckTruePosition singleCheckAsPosCheck = singleCheck as GDTCheckTruePosition;
                GDTCheckCompositeTruePosition compositeCheckAsPosCheck = compositeCheck as GDTCheckCompositeTruePosition;
                if (singleCheckAsPosCheck != null && compositeCheckAsPosCheck != null)
                {
                    // Only the upper-tier modifier is carried over; GetGDT_SetMatMod writes the
                    // composite's lower-tier modifier separately.
                    compositeCheckAsPosCheck.Mod = singleCheckAsPosCheck.Mod;
                }
            }
        }
        return retVal;
    }
    public void GetGDT_SetCylindricalToleranceZone(GDTBase result, string indent)
    {
        // Each type test below is independent, so an object matching more than one type has each
        // matching zone set and one trace written per match.
        GDTCheckOrientation resultAsOrientation = result as GDTCheckOrientation;
        if (resultAsOrientation != null)
        {
            resultAsOrientation.ZoneType = GDTOrientationZoneType.Cylindrical;
            logger.Trace(indent + ">> set cylindrical tolerance zone");
        }
        GDTCheckStraightness resultAsStraightness = result as GDTCheckStraightness;
        if (resultAsStraightness != null)
        {
            resultAsStraightness.ZoneType = GDTStraightnessZoneType.Cylindrical;
            logger.Trace(indent + ">> set cylindrical tolerance zone");
        }
        GDTCheckTruePosition resultAsPos = result as GDTCheckTruePosition;
        if (resultAsPos != null)
        {
            resultAsPos.ZoneType = GDTTruePositionZoneType.Cylindrical;
            logger.Trace(indent + ">> set cylindrical tolerance zone");
        }
        GDTCheckCompositeTruePosition resultAsCompositePos = result as GDTCheckCompositeTruePosition;
        if (resultAsCompositePos != null)
        {
            resultAsCompositePos.ZoneType = GDTTruePositionZoneType.Cylindrical;
            logger.Trace(indent + ">> set cylindrical tolerance zone");
        }
    }
    public void GetGDT_SetMatMod(GDTBase result, A3DEMarkupSymbol sym, string indent)
    {
        GDTMatMod mat;
        // Only the maximum and least material symbols are handled; any other symbol returns
        // without changing result.
        if (sym == A3DEMarkupSymbol.A3DEMarkupSymbol_MaterialConditionsMaximum)
        {
            mat = GDTMatMod.MMC;
        }
        else if (sym == A3DEMarkupSymbol.A3DEMarkupSymbol_MaterialConditionsLeastMaximum)
        {
            mat = GDTMatMod.LMC;
        }
        else
        {
            return;
        }
        GDTCheckBasicTolWithMatMod resultAsMatMod = result as GDTCheckBasicTolWithMatMod;
        if (resultAsMatMod != null)
        {
            resultAsMatMod.Mod = mat;
        }
        // A composite position check gets the modifier on its lower tier.
        GDTCheckCompositeTruePosition resultAsCompositePos = result as GDTCheckCompositeTruePosition;
        if (resultAsCompositePos != null)
        {
            resultAsCompositePos.ModLowerTier = mat;
        }
    }
    public GDTMatMod GetGDT_GetMod(EA3DMDGDTModifierType mod)
    {
        // Any modifier other than Max or Min, including unknown values, maps to RFS.
        switch (mod)
        {
            case EA3DMDGDTModifierType.KEA3DGDTModifierMax:
                return GDTMatMod.MMC;
            case EA3DMDGDTModifierType.KEA3DGDTModifierMin:
                return GDTMatMod.LMC;
            default:
                return GDTMatMod.RFS;
        }
    }
}
