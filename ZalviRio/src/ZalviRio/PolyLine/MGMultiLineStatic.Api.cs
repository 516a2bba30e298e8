// Members of the interface this class implements that the wrapper source lacks (lost from the
// decompiled wrapper). Members the jobs use go to the kernel stand-in (which computes nothing and
// returns empty results); the others are not wrapped in this build.
using System;
using System.Collections.Generic;
using ZalviRio;
using ZalviRio.Cloud;
using ZalviRio.Feature;
using ZalviRio.Feature.VWMM;
using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.Mesh;
using ZalviRio.Point;
using ZalviRio.PolyLine;
using ZalviRio.Scanner;
using ZalviRio.Security;

namespace ZalviRio.PolyLine
{
    public unsafe partial class MGMultiLineStatic
    {
        /// <summary>
        /// Throws before oNeutralAxis or ioFeatureToCompute is read, so both keep their prior
        /// state. The zero defaults for section count, thickness and first-point distance are never
        /// interpreted.
        /// </summary>
        public virtual int ComputeNeutralAxisAndOrHelpLine(IMGComp iComp, IMGMultiLine oNeutralAxis, int iOption = 0, IMMFeature ioFeatureToCompute = null, IMGMultiLine iHelpLine = null, float iSectionPlaneThickness = 0, int iNbSection = 0, float iDistFirstPoint = 0, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGMultiLineStatic.ComputeNeutralAxisAndOrHelpLine is not wrapped in this build.");
        }

        /// <summary>
        /// ioApproximatedDiameter is an in-out ref value, but the throw comes first, so the
        /// caller's estimate is neither used nor updated and oHelpLine is not filled.
        /// </summary>
        public virtual int ComputeHelpLineForNeutralAxis(IMGComp iComp, IMGMultiLine oHelpLine, bool iSmoothComputedHelpLine, bool iIsComplexShape, ref float ioApproximatedDiameter, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGMultiLineStatic.ComputeHelpLineForNeutralAxis is not wrapped in this build.");
        }

        /// <summary>
        /// Throws for any arguments, including a supplied iHelpLine, so none of the three
        /// neutral-axis methods in this class returns a value.
        /// </summary>
        public virtual int ComputeNeutralAxis(IMGComp iComp, IMGMultiLine oNeutralAxis, IMGMultiLine iHelpLine, IMMFeature ioFeatureToCompute, bool iIsComplexShape = false, bool iApproximatedValuesAreAccurate = false, float iSectionPlaneThickness = 0, int iNbSections = 0, float iDistFirstPoint = 0, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGMultiLineStatic.ComputeNeutralAxis is not wrapped in this build.");
        }

        /// <summary>
        /// Like SaveAscTable, this opens no file: the throw happens before MliFileName or the table
        /// is used, so nothing is written, even for an empty table.
        /// </summary>
        public virtual int SaveMliTable(IList<IMGMultiLine> MultiTable, string MliFileName, ProgressDelegate TheThermo)
        {
            throw new NotSupportedException("IMGMultiLineStatic.SaveMliTable is not wrapped in this build.");
        }

        /// <summary>
        /// LoadMliTable and LoadAscii throw instead of returning a list, so, unlike
        /// IMGPolyhedronStatic.CreateMesh, they give callers no empty list to fall back on.
        /// </summary>
        public virtual IList<IMGMultiLine> LoadMliTable(string MliFileName, ProgressDelegate TheThermo = null)
        {
            throw new NotSupportedException("IMGMultiLineStatic.LoadMliTable is not wrapped in this build.");
        }

        public virtual IList<IMGMultiLine> LoadAscii(string FileName, int Option)
        {
            throw new NotSupportedException("IMGMultiLineStatic.LoadAscii is not wrapped in this build.");
        }

        public virtual int SaveAscTable(IList<IMGMultiLine> MultiTable, string AscFileName, ProgressDelegate TheThermo)
        {
            throw new NotSupportedException("IMGMultiLineStatic.SaveAscTable is not wrapped in this build.");
        }

        /// <summary>
        /// ExceptionMessage is an out parameter that is never assigned because the throw exits
        /// first. Whether ViewDirection and PointOnPlane are null makes no difference.
        /// </summary>
        public virtual IList<IMGMultiLine> ContourExtern(IList<IMGMultiLine> ThePolylines, MGVectorT<double>? ViewDirection, MGPointT<double>? PointOnPlane, short OutputType, ProgressDelegate TheThermo, out string ExceptionMessage)
        {
            throw new NotSupportedException("IMGMultiLineStatic.ContourExtern is not wrapped in this build.");
        }

        public virtual IList<IMGMultiLine> Chain(IList<IMGMultiLine> iMultiTable, double iAccuracy)
        {
            throw new NotSupportedException("IMGMultiLineStatic.Chain is not wrapped in this build.");
        }

        /// <summary>
        /// Throws for any maxDist, zero or negative included, so no point is removed from any line
        /// in MultiTable.
        /// </summary>
        public virtual int DeletePointFarAway(IList<IMGMultiLine> MultiTable, MGPointT<double> Pt, double maxDist)
        {
            throw new NotSupportedException("IMGMultiLineStatic.DeletePointFarAway is not wrapped in this build.");
        }

        /// <summary>
        /// _oRotatePt and _oIntersectionPt are ref outputs that the throw leaves untouched.
        /// MakePerpendicular behaves the same way, and there _ioMoveMulti is not moved either.
        /// </summary>
        public virtual uint NearestIntersectionPt(IMGMultiLine _iFixedMulti, IMGMultiLine _iMoveMulti, ref MGPointT<double> _oRotatePt, ref MGPointT<double> _oIntersectionPt)
        {
            throw new NotSupportedException("IMGMultiLineStatic.NearestIntersectionPt is not wrapped in this build.");
        }

        public virtual uint MakePerpendicular(IMGMultiLine _iFixedMulti, IMGMultiLine _ioMoveMulti, ref MGPointT<double> _oRotatePt, ref MGPointT<double> _oIntersectionPt)
        {
            throw new NotSupportedException("IMGMultiLineStatic.MakePerpendicular is not wrapped in this build.");
        }
    }
}
