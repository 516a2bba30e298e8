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

namespace ZalviRio.Math
{
    public unsafe partial class MMatrix3x4Static
    {
        public virtual void ProductMatrixPoint(IMMatrix3x4 iMat, ZalviRio.Point.MGPointT<double> iPoint, ref ZalviRio.Point.MGPointT<double> oResult)
        {
            throw new NotSupportedException("IMMatrix3x4Static.ProductMatrixPoint is not wrapped in this build.");
        }

        public virtual int BestFitCompute(IList<IMGComp> CompTable, IList<IMMatrix3x4> ResultMatrix, float ThresDist = 0.0f, float DeltaProbeRadius = 0, int BestFitType = 0, int Speed = 1, ProgressDelegate TheThermo = null, uint OptBitMask = 0x1, float[] FittingError = null, uint ConstraintBitMask = 0x3F, ZalviRio.Point.MGPointT<double>? FixedPoint = null, MGVectorT<double>? ConstraintAxis = null)
        {
            Module1.KernelCall("IMMatrix3x4Static.BestFitCompute");
            return Module1.KernelRefused;
        }
    }
}
