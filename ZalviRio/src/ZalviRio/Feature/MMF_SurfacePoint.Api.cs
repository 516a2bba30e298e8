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

namespace ZalviRio.Feature
{
    public unsafe partial class MMF_SurfacePoint
    {
        public virtual void Reset(bool FullDelete = true)
        {
            Module1.KernelCall("IMMF_SurfacePoint.Reset");
        }

        public virtual int UpdateMeasuredFeature(IMGCloud OtherPoints = null, ProgressDelegate _iProgressBar = null)
        {
            throw new NotSupportedException("IMMF_SurfacePoint.UpdateMeasuredFeature is not wrapped in this build.");
        }

        public virtual int UpdateNominalFeature()
        {
            throw new NotSupportedException("IMMF_SurfacePoint.UpdateNominalFeature is not wrapped in this build.");
        }

        public virtual int ExtractCloud()
        {
            throw new NotSupportedException("IMMF_SurfacePoint.ExtractCloud is not wrapped in this build.");
        }

        public virtual void ExtractCloud_AA(IMInputParameter iInputParameters, IMOutputInformation ioOuputInformations, MGPointT<double> iSphereCenter)
        {
            throw new NotSupportedException("IMMF_SurfacePoint.ExtractCloud_AA is not wrapped in this build.");
        }
    }
}
