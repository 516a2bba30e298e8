/*
 * Declares integer-backed enumerations naming geometric feature kinds, per-shape creation methods,
 * element bit flags, and index sets for per-feature values. Each index or method enum numbers its
 * members from 0 independently, so an integer taken from one cannot be read through another
 * without changing its meaning.
 */
namespace ZalviRio.Feature
{
    /// <summary>
    /// UNDEFINED is 0, so an uninitialized field of this type reads as UNDEFINED.
    /// </summary>
    public enum MComputationMethod
    {
        UNDEFINED = 0,
        BASIC = 1,
        VW = 2,
        Expecting = 3,
    }

    /// <summary>
    /// Members run contiguously from 0 to 12, thirteen in all; a zeroed field reads as CIRCLE,
    /// since no member means none.
    /// </summary>
    public enum MGFeatureType
    {
        CIRCLE = 0,
        ROUNDSLOT = 1,
        SQUARESLOT = 2,
        PLANE = 3,
        SPHERE = 4,
        CYLINDER = 5,
        CONE = 6,
        STUD = 7,
        LINE = 8,
        EDGEPOINT = 9,
        SURFACEPOINT = 10,
        N_POLYGON = 11,
        CONTOUR = 12,
    }

    /// <summary>
    /// Every creation-method enum below starts at 0, so the bare integer 0 is GM_BEST_CIRCLE here
    /// but GM_EXTRACT_CONE for a cone.
    /// </summary>
    public enum MMF_CreateMethod_Circle
    {
        GM_BEST_CIRCLE = 0,
        GM_INNER_CIRCLE = 1,
        GM_OUTER_CIRCLE = 2,
        GM_BEST_CIRCULARITY = 3,
        GM_MIN_CIRCUMSCRIBED_CIRCLE = 4,
        GM_MAX_INSCRIBED_CIRCLE = 5,
    }

    /// <summary>
    /// With a single member, the default value of this type is always GM_EXTRACT_CONE.
    /// </summary>
    public enum MMF_CreateMethod_Cone
    {
        GM_EXTRACT_CONE = 0,
    }

    public enum MMF_CreateMethod_Cylinder
    {
        GM_EXTRACT_CYLINDER = 0,
        GM_BEST_CYLINDER = 1,
    }

    public enum MMF_CreateMethod_RegularPolygon
    {
        GM_INNER_N_POLYGON = 0,
        GM_OUTER_N_POLYGON = 1,
        GM_BEST_N_POLYGON = 2,
    }

    public enum MMF_CreateMethod_RoundSlot
    {
        GM_INNER_ROUNDSLOT = 0,
        GM_OUTER_ROUNDSLOT = 1,
    }

    public enum MMF_CreateMethod_Sphere
    {
        GM_EXTRACT_SPHERE = 0,
        GM_BEST_SPHERE = 1,
    }

    public enum MMF_CreateMethod_SquareSlot
    {
        GM_INNER_SQUARESLOT = 0,
        GM_OUTER_SQUARESLOT = 1,
        GM_BEST_SQUARESLOT = 2,
    }

    /// <summary>
    /// Bit flags: MF_GLOBAL (15) is 1|2|4|8, every element combined; a new member needs the next
    /// power of two, 16.
    /// </summary>
    public enum MMF_ELEMENT
    {
        /// <summary>
        /// Combining works by OR, e.g. MF_MEASURED | MF_CLOUD gives 5, and (value &amp; MF_CLOUD)
        /// != 0 tests one bit; without a Flags attribute, ToString on 5 prints "5" rather than
        /// member names.
        /// </summary>
        MF_MEASURED = 1,
        MF_NOMINAL = 2,
        MF_CLOUD = 4,
        MF_LABEL = 8,
        /// <summary>
        /// Must stay equal to the OR of all element bits above.
        /// </summary>
        MF_GLOBAL = 15,
    }

    public enum MMF_HOR_VERT
    {
        HORIZONTAL = 0,
        VERTICAL = 1,
    }

    public enum MMF_HOR_VERT_VALUES
    {
        MF_Clipping = 0,
    }

    public enum MMF_INNOUT
    {
        INNER = 0,
        OUTER = 1,
    }

    public enum MMF_INNOUT_VALUES
    {
        MF_RingBand = 0,
    }

    /// <summary>
    /// Selects what an initial estimate starts from: none, the nominal, or user input.
    /// </summary>
    public enum MMF_InitialEstimation
    {
        GM_INIT_ESTIM_NONE = 0,
        GM_INIT_ESTIM_NOMINAL = 1,
        GM_INIT_ESTIM_USER = 2,
    }

    /// <summary>
    /// Indices into per-feature value slots; the shape-specific enums below each restart at 0.
    /// </summary>
    public enum MMF_SINGLE_VALUES
    {
        MF_CopyCloud = 0,
        MF_ProbeRadius = 1,
        MF_Depth = 2,
        MF_SDO = 3,
        MF_MaxDist2Nom = 4,
        MF_IsAligned = 5,
    }

    /// <summary>
    /// MF_Force_Center and MF_CopyCloud both cast to 0, so the enum used decides which slot an
    /// index refers to.
    /// </summary>
    public enum MMF_SINGLE_VALUES_CIRCLE
    {
        MF_Force_Center = 0,
        MF_Force_Axis = 1,
        MF_Force_Radius = 2,
        MF_Circularity_Tolerance = 3,
    }

    public enum MMF_SINGLE_VALUES_CONE
    {
        MF_Conicity_Tolerance = 0,
    }

    public enum MMF_SINGLE_VALUES_CYLINDER
    {
        MF_Cylindricity_Tolerance = 0,
    }

    public enum MMF_SINGLE_VALUES_SPHERE
    {
        MF_Sphereity_Tolerance = 0,
    }

    public enum MMF_UPPLOW
    {
        UPPER = 0,
        LOWER = 1,
    }

    /// <summary>
    /// X, Y and Z take indices 0, 1 and 2 in axis order.
    /// </summary>
    public enum MMF_UPPLOW_VALUES
    {
        MF_X_Tolerance = 0,
        MF_Y_Tolerance = 1,
        MF_Z_Tolerance = 2,
    }
}
