/* ==========================================================================
   Class  : IMContour
   Prefix : M
   ==========================================================================
   Comments : Managed IMContour Interface
   ========================================================================== */
using ZalviRio.Back;
using ZalviRio.Point;
using ZalviRio.Math;

namespace ZalviRio.Feature.VWMM
{
    /// <summary>
    /// Enumerate input point id of IMContour
    /// Used with method SetPoint and GetPoint
    /// </summary>
    public enum MContourInputTypeId
    {
        /// <summary>
        /// The nominal and actual master inputs use indices 0 and 1.
        /// </summary>
        NOMINAL_MASTER_PT = 0,
        ACTUAL_MASTER_PT = 1
    };
    /// <summary>
    /// Enumerate output point id of IMContour
    /// Used with method SetPoint and GetPoint
    /// </summary>
    public enum MContourOutputTypeId
    {
        /// <summary>
        /// Output indices pair master and gauge points, with the gauge values equal to the master
        /// values plus 3.
        /// </summary>
        MASTER_REP_PT1  = 0,
        MASTER_REP_PT2  = 1,
        MASTER_GAP_PT   = 2,
        GAUGE_REP_PT1   = 3,
        GAUGE_REP_PT2   = 4,
        GAUGE_GAP_PT    = 5       
    };

    /// <summary>
    /// Values A to D select the lines for spline computation. Value 4 is kept separate for the
    /// right-angle case.
    /// </summary>
    public enum MLineForSplineComputationTypeId : int
    {
        LINE_A_FOR_SPLINE_COMPUTATION    = 0,
        LINE_B_FOR_SPLINE_COMPUTATION    = 1,
        LINE_C_FOR_SPLINE_COMPUTATION    = 2,
        LINE_D_FOR_SPLINE_COMPUTATION    = 3,
        LINE_FOR_RIGHT_ANGLE_COMPUTATION = 4
    };

}
