/*
 * Declares a triangle mesh object with services grouped by region: counts and measures, linkage,
 * remeshing and offsetting, transformation and registration, export and extraction, slicing,
 * editing and repair, textures, and display tables. A second interface gathers creation, import,
 * fusion and Boolean operations that take or return lists of meshes. Two enums supply contour
 * extraction flags and triangle region selection modes. Long operations accept a ProgressDelegate,
 * often optional, and several return error text through an out string.
 */
using System;
using System.Collections.Generic;
using ZalviRio.PolyLine;
using ZalviRio.Cloud;
using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.Point;
using Microsoft.Win32.SafeHandles;

namespace ZalviRio.Mesh
{
    /// <summary>
    /// An interface to manipulate polyhedrons (meshes).
    /// </summary>
    public interface IMGPolyhedron : IMGComp, IWrapper, IDisposable
    {
        #region Vertices and triangles basic services
        /// <summary>
        /// Counts are uint, so an empty mesh reports 0 and never a negative number.
        /// </summary>
        uint GetVertexNumber();
        uint GetTriangleNumber();

        /// <summary>
        /// The two corners come back through ref arguments. The optional IMMatrix3x4 iMat defaults
        /// to null.
        /// </summary>
        int GetBoundingBox(ref ZalviRio.Point.MGPointT<double> oLowerPoint, ref ZalviRio.Point.MGPointT<double> oUpperPoint, IMMatrix3x4 iMat = null);

        double GetMaxDimension();

        /// <summary>
        /// OnlyIfClosed defaults to true. IsClosed reports closure separately as an int.
        /// </summary>
        double GetVolume(ZalviRio.Point.MGPointT<double>? Centroid = null, bool OnlyIfClosed = true);
        double GetSurface(ZalviRio.Point.MGPointT<double>? Centroid = null);

        /// <summary>
        /// Besides the returned point, the method takes an optional MTokenParam&lt;double&gt;
        /// holder that defaults to null.
        /// </summary>
        ZalviRio.Point.MGPointT<double> GetCentroid(MTokenParam<double> oSurface = null);
        int IsClosed();

        /// <summary>
        /// The range comes back through ref ValMin and ValMax. SetGradientRange takes the same two
        /// values as plain floats.
        /// </summary>
        int GetGradientRange(ref float ValMin, ref float ValMax, int Update = 0);

        /// <summary>
        /// Through an IMGPolyhedron reference, GetType() resolves to this int-returning member and
        /// hides object.GetType(). Casting to object gives the runtime Type instead. SetType is the
        /// counterpart.
        /// </summary>
        int GetType();
        double GetSignature();

        /// <summary>
        /// isForceUpdate defaults to false.
        /// </summary>
        int GetNumberOfPieces(bool isForceUpdate = false);

        /// <summary>
        /// iTakeIntoAccountFreeEdges defaults to false.
        /// </summary>
        double AverageEdgeLength(bool iTakeIntoAccountFreeEdges = false);

        MGVectorT<double> GetAverageNormal();

        /// <summary>
        /// Determines if the double precision flag must be set for storage in mediumbore datafile
        /// to retains the precision.
        /// </summary>
        /// <returns> enum which tells if using double or single precision don't impact the precision
        /// (re 001.000000) or not (re 001.000001) </returns>
        short DetectDoublePrecision(bool isCallFlatTriangleRepair = true);

        /// <summary>
        /// The default VectorBitMask 7 is binary 111, with the three low bits set.
        /// </summary>
        void Invert(short VectorBitMask = 7);
        void Clear();

        /// <summary>
        /// One overload merges a list of meshes and the other a single mesh. Both take OptOrient,
        /// default 0, and an optional progress delegate.
        /// </summary>
        void AddCompound(IList<IMGPolyhedron> TablePoly, int OptOrient = 0, ProgressDelegate ProgressBar = null);
        void AddCompound(IMGPolyhedron Mesh, int OptOrient = 0, ProgressDelegate ProgressBar = null);

        void NormalCompressedUpdate(int Option = 0);
        uint UpdateTriUsing(short iOption);

        void SetAttribFreeEdge();
        int SetGradientRange(float ValMin, float ValMax);
        void SetType(int Type);
        #endregion

        #region Compute the polyhedron structure (links)
        /// <summary>
        /// Computes the topology/linkage between mesh vertices and triangle sides to find neighborhoods.
        /// </summary>
        /// <param name="Create"> Boolean "true" if linkage is to be computed </param>
        void OptimStruct(int Create);

