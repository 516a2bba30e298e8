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

namespace ZalviRio.Mesh
{
    public unsafe partial class MGPolyhedron
    {
        /// <summary>
        /// Passes only its own name to Module1.KernelCall and returns default(uint), which is 0.
        /// Code that sizes buffers or loops from this count gets empty buffers and no iterations;
        /// for example, a vertex table of 3 * GetVertexNumber() doubles has length 0.
        /// </summary>
        public virtual uint GetVertexNumber()
        {
            Module1.KernelCall("IMGPolyhedron.GetVertexNumber");
            return default;
        }

        /// <summary>
        /// Follows the same pattern as GetVertexNumber, so the result is 0 and an index table sized
        /// 3 * GetTriangleNumber() is empty.
        /// </summary>
        public virtual uint GetTriangleNumber()
        {
            Module1.KernelCall("IMGPolyhedron.GetTriangleNumber");
            return default;
        }

        /// <summary>
        /// Throws before any assignment, so oLowerPoint and oUpperPoint keep the values the caller
        /// passed in.
        /// </summary>
        public virtual int GetBoundingBox(ref ZalviRio.Point.MGPointT<double> oLowerPoint, ref ZalviRio.Point.MGPointT<double> oUpperPoint, IMMatrix3x4 iMat = null)
        {
            throw new NotSupportedException("IMGPolyhedron.GetBoundingBox is not wrapped in this build.");
        }

        /// <summary>
        /// GetVolume, GetSurface and GetCentroid throw for every argument, including a null
        /// Centroid or oSurface, so none of them yields a value here.
        /// </summary>
        public virtual double GetVolume(ZalviRio.Point.MGPointT<double>? Centroid = null, bool OnlyIfClosed = true)
        {
            throw new NotSupportedException("IMGPolyhedron.GetVolume is not wrapped in this build.");
        }

        public virtual double GetSurface(ZalviRio.Point.MGPointT<double>? Centroid = null)
        {
            throw new NotSupportedException("IMGPolyhedron.GetSurface is not wrapped in this build.");
        }

        public virtual ZalviRio.Point.MGPointT<double> GetCentroid(MTokenParam<double> oSurface = null)
        {
            throw new NotSupportedException("IMGPolyhedron.GetCentroid is not wrapped in this build.");
        }

        public virtual int GetGradientRange(ref float ValMin, ref float ValMax, int Update = 0)
        {
            throw new NotSupportedException("IMGPolyhedron.GetGradientRange is not wrapped in this build.");
        }

        /// <summary>
        /// The new modifier hides object.GetType() for this class. A call through an
        /// MGPolyhedron-typed reference binds here and throws NotSupportedException, while the same
        /// object reached through an object-typed reference still returns its System.Type.
        /// </summary>
        public new virtual int GetType()
        {
            throw new NotSupportedException("IMGPolyhedron.GetType is not wrapped in this build.");
        }

        public virtual MGVectorT<double> GetAverageNormal()
        {
            throw new NotSupportedException("IMGPolyhedron.GetAverageNormal is not wrapped in this build.");
        }

        /// <summary>
        /// Both AddCompound overloads forward just the member name to Module1.KernelCall and return
        /// nothing, so a caller has no status value to check after merging a list or a single mesh.
        /// </summary>
        public virtual void AddCompound(IList<IMGPolyhedron> TablePoly, int OptOrient = 0, ProgressDelegate ProgressBar = null)
        {
            Module1.KernelCall("IMGPolyhedron.AddCompound");
        }

        public virtual void AddCompound(IMGPolyhedron Mesh, int OptOrient = 0, ProgressDelegate ProgressBar = null)
        {
            Module1.KernelCall("IMGPolyhedron.AddCompound");
        }

        public virtual bool OptimStructIsValid(ProgressDelegate iTherm = null)
        {
            throw new NotSupportedException("IMGPolyhedron.OptimStructIsValid is not wrapped in this build.");
        }

