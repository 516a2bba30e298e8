/* ==========================================================================
   Class  : IMContourWithInternalAlignment
   Prefix : M
   ==========================================================================
   Comments : Managed IMContourWithInternalAlignment Interface
   ========================================================================== */
using ZalviRio.Back;
using ZalviRio.Point;

namespace ZalviRio.Feature
{
    /// <summary>
    /// Indices into the circle upper and lower values. Measured radius comes after the two
    /// tolerances.
    /// </summary>
    public enum MMF_UPPLOW_VALUES_CIRCLE : int
    {
        MF_Radius_Tolerance   = 0, /*!< Radius tolerance of circle */
        MF_Diameter_Tolerance = 1, /*!< Diameter tolerance of circle*/
        MF_Measured_Radius    = 2  /*!< Measured Radius of circle */
    };

    /// <summary>
    /// Indices for the sphere, with the same layout as the circle.
    /// </summary>
    public enum MMF_UPPLOW_VALUES_SPHERE : int
    {
        MF_Radius_Tolerance_Sphere   = 0, /*!< Radius tolerance of sphere */
        MF_Diameter_Tolerance_Sphere = 1, /*!< Diameter tolerance of sphere*/
        MF_Measured_Radius_Sphere    = 2  /*!< Measured Radius of sphere */
    };

    /// <summary>
    /// The cone layout has no measured-radius entry. It adds angle and length tolerances instead.
    /// </summary>
    public enum MMF_UPPLOW_VALUES_CONE : int
    {
        MF_BaseRadius_Tolerance_Cone   = 0, /*!< Radius tolerance of cone */
        MF_BaseDiameter_Tolerance_Cone = 1, /*!< Diameter tolerance of cone*/
        MF_Angle_Tolerance_Cone        = 2, /*!< Angle tolerance of the cone */
        MF_Length_Tolerance_Cone       = 3  /*!< Length tolerance of the cone */
    };

    /// <summary>
    /// Indices for the cylinder, with measured radius last at 3.
    /// </summary>
    public enum MMF_UPPLOW_VALUES_CYLINDER : int
    {
        MF_Radius_Tolerance_Cylinder   = 0, /*!< Radius tolerance of the cylinder */
        MF_Diameter_Tolerance_Cylinder = 1, /*!< Diameter tolerance of the cylinder */
        MF_Length_Tolerance_Cylinder   = 2, /*!< Length tolerance of the cylinder */
        MF_Measured_Radius_Cylinder    = 3  /*!< Measured Radius of cylinder */
    };

    /// <summary>
    /// Indices 0 to 23 for in/out parameters. Center and the two axes each take three consecutive
    /// X, Y, Z slots.
    /// </summary>
    public enum MMF_WAIFE_INOUT_PARAM
    {
        MF_WAIFE_HORIZONTAL_CLIPPING  = 0,
        MF_WAIFE_CENTER_X             = 1,
        MF_WAIFE_CENTER_Y             = 2,
        MF_WAIFE_CENTER_Z             = 3,
        MF_WAIFE_MAIN_AXIS_X          = 4,
        MF_WAIFE_MAIN_AXIS_Y          = 5,
        MF_WAIFE_MAIN_AXIS_Z          = 6,
        MF_WAIFE_SECOND_AXIS_X        = 7,
        MF_WAIFE_SECOND_AXIS_Y        = 8,
        MF_WAIFE_SECOND_AXIS_Z        = 9,
        MF_WAIFE_DIAMETER             = 10,
        MF_WAIFE_LENGTH               = 11,
        MF_WAIFE_WIDTH                = 12,
        MF_WAIFE_ANGLE                = 13,
        MF_WAIFE_DEPTH                = 14,
        MF_WAIFE_CENTER_OFFSET        = 15,
        MF_WAIFE_SEARCH_LENGTH        = 16,
        MF_WAIFE_INNER_RING_BAND      = 17,
        MF_WAIFE_OUTER_RING_BAND      = 18, 
        MF_WAIFE_VERTICAL_CLIPPING   = 19,        
        MF_WAIFE_INNER_OUTER = 20,
        MF_WAIFE_STD_OUTLIER = 21,
        MF_WAIFE_INDENT = 22,
        MF_WAIFE_SPACER = 23
    };

    /// <summary>
    /// Setting keys passed as int. VW_NOMINAL_PLANE_NORMAL mirrors the NOMINAL_PLANE_NORMAL input
    /// parameter.
    /// </summary>
    public enum MSettingKey : int
    {
        VW_CSV_FILENAME         = 0,
        VW_SET_GROUP            = 1,
        VW_THICKNESS            = 2,
        VW_TOLERANCE_X          = 3,
        VW_TOLERANCE_Y          = 4,
        VW_TOLERANCE_Z          = 5,
        VW_TOLERANCE_RT         = 6,
        VW_TOLERANCE_WIDTH      = 7,
        VW_TOLERANCE_HEIGHT     = 8,
        VW_TOLERANCE_DIAMETER   = 9,
        VW_TOLERANCE_LENGTH     = 10,
        VW_DISTANCE             = 11,
        VW_NOMINAL_PLANE_NORMAL = 12
    };

    /// <summary>
    /// Field indices of a tolerance tuple. Name, type, min, max and the enabled flag are addressed
    /// by these positions.
    /// </summary>
    public enum MTupleToleranceDataKey : int
    {
        TOLERANCE_NAME         = 0,
        TOLERANCE_TYPE         = 1,
        TOLERANCE_MIN          = 2,
        TOLERANCE_MAX          = 3,
        TOLERANCE_ENABLED_FLAG = 4
    };
}

namespace ZalviRio.General
{
    /// <summary>
    /// Bit flags that may be OR-combined. MF_GLOBAL = 0x01|0x02|0x04|0x08 = 0x0F, the union of the
    /// four elements.
    /// </summary>
    public enum MMF_ELEMENT : int
    {
        MF_MEASURED = 0x01,
        MF_NOMINAL  = 0x02,
        MF_CLOUD    = 0x04,
        MF_LABEL    = 0x08,
        MF_GLOBAL   = 0x0F
    };
 
}