        /// <summary>
        /// Returns a bool validity result for the linkage that OptimStruct builds.
        /// </summary>
        bool OptimStructIsValid(ProgressDelegate iTherm = null);
        #endregion

        #region Smoothing, offsetting and remeshing surface services
        /// <summary>
        /// MaxCosAngle is the only optional parameter. Its default -1 is the lowest cosine value,
        /// the cosine of 180 degrees. The cloud and progress delegate must be passed explicitly.
        /// </summary>
        IMGPolyhedron RemeshRefineDev(float Deviation, float SizeMin, int MaxiTriNumber, short OptionMask, short Reorg, IMGCloud TheCloud, ProgressDelegate ProgressBar, float DistanceWrongPoints, double MaxCosAngle = -1);
        /// <summary>
        /// Takes a border multiline and a distance, and returns an int.
        /// </summary>
        int DeleteTrianglesOnBorder(IMGMultiLine iBorder, float iDist);

        /// <summary>
        /// The angle threshold is named in degrees. The other inputs are a reference direction and
        /// position.
        /// </summary>
        int FilterTriangles(double iEdgelengthMax, MGVectorT<double> iRefDirection, MGPointT<double> iRefPosition, double iAngleInDegTreshold, int iOption);

        void SubdivisPoly(float SizeMax, int SplitFree, float LimitCos, ProgressDelegate ProgressBar);

        /// <summary>
        /// Returns the pieces as a new list of meshes.
        /// </summary>
        IList<IMGPolyhedron> Explode();

        /// <summary>
        /// Both offset variants return short and accept an optional progress delegate.
        /// OffsetConstrained also takes a second mesh.
        /// </summary>
        short OffsetProgressive(double iOffsetOuter, double iOffsetInner, double iMinDistance, double iMaxDistance, ProgressDelegate iTherm = null);
        short OffsetConstrained(IMGPolyhedron iRepulsivePoly, bool iMoveContour, double iSecurityDistance, ProgressDelegate iTherm = null);

        #endregion

        #region Geometric transformation of polyhedron (transformation matrix, registration)
        /// <summary>
        /// Defaults: iOffset 0, iDist -1, iBorderDist -1, and both bool options false. The
        /// reference mesh and progress delegate are required.
        /// </summary>
        bool AdjustOnMesh(IMGPolyhedron iRefMesh, ProgressDelegate Thermo, bool iFixVtxOnBorder = false,
                          double iOffset = 0, double iDist = -1, bool iAddPoints = false, double iBorderDist = -1);

        /// <summary>
        /// Takes a plane point and vector, and returns an int.
        /// </summary>
        int StretchFromPlane(MGPointT<double> PtPlan, MGVectorT<double> Vect, int Option);

        /// <summary>
        /// Fixed points are passed by ref, so callers supply assigned variables that the method may
        /// overwrite. Mobile points are passed by value.
        /// </summary>
        int Register(ref MGPointT<double> Fixed_P1, ref MGPointT<double> Fixed_P2, ref MGPointT<double> Fixed_P3,
                     MGPointT<double> Mobile_P1, MGPointT<double> Mobile_P2, MGPointT<double> Mobile_P3);

        /// <summary>
        /// The twelve doubles follow the IMMatrix3x4 layout. Coef00 to Coef22 index a 3x3 block by
        /// row and column, and Trans0 to Trans2 give the translation.
        /// </summary>
        int Register(double Coef00, double Coef01, double Coef02,
                     double Coef10, double Coef11, double Coef12,
                     double Coef20, double Coef21, double Coef22,
                     double Trans0, double Trans1, double Trans2);

        /// <summary>
        /// Translate takes only a vector. Transform applies a whole IMMatrix3x4.
        /// </summary>
        void Translate(MGVectorT<double> VectorToAdd);
        void Transform(IMMatrix3x4 MatToMult);
        #endregion