        /// <summary>
        /// Returns default for the interface type, which is null, so a caller chaining a call on
        /// the refined mesh must null-check first or get a NullReferenceException.
        /// </summary>
        public virtual IMGPolyhedron RemeshRefineDev(float Deviation, float SizeMin, int MaxiTriNumber, short OptionMask, short Reorg, IMGCloud TheCloud, ProgressDelegate ProgressBar, float DistanceWrongPoints, double MaxCosAngle = -1)
        {
            Module1.KernelCall("IMGPolyhedron.RemeshRefineDev");
            return default;
        }

        public virtual int FilterTriangles(double iEdgelengthMax, MGVectorT<double> iRefDirection, MGPointT<double> iRefPosition, double iAngleInDegTreshold, int iOption)
        {
            throw new NotSupportedException("IMGPolyhedron.FilterTriangles is not wrapped in this build.");
        }

        public virtual void SubdivisPoly(float SizeMax, int SplitFree, float LimitCos, ProgressDelegate ProgressBar)
        {
            throw new NotSupportedException("IMGPolyhedron.SubdivisPoly is not wrapped in this build.");
        }

        public virtual IList<IMGPolyhedron> Explode()
        {
            throw new NotSupportedException("IMGPolyhedron.Explode is not wrapped in this build.");
        }

        public virtual short OffsetProgressive(double iOffsetOuter, double iOffsetInner, double iMinDistance, double iMaxDistance, ProgressDelegate iTherm = null)
        {
            throw new NotSupportedException("IMGPolyhedron.OffsetProgressive is not wrapped in this build.");
        }

        public virtual short OffsetConstrained(IMGPolyhedron iRepulsivePoly, bool iMoveContour, double iSecurityDistance, ProgressDelegate iTherm = null)
        {
            throw new NotSupportedException("IMGPolyhedron.OffsetConstrained is not wrapped in this build.");
        }

        public virtual bool AdjustOnMesh(IMGPolyhedron iRefMesh, ProgressDelegate Thermo, bool iFixVtxOnBorder = false, double iOffset = 0, double iDist = -1, bool iAddPoints = false, double iBorderDist = -1)
        {
            throw new NotSupportedException("IMGPolyhedron.AdjustOnMesh is not wrapped in this build.");
        }

        public virtual int StretchFromPlane(MGPointT<double> PtPlan, MGVectorT<double> Vect, int Option)
        {
            throw new NotSupportedException("IMGPolyhedron.StretchFromPlane is not wrapped in this build.");
        }

        /// <summary>
        /// This overload takes the fixed points by ref, but because it throws before any
        /// assignment, the caller's points are left as passed.
        /// </summary>
        public virtual int Register(ref MGPointT<double> Fixed_P1, ref MGPointT<double> Fixed_P2, ref MGPointT<double> Fixed_P3, MGPointT<double> Mobile_P1, MGPointT<double> Mobile_P2, MGPointT<double> Mobile_P3)
        {
            throw new NotSupportedException("IMGPolyhedron.Register is not wrapped in this build.");
        }

        public virtual int Register(double Coef00, double Coef01, double Coef02, double Coef10, double Coef11, double Coef12, double Coef20, double Coef21, double Coef22, double Trans0, double Trans1, double Trans2)
        {
            throw new NotSupportedException("IMGPolyhedron.Register is not wrapped in this build.");
        }

        /// <summary>
        /// A pure offset can't be applied with Translate; Transform below is the member that
        /// reaches Module1.KernelCall.
        /// </summary>
        public virtual void Translate(MGVectorT<double> VectorToAdd)
        {
            throw new NotSupportedException("IMGPolyhedron.Translate is not wrapped in this build.");
        }

        /// <summary>
        /// Passes only the member name to Module1.KernelCall and makes no call on MatToMult, so
        /// this method's own code does not dereference a null matrix.
        /// </summary>
        public virtual void Transform(IMMatrix3x4 MatToMult)
        {
            Module1.KernelCall("IMGPolyhedron.Transform");
        }

        /// <summary>
        /// SaveVerticesAsc and every other Save member below except SaveStlBin throw
        /// NotSupportedException, so SaveStlBin is the only save path here that returns a status
        /// instead of throwing.
        /// </summary>
        public virtual int SaveVerticesAsc(string OutputFilename, ProgressDelegate TheThermo)
        {
            throw new NotSupportedException("IMGPolyhedron.SaveVerticesAsc is not wrapped in this build.");
        }

