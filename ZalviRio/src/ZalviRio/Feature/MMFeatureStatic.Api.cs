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
    public unsafe partial class MMFeatureStatic
    {
        public virtual int SaveBFC(string iFilePath, IList<IMMFeature> iDataToSave, ProgressDelegate TheThermo = null)
        {
            throw new NotSupportedException("IMMFeatureStatic.SaveBFC is not wrapped in this build.");
        }

        public virtual int LoadBFC(string iFilePath, IList<IMMFeature> oDataToSave, ProgressDelegate TheThermo = null)
        {
            throw new NotSupportedException("IMMFeatureStatic.LoadBFC is not wrapped in this build.");
        }
    }
}