        #region Polyhedral mesh save/create/compute/extract services
        /// <summary>
        /// Each exporter takes an output filename and returns an int.
        /// </summary>
        int SaveVerticesAsc(string OutputFilename, ProgressDelegate TheThermo);
        int SaveStl(string OutputFilename, ProgressDelegate TheThermo);
        /// <summary>
        /// SaveStlBin takes isEncrypted, default false. SavePbi's progress delegate is optional,
        /// while SaveMsh also takes an int Append.
        /// </summary>
        int SaveStlBin(string OutputFilename, ProgressDelegate TheThermo, bool isEncrypted = false);
        int SavePoly(string OutputFilename, ProgressDelegate TheThermo);
        int SaveBinaryPly(string OutputFilename, ProgressDelegate TheThermo);
        int SaveAsciiPly(string OutputFilename, ProgressDelegate TheThermo);
        int SavePbi(string OutputFilename, ProgressDelegate TheThermo = null);
        int SaveStep(string OutputFilename, ProgressDelegate TheThermo);
        int SaveMsh(string OutputFilename, int Append, ProgressDelegate TheThermo);

        /// <summary>
        /// The best direction comes back through ref oBestDir, and the bool return reports the
        /// outcome. iInitialDir is optional.
        /// </summary>
        bool MinimizeUnderCut(ref MGVectorT<double> oBestDir, ProgressDelegate TheThermo = null, MGVectorT<double>? iInitialDir = null);
        /// <summary>
        /// iMaxCosVal defaults to -2.0, below any cosine value. iOption defaults to 5. The two
        /// optional output clouds default to null.
        /// </summary>
        IMGPolyhedron CompareInspectWithCloud(IMGCloud ipCloudForInspection, float iDistMax, int iProjMask = 0, 
                                              ProgressDelegate ipTheThermo = null, IMGCloud opRefCloud = null, IMGCloud opDepCloud = null, int iOption = 5,
                                              MGVectorT<double>? ipDirection = null, double iMaxCosVal = -2.0);

        /// <summary>
        /// Results are appended to the two caller-supplied lists, one for ridge lines and one for
        /// ravine lines.
        /// </summary>
        int ExtractFeatureLines(IList<IMGMultiLine> oRidgeLines, IList<IMGMultiLine> oRavineLines,
                                double iSmoothingIntensity = 0, ProgressDelegate iProgressBar = null);

        /// <summary>
        /// Centre, radius and normal come back through ref arguments. The out MessageError is
        /// always assigned when the method returns, as C# requires.
        /// </summary>
        int CircleExtract(MGPointT<double> PtClicked, ref MGPointT<double> CircleCenter, ref double CircleRadius, ref MGVectorT<double> CircleNormal, out string MessageError);
        /// <summary>
        /// Intersection points are written into the array the caller allocates, so its length is
        /// set by the caller.
        /// </summary>
        int IntersectionWithInfLine(MGPointT<double> _iPoint, MGVectorT<double> _iVect, MGPointT<double>[] _oIntersPoint);

        /// <summary>
        /// iProjDir is nullable but has no default. iMaxCosVal defaults to 0, the cosine of 90
        /// degrees. The projected point comes back through ref oPointResult.
        /// </summary>
        short GetProjPoint(MGPointT<double> iPointToProject, MGVectorT<double>? iProjDir, ref MGPointT<double> oPointResult, out string oExceptionMessage,
                           short iBitMask = 0, MGPointT<double>? iPreviousPoint = null, MGVectorT<double>? iPointScanDir = null, double iMaxCosVal = 0);

        /// <summary>
        /// Points are added to CloudToFill. iNbMaxPt defaults to 0 and iOptionMask to 0.
        /// </summary>
        void Sample(float SamplingDistance, IMGCloud CloudToFill, int iOptionMask = 0, uint iNbMaxPt = 0, ProgressDelegate ipThermo = null);

        #endregion

