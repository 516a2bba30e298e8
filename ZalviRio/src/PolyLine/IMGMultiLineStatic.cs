/*
 * Declares operations that take multilines as parameters instead of acting on one instance. They
 * cover reading and writing tables of them from files, chaining and contour extraction over lists,
 * and pairwise comparison of two lines. Several members accept an optional ProgressDelegate that
 * defaults to null.
 */
using System.Collections.Generic;

using ZalviRio.Cloud;
using ZalviRio.Feature;
using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.Point;

namespace ZalviRio.PolyLine
{
    public interface IMGMultiLineStatic
    {
        /// <summary>
        /// Only iComp and oNeutralAxis are required. Every later parameter has a default of 0 or
        /// null.
        /// </summary>
        int ComputeNeutralAxisAndOrHelpLine(IMGComp iComp, IMGMultiLine oNeutralAxis, int iOption = 0, IMMFeature ioFeatureToCompute = null, IMGMultiLine iHelpLine = null, float iSectionPlaneThickness = 0, int iNbSection = 0, float iDistFirstPoint = 0, ProgressDelegate iThermo = null);
        int ComputeHelpLineForNeutralAxis(IMGComp iComp, IMGMultiLine oHelpLine, bool iSmoothComputedHelpLine, bool iIsComplexShape, ref float ioApproximatedDiameter, ProgressDelegate iThermo = null);
        int ComputeNeutralAxis(IMGComp iComp, IMGMultiLine oNeutralAxis, IMGMultiLine iHelpLine, IMMFeature ioFeatureToCompute, bool iIsComplexShape = false, bool iApproximatedValuesAreAccurate = false, float iSectionPlaneThickness = 0, int iNbSections = 0, float iDistFirstPoint = 0, ProgressDelegate iThermo = null);
        int SaveMliTable(IList<IMGMultiLine> MultiTable, string MliFileName, ProgressDelegate TheThermo);
        /// <summary>
        /// Loading returns a new IList rather than filling one the caller supplies.
        /// </summary>
        IList<IMGMultiLine> LoadMliTable(string MliFileName, ProgressDelegate TheThermo = null);
        IList<IMGMultiLine> LoadAscii(string FileName, int Option);
        int SaveAscTable(IList<IMGMultiLine> MultiTable, string AscFileName, ProgressDelegate TheThermo);
        /// <summary>
        /// ViewDirection and PointOnPlane are nullable, so either may be omitted. ExceptionMessage
        /// is out and must be assigned before a normal return.
        /// </summary>
        IList<IMGMultiLine> ContourExtern(IList<IMGMultiLine> ThePolylines, MGVectorT<double>? ViewDirection, MGPointT<double>? PointOnPlane, short OutputType, ProgressDelegate TheThermo, out string ExceptionMessage);
        IList<IMGMultiLine> Chain(IList<IMGMultiLine> iMultiTable, double iAccuracy);
        int DeletePointFarAway(IList<IMGMultiLine> MultiTable, MGPointT<double> Pt, double maxDist);
        /// <summary>
        /// Both points come back through ref arguments, alongside the uint result.
        /// </summary>
        uint NearestIntersectionPt(IMGMultiLine _iFixedMulti, IMGMultiLine _iMoveMulti, ref MGPointT<double> _oRotatePt, ref MGPointT<double> _oIntersectionPt);
        uint MakePerpendicular(IMGMultiLine _iFixedMulti, IMGMultiLine _ioMoveMulti, ref MGPointT<double> _oRotatePt, ref MGPointT<double> _oIntersectionPt);
        /// <summary>
        /// iAccuracy defaults to 0, so a comparison without it uses zero tolerance.
        /// </summary>
        bool IsEqual(IMGMultiLine iMult1, IMGMultiLine iMult2, float iAccuracy = 0);
    }
}
