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
    public unsafe partial class MIGridTable
    {
        /// <summary>
        /// iStripe and iMaxGridAngle are ignored and the answer is always MG_STRIPE_INSERT_FAIL, so
        /// code that checks compatibility before AddStripe takes its failure branch every time.
        /// </summary>
        public virtual MGridStripeInsertion IsCompatible(IMStripeData iStripe, double iMaxGridAngle)
        {
            Module1.KernelCall("IMIGridTable.IsCompatible");
            return MGridStripeInsertion.MG_STRIPE_INSERT_FAIL;
        }

        /// <summary>
        /// Returns false, the bool default, and keeps no stripe, so GetNumberOfGrids below still
        /// reports 0 after any number of calls.
        /// </summary>
        public virtual bool AddStripe(IMStripeData iStripe)
        {
            Module1.KernelCall("IMIGridTable.AddStripe");
            return default;
        }

        public virtual uint GetNumberOfGrids()
        {
            Module1.KernelCall("IMIGridTable.GetNumberOfGrids");
            return default;
        }

        public virtual double GetGridSize()
        {
            throw new NotSupportedException("IMIGridTable.GetGridSize is not wrapped in this build.");
        }

        public virtual int GetSmoothingFactor()
        {
            throw new NotSupportedException("IMIGridTable.GetSmoothingFactor is not wrapped in this build.");
        }

        public virtual double GetMaxMergingDist()
        {
            throw new NotSupportedException("IMIGridTable.GetMaxMergingDist is not wrapped in this build.");
        }

        /// <summary>
        /// Only the kernel call runs: ioCloudToEvaluate, when given, is not modified, and ipThermo
        /// gets no progress calls.
        /// </summary>
        public virtual void ValidateCurrentGrid(IMGCloud ioCloudToEvaluate = null, ProgressDelegate ipThermo = null)
        {
            Module1.KernelCall("IMIGridTable.ValidateCurrentGrid");
        }

        public virtual void MergeCurrentGrid()
        {
            Module1.KernelCall("IMIGridTable.MergeCurrentGrid");
        }

        public virtual uint GetAllValidPolys(IList<IMGPolyhedron> oPolys,bool iAttachExtraDataOnVertices = false, ProgressDelegate ipThermo = null)
        {
            throw new NotSupportedException("IMIGridTable.GetAllValidPolys is not wrapped in this build.");
        }

        /// <summary>
        /// Returns 0 and adds nothing to oPolys, whether iOnlyChanged is true or false, so the
        /// caller's list keeps its previous contents.
        /// </summary>
        public virtual uint GetAllPolys(IList<IMGPolyhedron> oPolys,bool iOnlyChanged, bool iAttachExtraDataOnVertices = false, ProgressDelegate ipThermo = null)
        {
            Module1.KernelCall("IMIGridTable.GetAllPolys");
            return default;
        }

        /// <summary>
        /// Clouds follow the same pattern: 0 is returned and oClouds is not touched.
        /// </summary>
        public virtual uint GetAllValidClouds(IList<IMGCloud> oClouds, ProgressDelegate ipThermo=null)
        {
            Module1.KernelCall("IMIGridTable.GetAllValidClouds");
            return default;
        }

        /// <summary>
        /// Throws, so validity cannot be queried through this member, even after
        /// ValidateCurrentGrid has been called.
        /// </summary>
        public virtual bool AreGridsValid()
        {
            throw new NotSupportedException("IMIGridTable.AreGridsValid is not wrapped in this build.");
        }

        /// <summary>
        /// iGridTableToTransfer is not read, so neither table gains or loses grids through this
        /// call.
        /// </summary>
        public virtual void Transfer(IMIGridTable iGridTableToTransfer)
        {
            Module1.KernelCall("IMIGridTable.Transfer");
        }

        public virtual bool IsMisaligned(IMStripeData iStripe, double iMaxDistToGrid, double iMaxCosAngle)
        {
            throw new NotSupportedException("IMIGridTable.IsMisaligned is not wrapped in this build.");
        }

        public virtual int SaveToFile(string iFileName)
        {
            throw new NotSupportedException("IMIGridTable.SaveToFile is not wrapped in this build.");
        }

        public virtual int LoadFromFile(string iFileName)
        {
            throw new NotSupportedException("IMIGridTable.LoadFromFile is not wrapped in this build.");
        }

        /// <summary>
        /// Returns GetPointer(), whereas MSensorData.get and MGridOptions.get use GetNativePointer.
        /// The pointer is handed out as untyped void*, so callers must cast it themselves.
        /// </summary>
        public virtual unsafe void* get()
        {
            return GetPointer();
        }
    }
}