        #region Polyhedral mesh slicing tools services
        /// <summary>
        /// Defaults to MContourExtractionOptions.NoOptions.
        /// </summary>
        IList<IMGMultiLine> ContourPolyhedron(MContourExtractionOptions iOptions = MContourExtractionOptions.NoOptions);
        /// <summary>
        /// Also returns an error text through out ExceptionMessage.
        /// </summary>
        IList<IMGMultiLine> ContourView(MGVectorT<double> ViewDirection, float DraftAngle, int MinClosedLine, int MinUnclosedLine, int ResultType, ProgressDelegate TheThermo, out string ExceptionMessage);
        /// <summary>
        /// Plane count and spacing are separate parameters, as are the minimum counts for closed
        /// and unclosed lines.
        /// </summary>
        IList<IMGMultiLine> SectionPlane(MGVectorT<double> NormalVectorOfThePlanes, MGPointT<double> PointOnTheFirstPlane, int NumberOfParallelPlanes, double DistanceBeetweenParallelPlanes, int MinClosedLine, int MinUnclosedLine,
                                         int ChainLine, float OffsetDist, ProgressDelegate TheThermo, double AbsoluteAcuracy);
        /// <summary>
        /// Takes a list of centre lines and a reference point.
        /// </summary>
        IList<IMGMultiLine> SectionPipe(IList<IMGMultiLine> CenterLines, MGPointT<double> iReferencePoint, int MinClosedLine, int MinUnclosedLine,
                                        int ChainLine, ProgressDelegate TheThermo);
        /// <summary>
        /// Takes two axis points, a point on the first cylinder, and the cylinder count and
        /// spacing.
        /// </summary>
        IList<IMGMultiLine> SectionCylindric(MGPointT<double> FirstPointOnAxis, MGPointT<double> SecondPointOnAxis, MGPointT<double> PointOnTheFirstCylinder,
                                             int NumberOfCylinders, double DistanceBeetweenCylinders, int MinClosedLine, int MinUnclosedLine,
                                             int ChainLine, float OffsetDist, ProgressDelegate TheThermo, double AbsoluteAcuracy);
        /// <summary>
        /// Unlike SectionPlane, PointOnTheFirstPlane is nullable here. The maximum angle is named
        /// in radians.
        /// </summary>
        IList<IMGMultiLine> SectionRadial(MGPointT<double> FirstPointOnAxis, MGPointT<double> SecondPointOnAxis, MGPointT<double>? PointOnTheFirstPlane, int NumberOfSections,
                                         double MaxAngleInRadian, int MinClosedLine, int MinUnclosedLine,
                                         int ChainLine, float OffsetDist, ProgressDelegate TheThermo, double AbsoluteAcuracy);

        /// <summary>
        /// PointOnTheFirstPlane is nullable here as well, with no default.
        /// </summary>
        IList<IMGMultiLine> QuadRadialMesh(MGPointT<double> FirstPointOnAxis, MGPointT<double> SecondPointOnAxis, MGPointT<double>? PointOnTheFirstPlane, 
                                           int NbMeridian, float MinDist, float MaxDist, ProgressDelegate TheThermo);
        #endregion

        #region Miscelaneous mesh editing services
        /// <summary>
        /// Defaults: iNbTriMax -1, and iRefine and OriginalMesh null. iSmoothingIntensity is a
        /// ushort, so it cannot be negative.
        /// </summary>
        short Smoothing(ushort iSmoothingIntensity, short iOptionMask, float iMaxiDist, short iLevelNeighbor, float iMinSin,
                        ProgressDelegate iProgressBar = null, IMGPolyhedron OriginalMesh = null,
                        float[] iRefine = null, int iNbTriMax = -1);

        /// <summary>
        /// Error text comes back through out ExceptionMessage, and the int is returned alongside
        /// it.
        /// </summary>
        int Reduce(int TargetNbVertex, out string ExceptionMessage, double MinSin, ProgressDelegate TheThermo);

        /// <summary>
        /// Optional MTokenParam holders default to null. Those prefixed o are named as outputs and
        /// those prefixed i as inputs.
        /// </summary>
        int ReduceDeviation(float iDeviationError, uint iCriteria,
                            MTokenParam<float> oAverageDeviation = null, MTokenParam<float> oMaximumDeviation = null,
                            ProgressDelegate TheThermo = null,
                            MTokenParam<float> iDeviationOnSharpEdges = null, MTokenParam<float> iSharpEdgeAngleValue = null, MTokenParam<double> iMaxLengthOfEdge = null);

        /// <summary>
        /// Returns a mesh instead of being void. OptBitMask defaults to 0.
        /// </summary>
        IMGPolyhedron OffsetPoly(int Direct, double DistCoef, uint OptBitMask = 0, ProgressDelegate iProgressBar = null);

        /// <summary>
        /// WallThickness and TrLength default to -1 and NbVrtx to 999999. The overload below takes
        /// an IMGMultiLine and has only Tension as optional.
        /// </summary>
        int FillOrSmoothHoles(double WallThickness = -1.0f, float TrLength = -1.0f, uint NbVrtx = 999999,
                              byte Option = 0, ProgressDelegate TheThermo = null, float Tension = 0.0f);

        int FillOrSmoothHoles(double WallThickness, float TrLength, IMGMultiLine PointTable,
                              byte Option, ProgressDelegate TheThermo, float Tension = 0.0f);

