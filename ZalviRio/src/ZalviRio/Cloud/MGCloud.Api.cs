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

namespace ZalviRio.Cloud
{
    public unsafe partial class MGCloud
    {
        /// <summary>
        /// Serves the cloud members named IMGCloud in three ways: a few pass the native cloud
        /// handle from getGCloud() to Module1 routines (this Transform, Append, GetNumber and the
        /// two point adders), a second group passes the member name to Module1.KernelCall and
        /// returns Module1.KernelRefused, default or nothing, and the rest throw
        /// NotSupportedException naming the member. Nothing is cached or shared between these
        /// members; each forwarding call fetches the handle again, so every result depends only on
        /// what Module1 does with it. No ref or out parameter is computed: only out strings, set to
        /// null, and PtChange, set to 0, are ever written.
        /// </summary>
        public virtual void Transform(IMMatrix3x4 MatToMult)
        {
            // The result of MatToMult.get() is cast to a Matrix3x4 pointer with no check, and
            // nothing comes back, so success cannot be seen from here; a null MatToMult raises
            // NullReferenceException before Module1 is reached.
            Module1.CloudTransform(getGCloud(), (Matrix3x4*)MatToMult.get());
        }

        /// <summary>
        /// Throws before VectorToAdd is read, so the cloud is left as it was and no offset is
        /// applied.
        /// </summary>
        public virtual void Translate(MGVectorT<double> VectorToAdd)
        {
            throw new NotSupportedException("IMGCloud.Translate is not wrapped in this build.");
        }

        /// <summary>
        /// Declared with new, this hides object.GetType only for callers whose static type is
        /// MGCloud or one of its subclasses; through an object reference the runtime System.Type is
        /// still returned, while through MGCloud this throws.
        /// </summary>
        public new virtual int GetType()
        {
            throw new NotSupportedException("IMGCloud.GetType is not wrapped in this build.");
        }

        /// <summary>
        /// Throws instead of answering false, so code that probes for optional per-point colour
        /// must catch NotSupportedException rather than branch on the result.
        /// </summary>
        public virtual bool HasColor()
        {
            throw new NotSupportedException("IMGCloud.HasColor is not wrapped in this build.");
        }

        /// <summary>
        /// Same as HasColor: no false is ever returned, only the exception.
        /// </summary>
        public virtual bool HasInspection()
        {
            throw new NotSupportedException("IMGCloud.HasInspection is not wrapped in this build.");
        }

        /// <summary>
        /// No name is stored by either this getter or SetFileName below, so a name cannot be set
        /// and then read back; both throw.
        /// </summary>
        public virtual string fileName()
        {
            throw new NotSupportedException("IMGCloud.fileName is not wrapped in this build.");
        }

