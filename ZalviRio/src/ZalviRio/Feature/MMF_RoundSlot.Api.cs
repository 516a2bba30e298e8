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
    public unsafe partial class MMF_RoundSlot
    {
        public virtual void Reset(bool FullDelete = true)
        {
            Module1.KernelCall("IMMF_RoundSlot.Reset");
        }

        public virtual int UpdateMeasuredFeature(IMGCloud OtherPoints = null, ProgressDelegate _iProgressBar = null)
        {
            throw new NotSupportedException("IMMF_RoundSlot.UpdateMeasuredFeature is not wrapped in this build.");
        }

        public virtual int UpdateNominalFeature()
        {
            throw new NotSupportedException("IMMF_RoundSlot.UpdateNominalFeature is not wrapped in this build.");
        }

        public virtual int ExtractCloud()
        {
            throw new NotSupportedException("IMMF_RoundSlot.ExtractCloud is not wrapped in this build.");
        }

        public virtual int LaunchVWProcessing(IMInputParameter iInputParameters, IMOutputInformation oOutputInfo)
        {
            throw new NotSupportedException("IMMF_RoundSlot.LaunchVWProcessing is not wrapped in this build.");
        }
    }
}