        public virtual int SaveStl(string OutputFilename, ProgressDelegate TheThermo)
        {
            throw new NotSupportedException("IMGPolyhedron.SaveStl is not wrapped in this build.");
        }

        /// <summary>
        /// Returns Module1.KernelRefused for every filename, progress delegate and isEncrypted
        /// value, and this method contains no file I/O. Callers should compare the result with
        /// Module1.KernelRefused before relying on the output file.
        /// </summary>
        public virtual int SaveStlBin(string OutputFilename, ProgressDelegate TheThermo, bool isEncrypted = false)
        {
            Module1.KernelCall("IMGPolyhedron.SaveStlBin");
            return Module1.KernelRefused;
        }

        public virtual int SavePoly(string OutputFilename, ProgressDelegate TheThermo)
        {
            throw new NotSupportedException("IMGPolyhedron.SavePoly is not wrapped in this build.");
        }

        public virtual int SaveBinaryPly(string OutputFilename, ProgressDelegate TheThermo)
        {
            throw new NotSupportedException("IMGPolyhedron.SaveBinaryPly is not wrapped in this build.");
        }

        public virtual int SaveAsciiPly(string OutputFilename, ProgressDelegate TheThermo)
        {
            throw new NotSupportedException("IMGPolyhedron.SaveAsciiPly is not wrapped in this build.");
        }

        public virtual int SavePbi(string OutputFilename, ProgressDelegate TheThermo = null)
        {
            throw new NotSupportedException("IMGPolyhedron.SavePbi is not wrapped in this build.");
        }

        public virtual int SaveStep(string OutputFilename, ProgressDelegate TheThermo)
        {
            throw new NotSupportedException("IMGPolyhedron.SaveStep is not wrapped in this build.");
        }

        public virtual int SaveMsh(string OutputFilename, int Append, ProgressDelegate TheThermo)
        {
            throw new NotSupportedException("IMGPolyhedron.SaveMsh is not wrapped in this build.");
        }

        public virtual bool MinimizeUnderCut(ref MGVectorT<double> oBestDir, ProgressDelegate TheThermo = null, MGVectorT<double>? iInitialDir = null)
        {
            throw new NotSupportedException("IMGPolyhedron.MinimizeUnderCut is not wrapped in this build.");
        }

        /// <summary>
        /// Returns null, the default for IMGPolyhedron. opRefCloud and opDepCloud are only handed
        /// in and are not filled by this method, so they hold whatever they held before.
        /// </summary>
        public virtual IMGPolyhedron CompareInspectWithCloud(IMGCloud ipCloudForInspection, float iDistMax, int iProjMask = 0, ProgressDelegate ipTheThermo = null, IMGCloud opRefCloud = null, IMGCloud opDepCloud = null, int iOption = 5, MGVectorT<double>? ipDirection = null, double iMaxCosVal = -2.0)
        {
            Module1.KernelCall("IMGPolyhedron.CompareInspectWithCloud");
            return default;
        }

        public virtual int ExtractFeatureLines(IList<IMGMultiLine> oRidgeLines, IList<IMGMultiLine> oRavineLines, double iSmoothingIntensity = 0, ProgressDelegate iProgressBar = null)
        {
            throw new NotSupportedException("IMGPolyhedron.ExtractFeatureLines is not wrapped in this build.");
        }

        /// <summary>
        /// MessageError is an out parameter, but the throw ends the method before it is assigned,
        /// so the caller's variable stays unassigned to the compiler and can't be read in a catch
        /// block.
        /// </summary>
        public virtual int CircleExtract(MGPointT<double> PtClicked, ref MGPointT<double> CircleCenter, ref double CircleRadius, ref MGVectorT<double> CircleNormal, out string MessageError)
        {
            throw new NotSupportedException("IMGPolyhedron.CircleExtract is not wrapped in this build.");
        }