        public virtual void SetFileName(string iTheFileName)
        {
            throw new NotSupportedException("IMGCloud.SetFileName is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before any point is produced; GetCentroid, GetLowerPoint and GetUpperPoint behave
        /// the same way, so no reference point for the cloud can be had from this class.
        /// </summary>
        public virtual MGPointT<double> GetCenterPoint()
        {
            throw new NotSupportedException("IMGCloud.GetCenterPoint is not wrapped in this build.");
        }

        /// <summary>
        /// The exception comes before Centroid is written, so the caller's variable keeps whatever
        /// it held and no short status code is returned.
        /// </summary>
        public virtual short GetCentroid(ref MGPointT<double> Centroid)
        {
            throw new NotSupportedException("IMGCloud.GetCentroid is not wrapped in this build.");
        }

        /// <summary>
        /// Neither reading the average direction nor SetScanningDirection below stores anything;
        /// both throw on entry.
        /// </summary>
        public virtual MGVectorT<double> GetAverageScanningDirection()
        {
            throw new NotSupportedException("IMGCloud.GetAverageScanningDirection is not wrapped in this build.");
        }

        public virtual void SetScanningDirection(MGVectorT<double> iScanningDirection)
        {
            throw new NotSupportedException("IMGCloud.SetScanningDirection is not wrapped in this build.");
        }

        /// <summary>
        /// The default arguments are evaluated at the call site, but the method throws before using
        /// them, so no normals are computed whatever radius or mask is passed.
        /// </summary>
        public virtual int ComputePointNormals( float iNeighborhoodSearchRadius = 0.0f, int iOptionMask = 0, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.ComputePointNormals is not wrapped in this build.");
        }

        /// <summary>
        /// With GetUpperPoint also throwing, a bounding box cannot be built from these two corners.
        /// </summary>
        public virtual MGPointT<double> GetLowerPoint()
        {
            throw new NotSupportedException("IMGCloud.GetLowerPoint is not wrapped in this build.");
        }

        public virtual MGPointT<double> GetUpperPoint()
        {
            throw new NotSupportedException("IMGCloud.GetUpperPoint is not wrapped in this build.");
        }

        /// <summary>
        /// Returns true whatever Module1.CloudAppend does, and neither iThermo nor Mode is passed
        /// on, so a Mode other than the default 2 changes nothing. CloudToAppend.get() is cast
        /// straight to a GCloud pointer; a null CloudToAppend raises NullReferenceException before
        /// anything is appended.
        /// </summary>
        public virtual bool Append(IMGCloud CloudToAppend, ProgressDelegate iThermo = null, int Mode = 2)
        {
            Module1.CloudAppend(getGCloud(), (GCloud*)CloudToAppend.get());
            return true;
        }

        public virtual MULongIndex GetNumber()
        {
            // The count is fetched from Module1 on every call and is not kept here, so each call
            // asks again after points have been added.
            return Module1.CloudPointCount(getGCloud());
        }

        /// <summary>
        /// A call with only the two ref arguments binds to this overload, because C# prefers the
        /// candidate that needs no default value filled in; the overload below is reached only when
        /// iRecompute is given. Both throw and leave oValMin and oValMax as passed.
        /// </summary>
        public virtual int GetGradientRange(ref float oValMin, ref float oValMax)
        {
            throw new NotSupportedException("IMGCloud.GetGradientRange is not wrapped in this build.");
        }

        public virtual int GetGradientRange(ref float oValMin, ref float oValMax, bool iRecompute = false)
        {
            throw new NotSupportedException("IMGCloud.GetGradientRange is not wrapped in this build.");
        }

        /// <summary>
        /// Throws like the two overloads above, so the min and max passed by ref stay unchanged
        /// even when iRangeMin and iRangeMax are given.
        /// </summary>
        public virtual int GetGradientRangeWithin(ref float oValMin, ref float oValMax, float iRangeMin, float iRangeMax)
        {
            throw new NotSupportedException("IMGCloud.GetGradientRangeWithin is not wrapped in this build.");
        }

        /// <summary>
        /// Removing extra data and asking whether it is defined on every point both throw, so no
        /// extra data can be queried or dropped here.
        /// </summary>
        public virtual bool RemoveExtraData( string iName )
        {
            throw new NotSupportedException("IMGCloud.RemoveExtraData is not wrapped in this build.");
        }

        public virtual bool IsExtraDataDefinedOnAllPoints( string iExtraDataName )
        {
            throw new NotSupportedException("IMGCloud.IsExtraDataDefinedOnAllPoints is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before any inertia matrix or centroid is produced.
        /// </summary>
        public virtual IMMatrix3x3 GetInertia(MGPointT<double>? oCentroid)
        {
            throw new NotSupportedException("IMGCloud.GetInertia is not wrapped in this build.");
        }

        /// <summary>
        /// Curvature, like normals, is not computed; the neighbourhood radius default of 0.0 is
        /// never read.
        /// </summary>
        public virtual short ComputeCurvature(double iNeighborhoodRadius = 0.0, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.ComputeCurvature is not wrapped in this build.");
        }

        public virtual void SetThreadSafe(string iExtraDataLabel)
        {
            throw new NotSupportedException("IMGCloud.SetThreadSafe is not wrapped in this build.");
        }

        /// <summary>
        /// Passes only the member name to Module1.KernelCall; iProjPoly, iProjDir and iProjOrigin
        /// are not read and oCloudResult is not filled. oExceptionMessage is set to null because C#
        /// requires every out parameter to be assigned before return, so on this path the returned
        /// code is the only thing a caller can test.
        /// </summary>
        public virtual int ProjectOnPoly( IMGPolyhedron iProjPoly, IMGCloud oCloudResult, ProgressDelegate iThermo, out string oExceptionMessage, MGVectorT<double>? iProjDir = null, MGPointT<double>? iProjOrigin = null, uint iOptionMask = 0)
        {
            oExceptionMessage = default;
            Module1.KernelCall("IMGCloud.ProjectOnPoly");
            return Module1.KernelRefused;
        }

        /// <summary>
        /// Unlike ProjectOnPoly, projecting onto a plane throws rather than returning a code, so
        /// callers of both must handle both outcomes.
        /// </summary>
        public virtual int ProjectOnPlane( MGPointT<double> iPlanePoint, MGVectorT<double> iPlaneNormal, IMGCloud oCloud, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.ProjectOnPlane is not wrapped in this build.");
        }

        /// <summary>
        /// The three mean-distance queries (to an axis, a plane and a point) all throw before any
        /// distance is computed.
        /// </summary>
        public virtual double GetMeanDist2Axis( MGPointT<double> iAxisPoint, MGVectorT<double> iAxisVector )
        {
            throw new NotSupportedException("IMGCloud.GetMeanDist2Axis is not wrapped in this build.");
        }

        public virtual double GetMeanDist2Plane( MGPointT<double> iPlanePoint, MGVectorT<double> iPlaneVector, bool iAbsDist = true )
        {
            throw new NotSupportedException("IMGCloud.GetMeanDist2Plane is not wrapped in this build.");
        }

        public virtual double GetMeanDist2Point(MGPointT<double> iPoint)
        {
            throw new NotSupportedException("IMGCloud.GetMeanDist2Point is not wrapped in this build.");
        }

        /// <summary>
        /// Every loader from here to LoadCloudPsl throws on entry, before its file name is used, so
        /// no file is opened and the cloud keeps its points.
        /// </summary>
        public virtual int LoadCloudESRI(string iSourceFileName)
        {
            throw new NotSupportedException("IMGCloud.LoadCloudESRI is not wrapped in this build.");
        }

        /// <summary>
        /// iNbPtToKeep, iFormat and iOptions are never read, since the throw comes first.
        /// </summary>
        public virtual void LoadCloudAscii( string iSourceFileName, ProgressDelegate iThermo = null, uint iNbPtToKeep = 0, string iFormat = null, uint iOptions = 1)
        {
            throw new NotSupportedException("IMGCloud.LoadCloudAscii is not wrapped in this build.");
        }

        public virtual void LoadCloudCSLM( string iSourceFileName, ushort iSeparator = 44, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.LoadCloudCSLM is not wrapped in this build.");
        }

        public virtual void LoadCloud3PI( string SourceFileName, ProgressDelegate iThermo = null, int iTransfo = 0)
        {
            throw new NotSupportedException("IMGCloud.LoadCloud3PI is not wrapped in this build.");
        }

        public virtual void LoadCloudSTL( string iSourceFileName, ProgressDelegate iThermo = null, int iOptionMask = 0)
        {
            throw new NotSupportedException("IMGCloud.LoadCloudSTL is not wrapped in this build.");
        }

        public virtual void LoadCloudPLY( string iPlyFileName, ProgressDelegate iThermo = null, uint iNbPtToKeep = 0)
        {
            throw new NotSupportedException("IMGCloud.LoadCloudPLY is not wrapped in this build.");
        }

        /// <summary>
        /// Throws like the other loaders; the file is not touched.
        /// </summary>
        public virtual void LoadCloudSWL(string Filename)
        {
            throw new NotSupportedException("IMGCloud.LoadCloudSWL is not wrapped in this build.");
        }

        public virtual void LoadCloudRaw(string iFilename)
        {
            throw new NotSupportedException("IMGCloud.LoadCloudRaw is not wrapped in this build.");
        }

        public virtual void LoadCloudIso(string iIsoSourceFileToRead)
        {
            throw new NotSupportedException("IMGCloud.LoadCloudIso is not wrapped in this build.");
        }

        public virtual void LoadCloudNSD( string iFileName, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.LoadCloudNSD is not wrapped in this build.");
        }

        public virtual void LoadCloudDmis(string iRomerSourceFileToRead)
        {
            throw new NotSupportedException("IMGCloud.LoadCloudDmis is not wrapped in this build.");
        }

        /// <summary>
        /// Unlike most loaders this one declares an int result, but it throws before any result
        /// exists.
        /// </summary>
        public virtual int LoadCloudPsl( string iFilename, ProgressDelegate iThermo = null, uint NbPtToKeep = 0, uint iOptions = 1)
        {
            throw new NotSupportedException("IMGCloud.LoadCloudPsl is not wrapped in this build.");
        }

        /// <summary>
        /// Every save method from here to SaveDmis throws before the target file is opened, so no
        /// file is created or overwritten.
        /// </summary>
        public virtual int SaveNSD(string iFileName, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.SaveNSD is not wrapped in this build.");
        }

        public virtual int SaveAscii( string iFileName, ushort iSeparator = 32, ProgressDelegate iThermo = null, int iOptionMask = 0, string iFormat = null)
        {
            throw new NotSupportedException("IMGCloud.SaveAscii is not wrapped in this build.");
        }

        public virtual short SaveIges( string iIgesFileName, int iUnitCode, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.SaveIges is not wrapped in this build.");
        }

        /// <summary>
        /// The iAppend flag is never read, so an existing file is neither appended to nor replaced.
        /// </summary>
        public virtual int SavePts( string iFileName, short iAppend, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.SavePts is not wrapped in this build.");
        }

        public virtual int SavePtx( string iFileName, short iAppend, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.SavePtx is not wrapped in this build.");
        }

        /// <summary>
        /// SaveDmis throws like the other savers; iCloudName is not written anywhere.
        /// </summary>
        public virtual int SaveDmis( string iFileName, string iCloudName, short iAppend, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.SaveDmis is not wrapped in this build.");
        }

        /// <summary>
        /// Throws, so no proximity test is answered for iPoint.
        /// </summary>
        public virtual short IsPointCloseTo(float iDistance, MGPointT<double> iPoint)
        {
            throw new NotSupportedException("IMGCloud.IsPointCloseTo is not wrapped in this build.");
        }

        /// <summary>
        /// Window and box cleaning both throw before iDestinationCloud receives any points.
        /// </summary>
        public virtual int WindowClean( IMGMultiLine iClosedContour, bool iInside, MGVectorT<double> iViewDirection, IMGCloud iDestinationCloud, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.WindowClean is not wrapped in this build.");
        }

        public virtual int BoxClean( IMGMultiLine iClosedContour, bool iInside, MGVectorT<double> iViewDirection, MGPointT<double>? iPntFirstPlane, MGPointT<double>? iPntSecondPlane, IMGCloud iDestinationCloud, ProgressDelegate iThermo = null, MGPointT<double>? iCameraPoint = null)
        {
            throw new NotSupportedException("IMGCloud.BoxClean is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before oAveragePt is written and before oSelectedPoints is filled.
        /// </summary>
        public virtual MULongIndex GetPointAvr( MGPointT<double> iCenter, double iRadius, ref MGPointT<double> oAveragePt, IMGCloud oSelectedPoints)
        {
            throw new NotSupportedException("IMGCloud.GetPointAvr is not wrapped in this build.");
        }

        /// <summary>
        /// A call with only the input point and the ref result binds to this overload, since the
        /// other one below requires iVectorToRespect; both throw and leave oClosestPt unchanged.
        /// </summary>
        public virtual short GetClosestPoint( MGPointT<double> iInputPt, ref MGPointT<double> oClosestPt, MGPointT<double>? iCenterPt = null, float iDist = 0.0f, MULongIndex? oIndexOfPoint = null)
        {
            throw new NotSupportedException("IMGCloud.GetClosestPoint is not wrapped in this build.");
        }

        public virtual short GetClosestPoint( MGPointT<double> iInputPt, ref MGPointT<double> oClosestPt, MGVectorT<double> iVectorToRespect, float iCosValue = 0.0f, MGVectorT<double>? oPseudoNormal = null, float iDist = 0.0f, MULongIndex? oIndexOfPoint = null)
        {
            throw new NotSupportedException("IMGCloud.GetClosestPoint is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before oHighestPnt is written.
        /// </summary>
        public virtual short GetHighestPoint(MGVectorT<double> iDirection, ref MGPointT<double> oHighestPnt)
        {
            throw new NotSupportedException("IMGCloud.GetHighestPoint is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before oPointResult is written; iBitMask and the aperture are not read.
        /// </summary>
        public virtual short GetProjPoint( MGPointT<double> iPointToProject, MGVectorT<double> iProjDir, float iAperture, ref MGPointT<double> oPointResult, int iBitMask, float iCosMinValue = 2.0f)
        {
            throw new NotSupportedException("IMGCloud.GetProjPoint is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before oProjPoint is written.
        /// </summary>
        public virtual int ProjectPoint( MGPointT<double> iPointToProj, ref MGPointT<double> oProjPoint, double iSqDistMax, MGVectorT<double>? iPointToProjNormal = null, bool iIsNormalOriented = true, double iMaxCosVal = 0.0)
        {
            throw new NotSupportedException("IMGCloud.ProjectPoint is not wrapped in this build.");
        }

        /// <summary>
        /// Only reports the member name to Module1.KernelCall and returns default, which for the
        /// IMGCloud return type is null; a caller that uses the result directly gets
        /// NullReferenceException, and opRefCloud and opDepCloud are not filled.
        /// </summary>
        public virtual IMGCloud CompareInspectWithMesh( IMGPolyhedron ipMeshForInspection, float iDistMax, int iProjMask = 0, ProgressDelegate ipThermo = null, IMGCloud opRefCloud = null, IMGCloud opDepCloud = null, int iOption = 5, MGVectorT<double>? ipDirection = null, double iMaxCosVal = -2.0)
        {
            Module1.KernelCall("IMGCloud.CompareInspectWithMesh");
            return default;
        }

        /// <summary>
        /// The box split and all the separation methods down to SeparatePointWithExtIntMultiline
        /// throw before either output cloud receives a point.
        /// </summary>
        public virtual int AddPointsInOutBox( MGPointT<double> iLowerPoint, MGPointT<double> iUpperPoint, IMGCloud oInsidePoints, IMGCloud oOutsidePoints, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.AddPointsInOutBox is not wrapped in this build.");
        }

        public virtual int SeparatePointWithMesh( IMGPolyhedron iPoly, double iTolerance, IMGCloud oInsidePoints, IMGCloud oOutsidePoints, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.SeparatePointWithMesh is not wrapped in this build.");
        }

        public virtual int SeparateCloudWithPointsHavingSimilarNormal( MGVectorT<double> iNormal, bool iSignedNormal, double iAllowedDeviationAngle, IMGCloud oCloudWithCompatiblePoints, IMGCloud oCloudWithNotCompatiblePoints, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.SeparateCloudWithPointsHavingSimilarNormal is not wrapped in this build.");
        }

        public virtual int SeparateCloudWithPointsHavingNormalPointingToPosition( MGPointT<double> m_PositionToPointTo, MGVectorT<double> iNormal, bool iSignedNormal, double iAllowedDeviationAngle, IMGCloud oCloudWithCompatiblePoints, IMGCloud oCloudWithNotCompatiblePoints, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.SeparateCloudWithPointsHavingNormalPointingToPosition is not wrapped in this build.");
        }

        /// <summary>
        /// Cleaning by object orientation or by local normal throws before CleanPoints and
        /// BadPoints are filled.
        /// </summary>
        public virtual int CleanWithObjectOrientation( IMGComp iComp, IMGCloud CleanPoints, IMGCloud BadPoints, int iOptions = 0, double iAngle = 90.0, double Tolerance = -1.0, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.CleanWithObjectOrientation is not wrapped in this build.");
        }

        public virtual int CleanWithLocalNormal( double iAngle, IMGCloud oCleanPoints, IMGCloud oBadPoints, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.CleanWithLocalNormal is not wrapped in this build.");
        }

        public virtual int SeparatePointWithMultiline( IMGMultiLine iMulti, double iTolerance, IMGCloud oInsidePoints, IMGCloud oOutsidePoints, MGVectorT<double>? iSelectionDir = null, MGPointT<double>? iCameraPoint = null, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.SeparatePointWithMultiline is not wrapped in this build.");
        }

        public virtual int SeparatePointWithExtIntMultiline( IMGMultiLine iExternBoundary, IList<IMGMultiLine> iInternBoundary, IMGCloud oInsidePoints, IMGCloud oOutsidePoints, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.SeparatePointWithExtIntMultiline is not wrapped in this build.");
        }

        public virtual int AddPointInDensity( MGPointT<double> PtDouble, ref int PtChange, int Mode = 2, bool iApplyLargeCoordinatesOffset = true)
        {
            // The stand-in kernel keeps every point: no density filtering, nothing replaced.
            PtChange = 0;
            // Only X, Y and Z are copied into the GPointDouble; Mode and
            // iApplyLargeCoordinatesOffset are not consulted, so a point (1e6, 2.5, -3) reaches
            // Module1 with exactly those coordinates whatever the flag says.
            Module1.CloudAddPoint(getGCloud(), new GPointDouble { x = PtDouble.X, y = PtDouble.Y, z = PtDouble.Z });
            // Returns 0 for every point; with PtChange also 0, a caller counting replaced points
            // always counts none.
            return 0;
        }

        public virtual int AddStripe( double[] iPoints, int iNbPoints, int iMode = 2, bool iApplyLargeCoordinatesOffset = true, int iOption = 0)
        {
            // iPoints is not read, so a null array or an iNbPoints larger than the array raises no
            // exception here; only the member name reaches Module1.
            Module1.KernelCall("IMGCloud.AddStripe");
            return Module1.KernelRefused;
        }

        public virtual void AddPointInMemory(MGPointT<double> PtDouble)
        {
            // Makes the same Module1.CloudAddPoint call with the same coordinates as
            // AddPointInDensity, so in this class the two differ only in that the density form
            // also writes PtChange and returns 0.
            Module1.CloudAddPoint(getGCloud(), new GPointDouble { x = PtDouble.X, y = PtDouble.Y, z = PtDouble.Z });
        }

        public virtual MULongIndex MemoryGainedIfCompacted()
        {
            // Throws, so no memory figure is reported for compaction.
            throw new NotSupportedException("IMGCloud.MemoryGainedIfCompacted is not wrapped in this build.");
        }

        public virtual short DensityCheck( double iSquareBorderSize, int iNbPointPerSquare = 10, IMGCloud oLowerDensity = null, IMGCloud oHigherDensity = null, ProgressDelegate iThermo = null)
        {
            // Throws before either density output cloud is filled.
            throw new NotSupportedException("IMGCloud.DensityCheck is not wrapped in this build.");
        }

        public virtual void NormalTableCreate( double iDensity, MTokenParam<short> iFinishImmediately = null, int iMaskOption = 0)
        {
            // Only the member name is reported; iDensity and iFinishImmediately are not read.
            // NormalTableGetPoly below throws, so creating the table and then asking for its
            // polyhedron still fails.
            Module1.KernelCall("IMGCloud.NormalTableCreate");
        }

        public virtual IMGPolyhedron NormalTableGetPoly( ProgressDelegate iThermo = null, double iTargetGridSize = 0.0, double iMaxLenghtEdge = 0.0, double iDeviationError = 0.0)
        {
            throw new NotSupportedException("IMGCloud.NormalTableGetPoly is not wrapped in this build.");
        }

        public virtual int NoiseReductionInit(ProgressDelegate iThermo)
        {
            // Throws, so noise reduction cannot be set up from this class.
            throw new NotSupportedException("IMGCloud.NoiseReductionInit is not wrapped in this build.");
        }

        public virtual int InspectionValuesSplit( float iLowerIntensity, float iUpperIntensity, IMGCloud oGoodPoints, IMGCloud oBadPoints, ProgressDelegate iThermo = null)
        {
            // Throws before oGoodPoints and oBadPoints are filled, whatever intensity bounds are
            // given.
            throw new NotSupportedException("IMGCloud.InspectionValuesSplit is not wrapped in this build.");
        }

        /// <summary>
        /// Both target extractors throw before oTargetCenter is written.
        /// </summary>
        public virtual short ExtractTargetCenter( MGPointT<double> iClickedPoint, double iDiameter, ref MGPointT<double> oTargetCenter, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.ExtractTargetCenter is not wrapped in this build.");
        }

        public virtual short ExtractCircularTarget( MGPointT<double> iSeedPoint, double iSearchDiameter, ref MGPointT<double> oTargetCenter)
        {
            throw new NotSupportedException("IMGCloud.ExtractCircularTarget is not wrapped in this build.");
        }

        /// <summary>
        /// Both BestPlane overloads throw; oAveragePoint, oNormalVector and the quality figures
        /// stay as the caller passed them.
        /// </summary>
        public virtual int BestPlane( ref MGPointT<double> oAveragePoint, ref MGVectorT<double> oNormalVector, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.BestPlane is not wrapped in this build.");
        }

        public virtual int BestPlane( uint iNbPointElim, ref MGPointT<double> oAveragePoint, ref MGVectorT<double> oNormalVector, ref float oDistWorstPoint, ref float oStandardDeviation, IMGMultiLine oPlaneMulti2, IMGCloud oWorstPoints, IMGCloud oBestPoints, uint iForce = 0, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.BestPlane is not wrapped in this build.");
        }

        /// <summary>
        /// None of the ref values is written, so a caller who passes ioLength = 10 as a starting
        /// guess gets 10 back, and oDistWorstPoint and oStandardDeviation keep their incoming
        /// values. oWorstPoints and oBestPoints are not filled.
        /// </summary>
        public virtual int BestRectangle( uint iNbPointElim, MBestRectangleForce iForce, ref MGPointT<double> ioCenter, ref MGVectorT<double> ioNormal, ref MGVectorT<double> ioMainDirection, ref double ioLength, ref double ioWidth, ref float oDistWorstPoint, ref float oStandardDeviation, IMGCloud oWorstPoints = null, IMGCloud oBestPoints = null, ProgressDelegate iThermo = null)
        {
            Module1.KernelCall("IMGCloud.BestRectangle");
            return Module1.KernelRefused;
        }

        public virtual int BestRectangle( uint iForce, ref MGPointT<double> ioCenter, ref MGVectorT<double> ioNormal, ref MGVectorT<double> ioMainDirection, ref double ioLength, ref double ioWidth, ref float oDistWorstPoint, ref float oStandardDeviation, ProgressDelegate iThermo = null)
        {
            // Reports the same name string as the overload above, so whatever Module1.KernelCall
            // records cannot tell the two overloads apart.
            Module1.KernelCall("IMGCloud.BestRectangle");
            return Module1.KernelRefused;
        }

        public virtual int BestRoundSlot( uint iNbPointElim, MBestRoundSlotForce iForce, ref MGPointT<double> ioCenter, ref MGVectorT<double> ioNormal, ref MGVectorT<double> ioMainDirection, ref double ioLength, ref double ioWidth, ref float oDistWorstPoint, ref float oStandardDeviation, IMGCloud oWorstPoints = null, IMGCloud oBestPoints = null, ProgressDelegate iThermo = null, bool areEdgePoints = false)
        {
            // The edge-point flag is named areEdgePoints here but iAreEdgePoints in the overload
            // below, so a caller using a named argument must use the name that matches the
            // overload it means.
            Module1.KernelCall("IMGCloud.BestRoundSlot");
            return Module1.KernelRefused;
        }

        public virtual int BestRoundSlot( MBestRoundSlotForce iForce, ref MGPointT<double> ioCenter, ref MGVectorT<double> ioNormal, ref MGVectorT<double> ioMainDirection, ref double ioLength, ref double ioWidth, ref float oDistWorstPoint, ref float oStandardDeviation, ProgressDelegate iThermo = null, bool iAreEdgePoints = false)
        {
            // As above, only the name is reported and the ref values come back unchanged.
            Module1.KernelCall("IMGCloud.BestRoundSlot");
            return Module1.KernelRefused;
        }

        public virtual int BestN_Polygon( uint iNbPointElim, uint iForce, ulong iNumberOfSides, ref MGPointT<double> ioCenter, ref MGVectorT<double> ioNormal, ref MGVectorT<double> ioMainDirection, ref double ioLength, ref double ioWidth, ref float oDistWorstPoint, ref float oStandardDeviation, IMGCloud oWorstPoints = null, IMGCloud oBestPoints = null, ProgressDelegate iThermo = null)
        {
            // Both polygon fits throw before iNumberOfSides or any ref value is used.
            throw new NotSupportedException("IMGCloud.BestN_Polygon is not wrapped in this build.");
        }

        public virtual int BestN_Polygon( uint iForce, ulong iNumberOfSides, ref MGPointT<double> ioCenter, ref MGVectorT<double> ioNormal, ref MGVectorT<double> ioMainDirection, ref double ioLength, ref double ioWidth, ref float oDistWorstPoint, ref float oStandardDeviation, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.BestN_Polygon is not wrapped in this build.");
        }

        public virtual int BestOblongCylinder( uint iForce, ref MGPointT<double> ioCenter, ref MGVectorT<double> ioNormal, ref MGVectorT<double> ioMainDirection, ref double ioLength, ref double ioWidth, ref float oDistWorstPoint, ref float oStandardDeviation, ProgressDelegate iThermo = null)
        {
            // Throws before any ref value is written.
            throw new NotSupportedException("IMGCloud.BestOblongCylinder is not wrapped in this build.");
        }

        public virtual int BestCone( uint iForce, ref MGPointT<double> ioCenter, ref MGVectorT<double> ioAxis, ref double ioRadiusAtBase, ref double ioHalfApexAngleRad, ref double oLength, ref float oDistWorstPoint, ref float oStandardDeviation, ProgressDelegate iThermo = null, uint iNbPointElim = 0, IMGCloud oWorstPoints = null, IMGCloud oBestPoints = null)
        {
            // Throws; ioAxis and the base radius and apex angle stay as passed.
            throw new NotSupportedException("IMGCloud.BestCone is not wrapped in this build.");
        }

        public virtual int BestCircle( uint iNbPointElim, ref MGPointT<double> ioCenter, ref MGVectorT<double> ioNormalVector, ref double ioRadius, uint iForce, bool iForcePlane, ref float oDistWorstPoint, ref float oTheStandardDeviation, IMGMultiLine oPlaneMulti, IMGCloud oWorstPoints, IMGCloud oBestPoints, ProgressDelegate iThermo = null)
        {
            // Reports the name and returns Module1.KernelRefused, while the inner and outer circle
            // fits below throw, so a caller switching between these three fits meets two different
            // outcomes.
            Module1.KernelCall("IMGCloud.BestCircle");
            return Module1.KernelRefused;
        }

        public virtual short BestCircleInner( uint iNbPointElim, ref MGPointT<double> ioCenter, ref MGVectorT<double> ioNormalVector, ref double ioRadius, uint iForce, bool iForcePlane, ref float oDistWorstPoint, ref float oStandardDeviation, IMGMultiLine oPlaneMulti, IMGCloud oWorstPoints, IMGCloud oBestPoints)
        {
            throw new NotSupportedException("IMGCloud.BestCircleInner is not wrapped in this build.");
        }

        public virtual short BestCircleOuter( uint iNbPointElim, ref MGPointT<double> ioCenter, ref MGVectorT<double> ioNormalVector, ref double ioRadius, uint iForce, bool iForcePlane, ref float oDistWorstPoint, ref float oStandardDeviation, IMGMultiLine oPlaneMulti, IMGCloud oWorstPoints, IMGCloud oBestPoints)
        {
            throw new NotSupportedException("IMGCloud.BestCircleOuter is not wrapped in this build.");
        }

        public virtual int BestCylinder( uint iForce, ref MGPointT<double> ioCenter1, ref MGPointT<double> ioCenter2, ref double ioRadius, IMGMultiLine oCylMulti, ref float oDistWorstPoint, ref float oStandardDeviation, ProgressDelegate iThermo = null)
        {
            // Both BestCylinder overloads throw before ioCenter1, ioCenter2 and ioRadius are
            // written.
            throw new NotSupportedException("IMGCloud.BestCylinder is not wrapped in this build.");
        }

        public virtual int BestCylinder( uint iNbPointElim, uint iForce, ref MGPointT<double> ioCenter1, ref MGPointT<double> ioCenter2, ref double ioRadius, ref float oDistWorstPoint, ref float oStandardDeviation, IMGMultiLine oCylMulti, IMGCloud oWorstPoints, IMGCloud oBestPoints, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.BestCylinder is not wrapped in this build.");
        }

        public virtual int ExtractPlane( float iTolerance, MGPointT<double>[] iSeedPoint, uint iForce, ref MGPointT<double> oPtPlane, ref MGVectorT<double> oNormalVector, ref float oDistWorstPoint, ref float oStandardDeviation, IMGCloud oExtractedCloud, IMGMultiLine oPlaneMulti, ProgressDelegate iThermo, out string oExceptionMessage, IMGCloud oCloudWithoutExtractedPts = null, float iMaxCosVal = 0.0f)
        {
            // As with ProjectOnPoly, the out message is null only because C# requires assignment;
            // iSeedPoint is not read, so a null or empty seed array is accepted.
            oExceptionMessage = default;
            Module1.KernelCall("IMGCloud.ExtractPlane");
            return Module1.KernelRefused;
        }

        public virtual int ExtractCylinder( float iTolerance, MGPointT<double>[] iSeedPoint, uint iForce, ref MGPointT<double> ioCenter1, ref MGPointT<double> ioCenter2, ref double ioRadius, ref float oDistWorstPoint, ref float oStandardDeviation, IMGCloud oExtractedCloud, IMGMultiLine oCylMulti, ProgressDelegate iThermo = null, IMGCloud oCloudWithoutExtractedPts = null)
        {
            // Seeds are not read and ioCenter1, ioCenter2 and ioRadius come back as passed;
            // oExtractedCloud is not filled.
            Module1.KernelCall("IMGCloud.ExtractCylinder");
            return Module1.KernelRefused;
        }

        public virtual int ExtractSphere( float iTolerance, MGPointT<double>[] iSeedPoints, uint iForce, ref MGPointT<double> ioCenter, ref double ioRadius, ref float oDistWorstPoint, ref float _oStandardDeviation, IMGCloud oExtractedCloud, IMGMultiLine oSphereMulti, ProgressDelegate iThermo = null, IMGCloud oCloudWithoutExtractedPts = null)
        {
            // Same as ExtractCylinder: iSeedPoints is not read and ioCenter and ioRadius keep
            // their values.
            Module1.KernelCall("IMGCloud.ExtractSphere");
            return Module1.KernelRefused;
        }

        public virtual IList<IMGMultiLine> Chain( int iClose, float iAccuracy = 0.0f, bool iCal3D = true, short iOptim = 0, float iChainingDist = 0.0f, ProgressDelegate iThermo = null)
        {
            // Throws, so no chained lines are returned.
            throw new NotSupportedException("IMGCloud.Chain is not wrapped in this build.");
        }

        public virtual IList<IMGMultiLine> SectionPlane( MGVectorT<double> iNormalVectorOfThePlanes, MGPointT<double> iPointOnTheFirstPlane, int iNumberOfParallelPlanes, double iDistanceBeetweenParallelPlanes, int iMinClosedLine, int iMinUnclosedLine, float iPlaneThickness, float iChainingDist, bool iNoiseReduction, ProgressDelegate iThermo = null)
        {
            // Throws before any section is cut; no list, empty or otherwise, comes back.
            throw new NotSupportedException("IMGCloud.SectionPlane is not wrapped in this build.");
        }

        public virtual int Reduce( uint iNumberOfPoint, IMGCloud oOutCloud, ProgressDelegate iThermo = null)
        {
            // Neither Reduce overload reads iNumberOfPoint, and both report the same name;
            // oOutCloud is not filled.
            Module1.KernelCall("IMGCloud.Reduce");
            return Module1.KernelRefused;
        }

        public virtual int Reduce( uint iNumberOfPoint, ProgressDelegate iThermo = null)
        {
            // The in-place form removes nothing here; only the name is reported and the code
            // returned.
            Module1.KernelCall("IMGCloud.Reduce");
            return Module1.KernelRefused;
        }

        public virtual int GetGridSize( ref uint ioNumberOfPoint, ref float oGrid)
        {
            // Throws before ioNumberOfPoint or oGrid is written.
            throw new NotSupportedException("IMGCloud.GetGridSize is not wrapped in this build.");
        }

        public virtual int ReduceBest( float iMiniAverageDist, float iMaxAverageDist, IMGCloud oOutCloud, ProgressDelegate iThermo)
        {
            // Throws before oOutCloud is filled.
            throw new NotSupportedException("IMGCloud.ReduceBest is not wrapped in this build.");
        }

        public virtual int ExplodeByPatch( IList<IMGCloud> oCloudResult, int iOption, ProgressDelegate iThermo = null)
        {
            // Both explode methods throw before oCloudResult gets any cloud.
            throw new NotSupportedException("IMGCloud.ExplodeByPatch is not wrapped in this build.");
        }

        public virtual int ExplodeWithScanPos( IList<IMGCloud> oCloudResult, int iOption, ProgressDelegate iThermo = null)
        {
            throw new NotSupportedException("IMGCloud.ExplodeWithScanPos is not wrapped in this build.");
        }

        public virtual int FilterWithScanDir( double iAngleInDegTreshold, int iOption, uint iStartIndexFilter = 0, uint iEndIndexFilter = 0, IMGCloud oRejectedPoints = null, ProgressDelegate iThermo = null)
        {
            // Throws, so no points are filtered or written to oRejectedPoints.
            throw new NotSupportedException("IMGCloud.FilterWithScanDir is not wrapped in this build.");
        }

        public virtual bool NewStripe( string iName, MGVectorT<double> iOrientation, MGPointT<double>? iPosition = null)
        {
            // Returns default, which for bool is false, after reporting the name; iName,
            // iOrientation and iPosition are not read.
            Module1.KernelCall("IMGCloud.NewStripe");
            return default;
        }

        public virtual bool NewPatch( ulong iUID, MGPointT<double>? iScannerPosition = null, MGVectorT<double>? iScannerOrientation = null)
        {
            // Unlike NewStripe, which returns false, NewPatch throws, so code that opens stripes
            // and patches must handle both a false result and an exception.
            throw new NotSupportedException("IMGCloud.NewPatch is not wrapped in this build.");
        }
    }
}