        /// <summary>
        /// Direction is nullable but has no default, so callers pass null explicitly when they give
        /// no direction.
        /// </summary>
        void FillOrSmoothContour(IList<IMGMultiLine> ListOfContour, double WallThickness, float TrLength, uint Option, 
                                 MGVectorT<double>? Direction, ProgressDelegate TheThermo, float Tension = 0.0f);

        short ReplacePart(float Tension);

        /// <summary>
        /// One overload takes a list of lines and a ref reference point. The other takes three line
        /// lists.
        /// </summary>
        short RemeshSharpEdge(IList<IMGMultiLine> FictiveLines, ref MGPointT<double> iReferencePoint, ProgressDelegate TheThermo);
        short RemeshSharpEdge(IList<IMGMultiLine> iFictiveLines, IList<IMGMultiLine> iBorder1, IList<IMGMultiLine> iBorder2, ProgressDelegate TheThermo);

        /// <summary>
        /// MeshDir is optional and defaults to null.
        /// </summary>
        short Reorganise(uint MaxIter, uint LevelNeighbor, double MinSin, ProgressDelegate TheThermo = null, MGVectorT<double>? MeshDir = null);
        /// <summary>
        /// iTolDist and iOption are required, and the progress delegate is optional.
        /// </summary>
        short StitchOverlap(IMGPolyhedron iOverlapMesh, float iTolDist, short iOption, ProgressDelegate ProgressBar = null);

        /// <summary>
        /// Both parameters are optional. DetectDoublePrecision also exposes
        /// isCallFlatTriangleRepair, default true.
        /// </summary>
        int FlatTriangleRepair(float iAccuracy = 0.0f, bool isProcessOnlyFreeEdges = false);

        /// <summary>
        /// Returns a bool and takes a list of multilines and a threshold distance.
        /// </summary>
        bool CorrectVeryNear(IList<IMGMultiLine> SetOfMultilines, float iThresDist);
        void RemoveDuplicatedVertex();

        void RemoveInfCoordinate();

        /// <summary>
        /// Returns a uint count. The bool argument has no default.
        /// </summary>
        uint BadLinkRepair(bool IsRecreateLinkOnFreeEdges);

        /// <summary>
        /// The corrected vertex count comes back through ref NbCorVrtx. Propag defaults to -1, and
        /// LoopNumber, Intensity and Option default to 1.
        /// </summary>
        int SuppressSpikeVertices(ref int NbCorVrtx, int LoopNumber = 1, int Propag = -1, int Intensity = 1, int Option = 1, ProgressDelegate TheThermo = null);
        #endregion

        #region Polyhedral mesh texture and texture map services
        /// <summary>
        /// Counts are uint. Static textures and texture maps have separate counters and separate
        /// Has* checks.
        /// </summary>
        void ClearTextures();
        uint GetNumberOfTextures();
        uint GetNumberOfStaticTextures();
        uint GetNumberOfTextureMaps();

        bool HasStaticTextures();
        bool HasTextureMaps();
        bool HasProjectedTextures();

        void TextureMove(float xMove, float yMove);
        /// <summary>
        /// iForce defaults to true. TextureNumberUpdate takes an old number and a new one.
        /// </summary>
        void TextureNumberSet(ushort iTexNum, bool iForce = true);
        void TextureNumberUpdate(ushort oldTexNum, ushort newTexNum);
        /// <summary>
        /// Takes an int option mask and a required progress delegate.
        /// </summary>
        int TextureMapping(int iOptionMask, ProgressDelegate iProgress);
        #endregion

        #region Memory structures and OpenGL display services
        uint GetSplitEDataPartNumber();

        uint GetSplitEDataColorTypes();

        /// <summary>
        /// Data types are reported through two ref ints, one for vertices and one for indices.
        /// </summary>
        int GetDisplayDataType(ref int DataTypeForVertices, ref int DataTypeForIndices);

        /// <summary>
        /// The caller allocates the arrays and the method fills them in place. This overload fills
        /// a double[] vertex array and the next a float[] one. GradientTable is optional.
        /// </summary>
        void GetDisplayTables(double[] VertexTable, float[] NormalTable, uint[] IndexTable, float[] GradientTable = null,
                              ProgressDelegate TheThermo = null);

        void GetDisplayTables(float[] VertexTable, float[] NormalTable, uint[] IndexTable, float[] GradientTable = null,
                              ProgressDelegate TheThermo = null);
        #endregion
    }