        /// <summary>
        /// _oIntersPoint is an array the caller allocates; since the method throws first, its
        /// elements are not written.
        /// </summary>
        public virtual int IntersectionWithInfLine(MGPointT<double> _iPoint, MGVectorT<double> _iVect, MGPointT<double>[] _oIntersPoint)
        {
            throw new NotSupportedException("IMGPolyhedron.IntersectionWithInfLine is not wrapped in this build.");
        }

        public virtual short GetProjPoint(MGPointT<double> iPointToProject, MGVectorT<double>? iProjDir, ref MGPointT<double> oPointResult, out string oExceptionMessage, short iBitMask = 0, MGPointT<double>? iPreviousPoint = null, MGVectorT<double>? iPointScanDir = null, double iMaxCosVal = 0)
        {
            throw new NotSupportedException("IMGPolyhedron.GetProjPoint is not wrapped in this build.");
        }

        public virtual void Sample(float SamplingDistance, IMGCloud CloudToFill, int iOptionMask = 0, uint iNbMaxPt = 0, ProgressDelegate ipThermo = null)
        {
            throw new NotSupportedException("IMGPolyhedron.Sample is not wrapped in this build.");
        }

        /// <summary>
        /// Returns a new, empty List&lt;IMGMultiLine&gt; on each call rather than null. A foreach
        /// over the result runs zero times, and a caller may add to the list without affecting
        /// later calls; iOptions does not change the result.
        /// </summary>
        public virtual IList<IMGMultiLine> ContourPolyhedron(MContourExtractionOptions iOptions = MContourExtractionOptions.NoOptions)
        {
            Module1.KernelCall("IMGPolyhedron.ContourPolyhedron");
            return new List<IMGMultiLine>();
        }

        /// <summary>
        /// ContourView and the Section members below throw, so ContourPolyhedron is the only member
        /// here returning IList&lt;IMGMultiLine&gt; without throwing.
        /// </summary>
        public virtual IList<IMGMultiLine> ContourView(MGVectorT<double> ViewDirection, float DraftAngle, int MinClosedLine, int MinUnclosedLine, int ResultType, ProgressDelegate TheThermo, out string ExceptionMessage)
        {
            throw new NotSupportedException("IMGPolyhedron.ContourView is not wrapped in this build.");
        }

        public virtual IList<IMGMultiLine> SectionPlane(MGVectorT<double> NormalVectorOfThePlanes, MGPointT<double> PointOnTheFirstPlane, int NumberOfParallelPlanes, double DistanceBeetweenParallelPlanes, int MinClosedLine, int MinUnclosedLine, int ChainLine, float OffsetDist, ProgressDelegate TheThermo, double AbsoluteAcuracy)
        {
            throw new NotSupportedException("IMGPolyhedron.SectionPlane is not wrapped in this build.");
        }

        public virtual IList<IMGMultiLine> SectionPipe(IList<IMGMultiLine> CenterLines, MGPointT<double> iReferencePoint, int MinClosedLine, int MinUnclosedLine, int ChainLine, ProgressDelegate TheThermo)
        {
            throw new NotSupportedException("IMGPolyhedron.SectionPipe is not wrapped in this build.");
        }

        public virtual IList<IMGMultiLine> SectionCylindric(MGPointT<double> FirstPointOnAxis, MGPointT<double> SecondPointOnAxis, MGPointT<double> PointOnTheFirstCylinder, int NumberOfCylinders, double DistanceBeetweenCylinders, int MinClosedLine, int MinUnclosedLine, int ChainLine, float OffsetDist, ProgressDelegate TheThermo, double AbsoluteAcuracy)
        {
            throw new NotSupportedException("IMGPolyhedron.SectionCylindric is not wrapped in this build.");
        }

        public virtual IList<IMGMultiLine> SectionRadial(MGPointT<double> FirstPointOnAxis, MGPointT<double> SecondPointOnAxis, MGPointT<double>? PointOnTheFirstPlane, int NumberOfSections, double MaxAngleInRadian, int MinClosedLine, int MinUnclosedLine, int ChainLine, float OffsetDist, ProgressDelegate TheThermo, double AbsoluteAcuracy)
        {
            throw new NotSupportedException("IMGPolyhedron.SectionRadial is not wrapped in this build.");
        }

