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
    public unsafe partial class MGPolyhedronStatic
    {
        /// <summary>
        /// Every argument is ignored, including the vertex and triangle arrays and their counts.
        /// After Module1.KernelCall with the interface-qualified name, the method returns a new
        /// empty list. Callers get zero meshes but never null, and each call gets its own list, so
        /// adding to it affects no other caller.
        /// </summary>
        public virtual IList<IMGPolyhedron> CreateMesh(MGPointT<double>[] iListOfPoints, uint iNbOfVertices, uint[] iListOfTriangles, uint iNbOfTriangles, uint iOptionMask = 0, ProgressDelegate iThermo = null)
        {
            Module1.KernelCall("IMGPolyhedronStatic.CreateMesh");
            return new List<IMGPolyhedron>();
        }

        /// <summary>
        /// Returns default, which is null for the interface type IMGPolyhedron, so a caller that
        /// dereferences the result without a null check fails. The cloud and tolerances are not
        /// read, and TheThermo is never called, so no progress is reported.
        /// </summary>
        public virtual IMGPolyhedron Direct3DMesh(IMGCloud CloudOfPoints, float DeviationError, float EqualityAccuracy, float MiniAverageDist, int OptionHole, float SizeTriHole, ProgressDelegate TheThermo, int iOption = 0)
        {
            Module1.KernelCall("IMGPolyhedronStatic.Direct3DMesh");
            return default;
        }

        public virtual IList<IMGPolyhedron> MeshContour(IMGCloud CloudOfPoints, MGVectorT<double>? MeshDir, IMGPolyhedron PolyToUpgrade, IList<IMGMultiLine> SetOfMultilines, float Tolerance, short iIntersection, short iZoneType, ProgressDelegate TheThermo, out string ExceptionMessage, short iOptionMask = 1, float LimitCos = 0.0f)
        {
            // The exception leaves the method before ExceptionMessage is assigned, so callers must
            // catch NotSupportedException rather than inspect the message.
            throw new NotSupportedException("IMGPolyhedronStatic.MeshContour is not wrapped in this build.");
        }

        /// <summary>
        /// This ends the same way as Direct3DMesh: after the kernel call, null comes back whatever
        /// the direction, tolerance or option.
        /// </summary>
        public virtual IMGPolyhedron MeshIn2DWithDirection(IMGCloud iCloudOfPoints, MGVectorT<double> iDirection, float iTolerance, ProgressDelegate iTheThermo, int iOption = 0)
        {
            Module1.KernelCall("IMGPolyhedronStatic.MeshIn2DWithDirection");
            return default;
        }

        /// <summary>
        /// Throws before oMesh is read, so the mesh passed in is left as it was and no bool result
        /// is produced.
        /// </summary>
        public virtual bool MeshOverContour(IMGPolyhedron oMesh, MGVectorT<double> iDir, IMGMultiLine iLine, IMGCloud iPoints = null)
        {
            throw new NotSupportedException("IMGPolyhedronStatic.MeshOverContour is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before PolyToUpgrade or ExceptionMessage is touched, so a mesh passed in for
        /// upgrading reaches the caller again unchanged.
        /// </summary>
        public virtual int Tolerance3DMesh(IMGCloud Cloud, float Deviation, float DistanceWrongPoints, float SizeTriMax, short Reorg, short Extension, short NoiseReduct, short Zero, ushort ExpertValue, IMGPolyhedron PolyToUpgrade, ProgressDelegate TheThermo, out String ExceptionMessage)
        {
            throw new NotSupportedException("IMGPolyhedronStatic.Tolerance3DMesh is not wrapped in this build.");
        }

        /// <summary>
        /// ErrorCounter is passed by reference, but the throw comes first, so it keeps exactly the
        /// value the caller passed in, and ErrorLogFileName and ExceptionMessage are never set.
        /// </summary>
        public virtual IList<IMGPolyhedron> Fusion(IList<IMGPolyhedron> PolyTable, int OptionFusion, out string ErrorLogFileName, ref int ErrorCounter, ProgressDelegate TheThermo, out string ExceptionMessage, float AccuracyPoint, float AccuracyBorders = 0)
        {
            throw new NotSupportedException("IMGPolyhedronStatic.Fusion is not wrapped in this build.");
        }

        /// <summary>
        /// No file is opened and PBIFileName is not checked: the throw happens for any name,
        /// including null or a missing path, and ReturnMask is left untouched.
        /// </summary>
        public virtual IMGPolyhedron ReadPBI(string PBIFileName, ProgressDelegate TheThermo = null, MTokenParam<uint> ReturnMask = null)
        {
            throw new NotSupportedException("IMGPolyhedronStatic.ReadPBI is not wrapped in this build.");
        }

        public virtual IList<IMGPolyhedron> ReadVrml(string VrmlFileName, ProgressDelegate TheThermo = null)
        {
            throw new NotSupportedException("IMGPolyhedronStatic.ReadVrml is not wrapped in this build.");
        }

        public virtual IList<IMGPolyhedron> ReadObj(string FileName, string ErrorLogFileName, ref int ErrorCounter, ProgressDelegate TheThermo, float Accuracy = 0)
        {
            throw new NotSupportedException("IMGPolyhedronStatic.ReadObj is not wrapped in this build.");
        }

        public virtual IList<IMGPolyhedron> ReadExplodedPoly(string FileName, string ErrorLogFileName, ref int ErrorCounter, ProgressDelegate TheThermo, uint Format, float Accuracy = 0, bool iCheckTriangleOrientation = true)
        {
            throw new NotSupportedException("IMGPolyhedronStatic.ReadExplodedPoly is not wrapped in this build.");
        }

        /// <summary>
        /// This double[] overload and the float[] overload below differ only in vertex precision.
        /// Both throw before touching oPolyTable, so the caller's list keeps its previous contents
        /// and ErrorOccured keeps its value.
        /// </summary>
        public virtual void ReadGlPoly(IList<IMGPolyhedron> oPolyTable, double[] VertexTable, int NumberOfVertices, uint[] IndexTable, int NumberOfTriangles, float[] TextureTable, int NumberOfTexCoords, bool FirstIndex, string ErrorLogFileName, ref int ErrorOccured, ProgressDelegate TheThermo, float Accuracy = 0)
        {
            throw new NotSupportedException("IMGPolyhedronStatic.ReadGlPoly is not wrapped in this build.");
        }

        public virtual void ReadGlPoly(IList<IMGPolyhedron> oPolyTable, float[] VertexTable, int NumberOfVertices, uint[] IndexTable, int NumberOfTriangles, float[] TextureTable, int NumberOfTexCoords, bool FirstIndex, string ErrorLogFileName, ref int ErrorOccured, ProgressDelegate TheThermo, float Accuracy = 0)
        {
            throw new NotSupportedException("IMGPolyhedronStatic.ReadGlPoly is not wrapped in this build.");
        }

        public virtual IList<IMGMultiLine> Intersect(IMGPolyhedron Poly0, IMGPolyhedron Poly1, uint Option, ProgressDelegate ProgressBar)
        {
            throw new NotSupportedException("IMGPolyhedronStatic.Intersect is not wrapped in this build.");
        }

        /// <summary>
        /// oVolumeSide0 and oVolumeSide1 are ref parameters that the method never writes, so after
        /// the exception they still hold whatever the caller stored. iProjDir and isAutoDirNeeded
        /// are not consulted.
        /// </summary>
        public virtual int Cubature(IMGPolyhedron iPoly0, IMGPolyhedron iPoly1, ref double oVolumeSide0, ref double oVolumeSide1, ProgressDelegate TheThermo, out string oExceptionMessage, MGVectorT<double>? iProjDir = null, bool isAutoDirNeeded = false)
        {
            throw new NotSupportedException("IMGPolyhedronStatic.Cubature is not wrapped in this build.");
        }

        public virtual IList<IMGPolyhedron> BooleanCutIn(IMGPolyhedron Poly0, IMGPolyhedron Poly1, ProgressDelegate ProgressBar)
        {
            throw new NotSupportedException("IMGPolyhedronStatic.BooleanCutIn is not wrapped in this build.");
        }

        public virtual IList<IMGPolyhedron> BooleanCutOut(IMGPolyhedron Poly0, IMGPolyhedron Poly1, ProgressDelegate ProgressBar)
        {
            throw new NotSupportedException("IMGPolyhedronStatic.BooleanCutOut is not wrapped in this build.");
        }

        /// <summary>
        /// Like BooleanCutIn, BooleanCutOut, BooleanAdd and BooleanSub, this throws for any pair of
        /// meshes and any BitMaskOption, so none of the boolean methods here yields a list.
        /// </summary>
        public virtual IList<IMGPolyhedron> BooleanOperation(IMGPolyhedron Poly0, IMGPolyhedron Poly1, ProgressDelegate ProgressBar, int BitMaskOption = 0)
        {
            throw new NotSupportedException("IMGPolyhedronStatic.BooleanOperation is not wrapped in this build.");
        }

        public virtual IList<IMGPolyhedron> BooleanAdd(IMGPolyhedron Poly0, IMGPolyhedron Poly1, ProgressDelegate ProgressBar)
        {
            throw new NotSupportedException("IMGPolyhedronStatic.BooleanAdd is not wrapped in this build.");
        }

        public virtual IList<IMGPolyhedron> BooleanSub(IMGPolyhedron Poly0, IMGPolyhedron Poly1, ProgressDelegate ProgressBar)
        {
            throw new NotSupportedException("IMGPolyhedronStatic.BooleanSub is not wrapped in this build.");
        }
    }
}