    /// <summary>
    /// Static method of interface IMGPolyhedron.
    /// </summary>
    public interface IMGPolyhedronStatic
    {
        #region Creating services for IMGPolyhedron
        /// <summary>
        /// Vertex and triangle counts are passed separately from their arrays. The result is a list
        /// of meshes.
        /// </summary>
        IList<IMGPolyhedron> CreateMesh(MGPointT<double>[] iListOfPoints, uint iNbOfVertices, uint[] iListOfTriangles, uint iNbOfTriangles, uint iOptionMask = 0, ProgressDelegate iThermo = null);
        #endregion
        
        #region IMGPolyhedron basic operations
        /// <summary>
        /// Both arguments are named as input and output.
        /// </summary>
        void Swap(IMGPolyhedron ioPoly1, IMGPolyhedron ioPoly2);
        #endregion

        #region Polyhedral mesh save/create/compute/extract services
        /// <summary>
        /// Returns a single mesh. iOption defaults to 0.
        /// </summary>
        IMGPolyhedron Direct3DMesh(IMGCloud CloudOfPoints, float DeviationError, float EqualityAccuracy, float MiniAverageDist, int OptionHole, float SizeTriHole, ProgressDelegate TheThermo, int iOption = 0);
        /// <summary>
        /// Error text comes back through out ExceptionMessage. iOptionMask defaults to 1 and
        /// LimitCos to 0, the cosine of 90 degrees.
        /// </summary>
        IList<IMGPolyhedron> MeshContour(IMGCloud CloudOfPoints, MGVectorT<double>? MeshDir, IMGPolyhedron PolyToUpgrade, IList<IMGMultiLine> SetOfMultilines, float Tolerance, short iIntersection, short iZoneType, ProgressDelegate TheThermo, out string ExceptionMessage, short iOptionMask = 1, float LimitCos = 0.0f);

        IMGPolyhedron MeshIn2DWithDirection(IMGCloud iCloudOfPoints, MGVectorT<double> iDirection, float iTolerance, ProgressDelegate iTheThermo, int iOption = 0);
        /// <summary>
        /// Fills the caller's oMesh and returns a bool. iPoints is optional.
        /// </summary>
        bool MeshOverContour(IMGPolyhedron oMesh, MGVectorT<double> iDir, IMGMultiLine iLine, IMGCloud iPoints = null);

        /// <summary>
        /// Returns an int and fills PolyToUpgrade, with error text in out ExceptionMessage.
        /// </summary>
        int Tolerance3DMesh(IMGCloud Cloud, float Deviation, float DistanceWrongPoints, float SizeTriMax, short Reorg,
                             short Extension, short NoiseReduct, short Zero, ushort ExpertValue, IMGPolyhedron PolyToUpgrade,
                             ProgressDelegate TheThermo, out String ExceptionMessage);
        #endregion

        #region Polyhedral mesh generating, fusitioning operations
        /// <summary>
        /// Reports a log filename through out, a counter through ref ErrorCounter, and error text
        /// through out ExceptionMessage. AccuracyBorders defaults to 0.
        /// </summary>
        IList<IMGPolyhedron> Fusion(IList<IMGPolyhedron> PolyTable, int OptionFusion,
                                    out string ErrorLogFileName, ref int ErrorCounter, ProgressDelegate TheThermo, out string ExceptionMessage,
                                    float AccuracyPoint, float AccuracyBorders = 0);
        #endregion

        #region Polyhedral mesh import services (Read)
        /// <summary>
        /// Returns a single mesh. The optional MTokenParam&lt;uint&gt; ReturnMask defaults to null.
        /// </summary>
        IMGPolyhedron ReadPBI(string PBIFileName, ProgressDelegate TheThermo = null, MTokenParam<uint> ReturnMask = null);
        /// <summary>
        /// Both readers return lists of meshes. ReadObj also takes a log filename and a ref error
        /// counter.
        /// </summary>
        IList<IMGPolyhedron> ReadVrml(string VrmlFileName, ProgressDelegate TheThermo = null);
        IList<IMGPolyhedron> ReadObj(string FileName, string ErrorLogFileName, ref int ErrorCounter, ProgressDelegate TheThermo, float Accuracy = 0);

