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
    public unsafe partial class MGCloudIterator
    {
        public virtual MGPointT<double> PointCoord()
        {
            Module1.IteratorPoint(getIterator(), out GPointDouble point);
            return new MGPointT<double>(point.x, point.y, point.z);
        }

        public virtual short GetEstimatedNormal(bool SmoothNormal, out MGVectorT<double> PseudoNormal)
        {
            throw new NotSupportedException("IMGCloudIterator.GetEstimatedNormal is not wrapped in this build.");
        }

        public virtual bool IsValid()
        {
            throw new NotSupportedException("IMGCloudIterator.IsValid is not wrapped in this build.");
        }

        public virtual bool GetScanningDirection(out MGVectorT<double> oVector)
        {
            oVector = default;
            Module1.KernelCall("IMGCloudIterator.GetScanningDirection");
            return default;
        }

        public virtual bool GetPatchOrientation(out MGVectorT<double> oVector)
        {
            throw new NotSupportedException("IMGCloudIterator.GetPatchOrientation is not wrapped in this build.");
        }

        public virtual bool GetStripeOrientation(out MGVectorT<double> oVector)
        {
            throw new NotSupportedException("IMGCloudIterator.GetStripeOrientation is not wrapped in this build.");
        }
    }
}
