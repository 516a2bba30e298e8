namespace ZalviRio.Feature
{
    using System;
    using ZalviRio.Cloud;
    using ZalviRio.Feature.VWMM;

    /// <summary>
    /// Measured square slot: a nominal slot and the slot measured on a cloud (see IMMF_SquareSlot).
    /// Owns its native feature.
    /// </summary>
    public unsafe class MMF_SquareSlot : MMFeature, IMMF_SquareSlot
    {
        private MF_SquareSlot* nativePointer;

        public MMF_SquareSlot()
        {
            nativePointer = Module1.MF_SquareSlot_Construct((MF_SquareSlot*)Module1.AllocateBlock(240ul));
        }

        ~MMF_SquareSlot()
        {
            Module1.DestroyObject(nativePointer);
        }

        public override void* GetPointer()
        {
            return nativePointer;
        }

        public override void releasePtr()
        {
            nativePointer = null;
        }

        public override bool IsDisposed => nativePointer == null;

        protected override void Dispose(bool disposing)
        {
            try
            {
                base.Dispose(disposing);
            }
            finally
            {
                Module1.DestroyObject(nativePointer);
                nativePointer = null;
            }
        }

        public virtual void Reset(bool FullDelete = true)
        {
            Module1.KernelCall("IMMF_SquareSlot.Reset");
        }

        public virtual int UpdateMeasuredFeature(IMGCloud OtherPoints = null, ProgressDelegate _iProgressBar = null)
        {
            Module1.KernelCall("IMMF_SquareSlot.UpdateMeasuredFeature");
            return Module1.KernelRefused;
        }

        public virtual int UpdateNominalFeature()
        {
            Module1.KernelCall("IMMF_SquareSlot.UpdateNominalFeature");
            return Module1.KernelRefused;
        }

        public virtual int ExtractCloud()
        {
            Module1.KernelCall("IMMF_SquareSlot.ExtractCloud");
            return Module1.KernelRefused;
        }

        public virtual void ExtractCloud_EG(IMInputParameter iInputParameters, IMOutputInformation ioOuputInformations)
        {
            Module1.KernelCall("IMMF_SquareSlot.ExtractCloud_EG");
        }

        /// <summary>
        /// Sends the wrapped native slot to the kernel. The argument must wrap a live native square slot.
        /// </summary>
        public virtual int SetNominal(IMGFeature iNominalFeature)
        {
            return Module1.MF_SquareSlot_SetNominal(nativePointer, (FSquareSlot*)iNominalFeature.get());
        }

        /// <summary>An owned copy of the nominal slot, or null when the kernel holds none.</summary>
        public virtual IMFSquareSlot getNominal()
        {
            return Copy(Module1.MF_SquareSlot_GetNominal(nativePointer));
        }

        /// <summary>An owned copy of the measured slot, or null before any result exists.</summary>
        public virtual IMFSquareSlot getResult()
        {
            return Copy(Module1.MF_SquareSlot_GetResult(nativePointer));
        }

        private static IMFSquareSlot Copy(FSquareSlot* source)
        {
            if (source == null)
            {
                return null;
            }
            FSquareSlot* memory = (FSquareSlot*)Module1.AllocateBlock(216ul);
            return new MFSquareSlot(Module1.FSquareSlot_CopyConstruct(memory, source));
        }
    }
}
