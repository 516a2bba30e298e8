namespace ZalviRio.Scanner
{
    using System;

    /// <summary>
    /// Wrapper of the kernel's stripe filter: thins a scanner stripe down to its significant points
    /// (see IMStripeFilter). Owns its native filter.
    /// </summary>
    public unsafe class MStripeFilter : IMStripeFilter, IMStripeFilterStatic
    {
        /// <summary>Outcome of a filter run; only MF_NO_ERROR means the output was written.</summary>
        public enum MFTErrorCodes : short
        {
            MF_NO_ERROR = 0,
            MF_ERROR = 1,
        }

        private StripeFilter* nativePointer;
        private bool shootingLaserPointOption;

        public MStripeFilter()
        {
            nativePointer = (StripeFilter*)Module1.AllocateBlock(64uL);
        }

        ~MStripeFilter()
        {
            Module1.DestroyObject(nativePointer);
        }

        public virtual bool IsDisposed => nativePointer == null;

        public virtual void* get()
        {
            return nativePointer;
        }

        /// <summary>Hands the native filter to its new owner: it is no longer destroyed here.</summary>
        public virtual void releasePtr()
        {
            nativePointer = null;
        }

        public void Dispose()
        {
            Module1.DestroyObject(nativePointer);
            nativePointer = null;
            GC.SuppressFinalize(this);
        }

        public virtual void Init(double iHoleSize, uint iMinNumberOfConsecutivePoints, double iAngleSlopeChange, double iAngleScanDir, double iHalfLifeLength,
            double iDeviation, double iMaxDist, uint iOptionMask, double iMinLen = 0, double iSmallRadius = 0)
        {
            Module1.KernelCall("IMStripeFilter.Init");
        }

        /// <summary>
        /// On an error the output arrays and counts are left as they were.
        /// </summary>
        public virtual MFTErrorCodes FilterStripe(double[] iStripePoints, uint iNbPoint, double[] oFilteredPoints, ref uint oNbFilteredPoints, short[] oPacketPtIndx, ref uint oNbEdgPnt, double[] iScanningDirection)
        {
            Module1.KernelCall("IMStripeFilter.FilterStripe");
            return MFTErrorCodes.MF_ERROR;
        }

        public virtual MFTErrorCodes FilterStripe(IMStripeData InputStripe, IMStripeData OutputStripe)
        {
            Module1.KernelCall("IMStripeFilter.FilterStripe");
            return MFTErrorCodes.MF_ERROR;
        }

        short IMStripeFilter.FilterStripe(double[] iStripePoints, uint iNbPoint, double[] oFilteredPoints, ref uint oNbFilteredPoints, short[] oPacketPtIndx, ref uint oNbEdgPnt, double[] iScanningDirection)
        {
            return (short)FilterStripe(iStripePoints, iNbPoint, oFilteredPoints, ref oNbFilteredPoints, oPacketPtIndx, ref oNbEdgPnt, iScanningDirection);
        }

        short IMStripeFilter.FilterStripe(IMStripeData InputStripe, IMStripeData OutputStripe)
        {
            return (short)FilterStripe(InputStripe, OutputStripe);
        }

        public virtual bool ShootingLaserPointOptionGet()
        {
            return shootingLaserPointOption;
        }

        public virtual void ShootingLaserPointOptionSet(bool ShootingLaserPointOption)
        {
            shootingLaserPointOption = ShootingLaserPointOption;
        }

        public virtual uint GetUnsignedIndex(int SignedIndex)
        {
            return Module1.AbsoluteIndex(SignedIndex);
        }
    }
}