        public virtual IList<IMGMultiLine> QuadRadialMesh(MGPointT<double> FirstPointOnAxis, MGPointT<double> SecondPointOnAxis, MGPointT<double>? PointOnTheFirstPlane, int NbMeridian, float MinDist, float MaxDist, ProgressDelegate TheThermo)
        {
            throw new NotSupportedException("IMGPolyhedron.QuadRadialMesh is not wrapped in this build.");
        }

        public virtual short Smoothing(ushort iSmoothingIntensity, short iOptionMask, float iMaxiDist, short iLevelNeighbor, float iMinSin, ProgressDelegate iProgressBar = null, IMGPolyhedron OriginalMesh = null, float[] iRefine = null, int iNbTriMax = -1)
        {
            throw new NotSupportedException("IMGPolyhedron.Smoothing is not wrapped in this build.");
        }

        /// <summary>
        /// The out ExceptionMessage must be definitely assigned before a normal return, so it is
        /// set to default(string), which is null, before the call. Callers therefore get null, not
        /// an empty string, alongside the Module1.KernelRefused result, and should null-check it
        /// before printing.
        /// </summary>
        public virtual int Reduce(int TargetNbVertex, out string ExceptionMessage, double MinSin, ProgressDelegate TheThermo)
        {
            ExceptionMessage = default;
            Module1.KernelCall("IMGPolyhedron.Reduce");
            return Module1.KernelRefused;
        }

        /// <summary>
        /// Returns Module1.KernelRefused for any deviation and criteria. The optional MTokenParam
        /// outputs oAverageDeviation and oMaximumDeviation are not written here, so they keep
        /// whatever the caller put in them.
        /// </summary>
        public virtual int ReduceDeviation(float iDeviationError, uint iCriteria, MTokenParam<float> oAverageDeviation = null, MTokenParam<float> oMaximumDeviation = null, ProgressDelegate TheThermo = null, MTokenParam<float> iDeviationOnSharpEdges = null, MTokenParam<float> iSharpEdgeAngleValue = null, MTokenParam<double> iMaxLengthOfEdge = null)
        {
            Module1.KernelCall("IMGPolyhedron.ReduceDeviation");
            return Module1.KernelRefused;
        }

        public virtual IMGPolyhedron OffsetPoly(int Direct, double DistCoef, uint OptBitMask = 0, ProgressDelegate iProgressBar = null)
        {
            throw new NotSupportedException("IMGPolyhedron.OffsetPoly is not wrapped in this build.");
        }

        /// <summary>
        /// FillOrSmoothHoles() with no arguments binds to this overload because all its parameters
        /// are optional, while passing an IMGMultiLine third argument picks the next overload. The
        /// -1.0f default converts exactly to -1.0 for the double WallThickness, and both overloads
        /// throw.
        /// </summary>
        public virtual int FillOrSmoothHoles(double WallThickness = -1.0f, float TrLength = -1.0f, uint NbVrtx = 999999, byte Option = 0, ProgressDelegate TheThermo = null, float Tension = 0.0f)
        {
            throw new NotSupportedException("IMGPolyhedron.FillOrSmoothHoles is not wrapped in this build.");
        }

        public virtual int FillOrSmoothHoles(double WallThickness, float TrLength, IMGMultiLine PointTable, byte Option, ProgressDelegate TheThermo, float Tension = 0.0f)
        {
            throw new NotSupportedException("IMGPolyhedron.FillOrSmoothHoles is not wrapped in this build.");
        }

        public virtual void FillOrSmoothContour(IList<IMGMultiLine> ListOfContour, double WallThickness, float TrLength, uint Option, MGVectorT<double>? Direction, ProgressDelegate TheThermo, float Tension = 0.0f)
        {
            throw new NotSupportedException("IMGPolyhedron.FillOrSmoothContour is not wrapped in this build.");
        }