        /// <summary>
        /// Format is a uint selector. iCheckTriangleOrientation defaults to true.
        /// </summary>
        IList<IMGPolyhedron> ReadExplodedPoly(string FileName, string ErrorLogFileName, ref int ErrorCounter, ProgressDelegate TheThermo, uint Format, float Accuracy = 0, bool iCheckTriangleOrientation = true);

        /// <summary>
        /// The double and float overloads differ only in the VertexTable element type. Both append
        /// to oPolyTable and count errors through ref ErrorOccured.
        /// </summary>
        void ReadGlPoly(IList<IMGPolyhedron> oPolyTable, double[] VertexTable, int NumberOfVertices, uint[] IndexTable, int NumberOfTriangles,
                        float[] TextureTable, int NumberOfTexCoords, bool FirstIndex, string ErrorLogFileName, ref int ErrorOccured,
                        ProgressDelegate TheThermo, float Accuracy = 0);
        void ReadGlPoly(IList<IMGPolyhedron> oPolyTable, float[] VertexTable, int NumberOfVertices, uint[] IndexTable, int NumberOfTriangles,
                        float[] TextureTable, int NumberOfTexCoords, bool FirstIndex, string ErrorLogFileName, ref int ErrorOccured,
                        ProgressDelegate TheThermo, float Accuracy = 0);
        #endregion

        #region Boolean operations
        /// <summary>
        /// Returns the intersection as a list of multilines.
        /// </summary>
        IList<IMGMultiLine> Intersect(IMGPolyhedron Poly0, IMGPolyhedron Poly1, uint Option, ProgressDelegate ProgressBar);
        /// <summary>
        /// The two volumes come back through ref arguments and error text through out. iProjDir is
        /// optional and isAutoDirNeeded defaults to false.
        /// </summary>
        int Cubature(IMGPolyhedron iPoly0, IMGPolyhedron iPoly1, ref double oVolumeSide0, ref double oVolumeSide1, ProgressDelegate TheThermo, out string oExceptionMessage, MGVectorT<double>? iProjDir = null, bool isAutoDirNeeded = false);

        /// <summary>
        /// Each Boolean operation takes two meshes and returns a list of meshes.
        /// </summary>
        IList<IMGPolyhedron> BooleanCutIn(IMGPolyhedron Poly0, IMGPolyhedron Poly1, ProgressDelegate ProgressBar);
        IList<IMGPolyhedron> BooleanCutOut(IMGPolyhedron Poly0, IMGPolyhedron Poly1, ProgressDelegate ProgressBar);
        /// <summary>
        /// BitMaskOption defaults to 0.
        /// </summary>
        IList<IMGPolyhedron> BooleanOperation(IMGPolyhedron Poly0, IMGPolyhedron Poly1, ProgressDelegate ProgressBar, int BitMaskOption = 0);
        IList<IMGPolyhedron> BooleanAdd(IMGPolyhedron Poly0, IMGPolyhedron Poly1, ProgressDelegate ProgressBar);
        IList<IMGPolyhedron> BooleanSub(IMGPolyhedron Poly0, IMGPolyhedron Poly1, ProgressDelegate ProgressBar);
        #endregion
    }

    /// <summary>
    /// Contouring slicing options for IMGPolyhedron.ContourPolyhedron.
    /// </summary>
    public enum MContourExtractionOptions
    {
	    /// <summary>
	    /// Values are 0 or powers of two, so they combine with |, for example 1 | 2 = 3. The enum
	    /// lacks [Flags], so ToString on 3 prints "3" rather than member names.
	    /// </summary>
	    NoOptions                     = 0, // Use the default extraction
	    SeparateAutocrossingContour   = 1, // Auto crossing contour will be kept and not merged
	    MergeToGetLongestExternalContour = 2, // The longest external contours are extracted
	    /// <summary>
	    /// Takes the next free bit, 4.
	    /// </summary>
	    FullyCovered = 4,
    };

    /// <summary>
    /// An enumeration of region selection modes.
    /// </summary>
    public enum MSelTriBoxEnum
    {
        /// <summary>
        /// Selects triangles entirely INSIDE the specified region.
        /// </summary>
	    SELECT_STRICLTY_INSIDE	= 0x0001, 
        /// <summary>
        /// Selects triangles CROSSING the border of the specified region.
        /// </summary>
	    SELECT_ONLY_CROSSING	= 0x0002,
        /// <summary>
        /// Selects as well, triangles entirely INSIDE while crossing those crossing the borders.
        /// </summary>
        SELECT_CROSSING_AND_INSIDE = 0x0003    	
    };
}
