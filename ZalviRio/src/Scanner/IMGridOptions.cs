using System;

namespace ZalviRio.Scanner
{
    /// <summary>
    /// Bit flags that may be OR-ed together, for example SkipMergingStep | NewInterpolator gives
    /// 0x5. Each value must stay a distinct power of two so the flags can be combined and tested
    /// apart.
    /// </summary>
    public enum MGridOptionFlags
    {
        NoOption = 0 ,
        SkipMergingStep = 0x1 ,      //!< Bypass the third step. This will result in a sparse aspect in the grid display
        NewMergingRoutine = 0x2 ,      //!< Enable the new and improved routine for overlapping parts
        NewInterpolator = 0x4 ,      //!< Enable the new and improved interpolator
        /// <summary>
        /// This flag relies on NewInterpolator (0x4) also being set.
        /// </summary>
        InsertPointsOnBorder = 0x8 ,       //!< Insert points on the border of the grid while computing interpolation. This ensures a "hole-free" grid at the cost of an increased memory usage. This step needs the new interpolator to be enabled. Please refer to MGridOptions::EnableNewInterpolator.
        WeightedAverage = 0x10 ,     //!< Grid points can be interpolated taking into account outer values previously computed k times. This option should be used when interpolating points from different grids.
        /// <summary>
        /// This flag also relies on NewInterpolator being set.
        /// </summary>
        DetectHolesDuringInterpolation = 0x20 , //!< Enable this for the interpolator to detect holes while computing them ! This step needs the new interpolator te be enabled. Please refer to MGridOptions::EnableNewInterpolator. WARNING : HEAVY COMPUTATION TIME !!
        NewBorderTreatment = 0x40 ,//!< Apply a new border treatment inside grids. Some part of the hole will not be filled anymore as the closest inner-point will be taken instead of extrapolating it outside the border.
        DisableCurvatureComputation = 0x80 , //!< Abort the curvature computation during interpolation. Only the grid normals will be computed in addition to positions.
        NewOverlapCalculation = 0x100 ,//!< Enable this option to use the new overlapping calculation. This leads to useless hole filling and speed up the computation time.
        UpdateOnlyCellsToBeShown = 0x200 , //!< Enable this option to calculate interpolation and overlapping only on cells to be shown.
        FastOutUpdateCells = 0x400 , //!< Enable this option to stop the calculation if the dirty boxes attached to the grid have not been updated.
        FastOutBoundingBox = 0x800 , //!< Enable this option to stop the calculation if the bounding box attached to the grid has not been changed.
        OPT_FORCE_GRID_CONNECTIVITY = 0x1000 ,
        OPT_ALLOW_KNOWN_NEGATIVE_ANGLE_TO_FORM_TRIANGLES = 0x2000 ,
        OPT_USE_SIZE_TEST = 0x4000 ,
        OPT_USE_ANGLE_TEST = 0x8000 ,
        OPT_USE_RELAX_ANGLE_TEST = 0x10000 ,
    } ;

    /*
	 * @class MGridOption
	 * Provide computing options for grid computation process
	 */
	public interface IMGridOptions : IWrapper, IDisposable
	{
		/// <summary>
		/// Defaults: merge distance 1.0, area ratio 10.0, smoothing 1 and overlap distance 1. The
		/// overlap distance is an int while the merge distance is a double.
		/// </summary>
		void SetPrimaryOptions(double iMergeDist=              1.0,double iMaxAreaRatio=         10.0, int iSmoothing =          1, int iOverlapDistance =    1);

		void SetHoleSize(double iHoleSize);
		void SetExtendBorder(      int iNbCellExtend);
		/// <summary>
		/// Takes one value of the flag type, so several options are combined with bitwise OR before
		/// the call.
		/// </summary>
		void SetOptionFlags(MGridOptionFlags iFlag);

	}
}