        public virtual short RemeshSharpEdge(IList<IMGMultiLine> FictiveLines, ref MGPointT<double> iReferencePoint, ProgressDelegate TheThermo)
        {
            throw new NotSupportedException("IMGPolyhedron.RemeshSharpEdge is not wrapped in this build.");
        }

        public virtual short RemeshSharpEdge(IList<IMGMultiLine> iFictiveLines, IList<IMGMultiLine> iBorder1, IList<IMGMultiLine> iBorder2, ProgressDelegate TheThermo)
        {
            throw new NotSupportedException("IMGPolyhedron.RemeshSharpEdge is not wrapped in this build.");
        }

        public virtual short Reorganise(uint MaxIter, uint LevelNeighbor, double MinSin, ProgressDelegate TheThermo = null, MGVectorT<double>? MeshDir = null)
        {
            throw new NotSupportedException("IMGPolyhedron.Reorganise is not wrapped in this build.");
        }

        /// <summary>
        /// Returns Module1.KernelRefused whatever the overlap mesh, tolerance or option, so callers
        /// checking for success should compare against Module1.KernelRefused.
        /// </summary>
        public virtual short StitchOverlap(IMGPolyhedron iOverlapMesh, float iTolDist, short iOption, ProgressDelegate ProgressBar = null)
        {
            Module1.KernelCall("IMGPolyhedron.StitchOverlap");
            return Module1.KernelRefused;
        }

        public virtual bool CorrectVeryNear(IList<IMGMultiLine> SetOfMultilines, float iThresDist)
        {
            throw new NotSupportedException("IMGPolyhedron.CorrectVeryNear is not wrapped in this build.");
        }

        /// <summary>
        /// NbCorVrtx is passed by ref and left unchanged, because the method throws before any
        /// assignment.
        /// </summary>
        public virtual int SuppressSpikeVertices(ref int NbCorVrtx, int LoopNumber = 1, int Propag = -1, int Intensity = 1, int Option = 1, ProgressDelegate TheThermo = null)
        {
            throw new NotSupportedException("IMGPolyhedron.SuppressSpikeVertices is not wrapped in this build.");
        }

        /// <summary>
        /// GetVertexNumber and GetTriangleNumber return 0, but this count throws, so code that
        /// queries all three counts must handle the exception here.
        /// </summary>
        public virtual uint GetNumberOfTextures()
        {
            throw new NotSupportedException("IMGPolyhedron.GetNumberOfTextures is not wrapped in this build.");
        }

        public virtual int TextureMapping(int iOptionMask, ProgressDelegate iProgress)
        {
            throw new NotSupportedException("IMGPolyhedron.TextureMapping is not wrapped in this build.");
        }

        /// <summary>
        /// GetDisplayDataType throws, so the caller can't learn from it which GetDisplayTables
        /// overload to pick and has to choose the float[] or double[] vertex form itself.
        /// </summary>
        public virtual int GetDisplayDataType(ref int DataTypeForVertices, ref int DataTypeForIndices)
        {
            throw new NotSupportedException("IMGPolyhedron.GetDisplayDataType is not wrapped in this build.");
        }

        /// <summary>
        /// Both GetDisplayTables overloads, the double[] and the float[] vertex form, forward only
        /// the member name and write none of VertexTable, NormalTable, IndexTable or GradientTable.
        /// Those arrays keep the contents the caller gave them, and since GetVertexNumber returns
        /// 0, a caller sizing them from the counts passes empty arrays.
        /// </summary>
        public virtual void GetDisplayTables(double[] VertexTable, float[] NormalTable, uint[] IndexTable, float[] GradientTable = null, ProgressDelegate TheThermo = null)
        {
            Module1.KernelCall("IMGPolyhedron.GetDisplayTables");
        }

        /// <summary>
        /// C# picks this overload over the double[] form when VertexTable is a float[]; both behave
        /// the same.
        /// </summary>
        public virtual void GetDisplayTables(float[] VertexTable, float[] NormalTable, uint[] IndexTable, float[] GradientTable = null, ProgressDelegate TheThermo = null)
        {
            Module1.KernelCall("IMGPolyhedron.GetDisplayTables");
        }
    }
}
