/*
 * Maps a markup symbol enum value to display text through a single switch. Each listed member
 * yields a literal spelled exactly like that member's name, so KEA3DSymbol_Flatness gives
 * "KEA3DSymbol_Flatness". A value with no case, such as an integer cast to the enum that matches
 * no label, passes through the switch untouched and comes back as the empty string, with no
 * exception and no numeric text. The method reads nothing but its argument and touches no field,
 * so calls need no set order.
 */
namespace GARSALIA.CAD.HOOPSExchangeInterop
{
    internal partial class Module1
    {
        /// <summary>
        /// The text is a hand-written literal per case, not the result of Enum.ToString. Renaming
        /// an enum member therefore leaves its old text in place, and a newly added member gets no
        /// text, only the empty string, until a case is written for it here.
        /// </summary>
        internal static string FormatMarkupSymbol(A3DEMarkupSymbol t)
        {
            // The empty string is the fallback. It stays in place when no case matches, so a
            // caller can test for "" to detect an unlisted value, and the result is never null.
            string result = "";
            // There is no default branch, and each case assigns once and then breaks without
            // falling through. At most one assignment runs per call, and an unmatched value leaves
            // result as initialised above.
            switch (t)
            {
                // UNKNOWN is handled like any other member and returns its own name text. That
                // keeps it distinct from the empty string returned for a value with no case at
                // all, so callers can tell the two apart.
                case A3DEMarkupSymbol.KEA3DSymbol_UNKNOWN:
                    result = "KEA3DSymbol_UNKNOWN";
                    break;
                // From here every case follows the same pattern. When editing, keep each literal
                // identical to its case label: a typo in the string compiles without complaint and
                // only shows up as wrong text at run time.
                case A3DEMarkupSymbol.KEA3DSymbol_Angularity:
                    result = "KEA3DSymbol_Angularity";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_MoreOrLess:
                    result = "KEA3DSymbol_MoreOrLess";
                    break;
                // Symbols such as Micron, Ohm and Omega come back as the member name text, not as
                // a unit glyph. Any conversion to a printable character has to happen wherever
                // this string is consumed.
                case A3DEMarkupSymbol.KEA3DSymbol_Micron:
                    result = "KEA3DSymbol_Micron";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_Circularity:
                    result = "KEA3DSymbol_Circularity";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_Concentricity:
                    result = "KEA3DSymbol_Concentricity";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_Cylindricity:
                    result = "KEA3DSymbol_Cylindricity";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_Parallelism:
                    result = "KEA3DSymbol_Parallelism";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_Perpendicularity:
                    result = "KEA3DSymbol_Perpendicularity";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_Symmetry:
                    result = "KEA3DSymbol_Symmetry";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_TotalRunout:
                    result = "KEA3DSymbol_TotalRunout";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_Straightness:
                    result = "KEA3DSymbol_Straightness";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_Flatness:
                    result = "KEA3DSymbol_Flatness";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_LineProfile:
                    result = "KEA3DSymbol_LineProfile";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_SurfaceProfile:
                    result = "KEA3DSymbol_SurfaceProfile";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_Runout:
                    result = "KEA3DSymbol_Runout";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_Countersink:
                    result = "KEA3DSymbol_Countersink";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_Counterbore:
                    result = "KEA3DSymbol_Counterbore";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_Depth:
                    result = "KEA3DSymbol_Depth";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_Centerline:
                    result = "KEA3DSymbol_Centerline";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_Ohm:
                    result = "KEA3DSymbol_Ohm";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_Omega:
                    result = "KEA3DSymbol_Omega";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_SmallerOrEqual:
                    result = "KEA3DSymbol_SmallerOrEqual";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_GreaterOrEqual:
                    result = "KEA3DSymbol_GreaterOrEqual";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_Slope:
                    result = "KEA3DSymbol_Slope";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_ConicalTaper:
                    result = "KEA3DSymbol_ConicalTaper";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_Diameter:
                    result = "KEA3DSymbol_Diameter";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_FreeState:
                    result = "KEA3DSymbol_FreeState";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_LeastMaterial:
                    result = "KEA3DSymbol_LeastMaterial";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_MaximumMaterial:
                    result = "KEA3DSymbol_MaximumMaterial";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_ProjectedTolerance:
                    result = "KEA3DSymbol_ProjectedTolerance";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_TangentPlane:
                    result = "KEA3DSymbol_TangentPlane";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_Statistical:
                    result = "KEA3DSymbol_Statistical";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_Position:
                    result = "KEA3DSymbol_Position";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_Square:
                    result = "KEA3DSymbol_Square";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_Triangle:
                    result = "KEA3DSymbol_Triangle";
                    break;
                // The literal keeps the lowercase b of the member name. Callers comparing these
                // strings ordinally must use the same casing, or this entry will not match.
                case A3DEMarkupSymbol.KEA3DSymbol_between:
                    result = "KEA3DSymbol_between";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_RegardlessOfFeatureSize:
                    result = "KEA3DSymbol_RegardlessOfFeatureSize";
                    break;
                // The literal copies the member name's spelling exactly. A change to one side
                // alone would make the returned text differ from the enum member name.
                case A3DEMarkupSymbol.KEA3DSymbol_Degre:
                    result = "KEA3DSymbol_Degre";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_Encompassing:
                    result = "KEA3DSymbol_Encompassing";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_CircledU:
                    result = "KEA3DSymbol_CircledU";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_CircledR:
                    result = "KEA3DSymbol_CircledR";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_RightwardArrow:
                    result = "KEA3DSymbol_RightwardArrow";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_SubsetOf:
                    result = "KEA3DSymbol_SubsetOf";
                    break;
                // Member names with a digit right after the underscore are copied verbatim as
                // well. The string holds the full prefixed name, not just the part after the
                // underscore.
                case A3DEMarkupSymbol.KEA3DSymbol_1STANG:
                    result = "KEA3DSymbol_1STANG";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_3RDANG:
                    result = "KEA3DSymbol_3RDANG";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_BREAK15:
                    result = "KEA3DSymbol_BREAK15";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_BREAK30:
                    result = "KEA3DSymbol_BREAK30";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_DATUM1:
                    result = "KEA3DSymbol_DATUM1";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_DATUM2:
                    result = "KEA3DSymbol_DATUM2";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_MINUS:
                    result = "KEA3DSymbol_MINUS";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_PLINE:
                    result = "KEA3DSymbol_PLINE";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_PLUS:
                    result = "KEA3DSymbol_PLUS";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_STRETCH:
                    result = "KEA3DSymbol_STRETCH";
                    break;
                // From here the members come in pairs that differ only by a trailing underscore,
                // and each member of a pair gets its own literal. For example, KEA3DSymbol_STS
                // gives "KEA3DSymbol_STS" while KEA3DSymbol_STS_ gives "KEA3DSymbol_STS_". C#
                // rejects two case labels with the same constant value, so the pair members must
                // hold different underlying values for this switch to compile.
                case A3DEMarkupSymbol.KEA3DSymbol_STS:
                    result = "KEA3DSymbol_STS";
                    break;
                // The trailing underscore is part of the returned text. Code that trims or splits
                // on underscores would merge this result with the one above.
                case A3DEMarkupSymbol.KEA3DSymbol_STS_:
                    result = "KEA3DSymbol_STS_";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_STS_ANG:
                    result = "KEA3DSymbol_STS_ANG";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_STS_ANG_:
                    result = "KEA3DSymbol_STS_ANG_";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_STS_BAS:
                    result = "KEA3DSymbol_STS_BAS";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_STS_BAS_:
                    result = "KEA3DSymbol_STS_BAS_";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_STS_CIR:
                    result = "KEA3DSymbol_STS_CIR";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_STS_CIR_:
                    result = "KEA3DSymbol_STS_CIR_";
                    break;
                // The same paired pattern continues through the remaining STS entries. Adding a
                // new pair means adding two cases, one for each spelling.
                case A3DEMarkupSymbol.KEA3DSymbol_STS_MAT:
                    result = "KEA3DSymbol_STS_MAT";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_STS_MAT_:
                    result = "KEA3DSymbol_STS_MAT_";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_STS_MLT:
                    result = "KEA3DSymbol_STS_MLT";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_STS_MLT_:
                    result = "KEA3DSymbol_STS_MLT_";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_STS_NOM:
                    result = "KEA3DSymbol_STS_NOM";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_STS_NOM_:
                    result = "KEA3DSymbol_STS_NOM_";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_STS_PAR:
                    result = "KEA3DSymbol_STS_PAR";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_STS_PAR_:
                    result = "KEA3DSymbol_STS_PAR_";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_STS_PER:
                    result = "KEA3DSymbol_STS_PER";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_STS_PER_:
                    result = "KEA3DSymbol_STS_PER_";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_STS_PRT:
                    result = "KEA3DSymbol_STS_PRT";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_STS_PRT_:
                    result = "KEA3DSymbol_STS_PRT_";
                    break;
                case A3DEMarkupSymbol.KEA3DSymbol_STS_RAD:
                    result = "KEA3DSymbol_STS_RAD";
                    break;
                // This is the last case. Any enum value beyond the listed labels, including
                // members added later, falls out of the switch with result still empty.
                case A3DEMarkupSymbol.KEA3DSymbol_STS_RAD_:
                    result = "KEA3DSymbol_STS_RAD_";
                    break;
            }

            // This is the single exit point. It returns either the literal from the matching case
            // or the empty string set at the start, never null.
            return result;
        }
    }
}
