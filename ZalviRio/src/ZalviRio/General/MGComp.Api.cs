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

namespace ZalviRio.General
{
    public unsafe partial class MGComp
    {
        public virtual void Translate(ZalviRio.Math.MGVectorT<double> VectorToAdd)
        {
            throw new NotSupportedException("IMGComp.Translate is not wrapped in this build.");
        }

        public virtual void Transform(ZalviRio.Math.IMMatrix3x4 MatToMult)
        {
            Module1.KernelCall("IMGComp.Transform");
        }

        public virtual unsafe void* get()
        {
            return GetPointer();
        }
    }
}
