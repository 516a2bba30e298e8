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
    public unsafe partial class MMatrix3x3Static
    {
        public virtual void ProductMatrixPoint(IMMatrix3x3 Mat, ZalviRio.Point.MGPointT<double> Point, ref ZalviRio.Point.MGPointT<double> Result)
        {
            throw new NotSupportedException("IMMatrix3x3Static.ProductMatrixPoint is not wrapped in this build.");
        }

        public virtual void ProductMatrixVector(IMMatrix3x3 Mat, MGVectorT<double> Vector, ref MGVectorT<double> Result)
        {
            throw new NotSupportedException("IMMatrix3x3Static.ProductMatrixVector is not wrapped in this build.");
        }

        public virtual int Solve3Equations(IMMatrix3x3 Matrix, MGVectorT<double> Vector, ref MGVectorT<double> Solution)
        {
            throw new NotSupportedException("IMMatrix3x3Static.Solve3Equations is not wrapped in this build.");
        }
    }
}
