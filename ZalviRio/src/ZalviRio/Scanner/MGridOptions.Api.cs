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

namespace ZalviRio.Scanner
{
    public unsafe partial class MGridOptions
    {
        public virtual void SetPrimaryOptions(double iMergeDist= 1.0,double iMaxAreaRatio= 10.0, int iSmoothing = 1, int iOverlapDistance = 1)
        {
            Module1.KernelCall("IMGridOptions.SetPrimaryOptions");
        }

        public virtual void SetHoleSize(double iHoleSize)
        {
            Module1.KernelCall("IMGridOptions.SetHoleSize");
        }

        public virtual void SetExtendBorder( int iNbCellExtend)
        {
            throw new NotSupportedException("IMGridOptions.SetExtendBorder is not wrapped in this build.");
        }

        public virtual unsafe void* get()
        {
            return GetNativePointer();
        }
    }
}
