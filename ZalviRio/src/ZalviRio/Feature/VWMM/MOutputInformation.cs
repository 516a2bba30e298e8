namespace ZalviRio.Feature.VWMM
{
    using System;

    /// <summary>
    /// Wrapper of the kernel's computation exit record (see IMOutputInformation). Owns its native
    /// record; the kernel fills it during a computation.
    /// </summary>
    public unsafe class MOutputInformation : IMOutputInformation
    {
        private OutputInformation* nativePointer;

        public MOutputInformation()
        {
            nativePointer = (OutputInformation*)Module1.AllocateBlock(64uL);
        }

        ~MOutputInformation()
        {
            Module1.DestroyObject(nativePointer);
        }

        public virtual bool IsDisposed => nativePointer == null;

        public virtual void* get()
        {
            return nativePointer;
        }

        /// <summary>Hands the native record to its new owner: it is no longer destroyed here.</summary>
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

        public virtual void SetExitInformation(IMInputParameter iInputParameters, MExitCode iExitCode, string iExitMessage, bool iIsComputationForced = false)
        {
            Module1.KernelCall("IMOutputInformation.SetExitInformation");
        }

        public virtual void SetCurrentItermediateStep(string iStepName)
        {
            Module1.KernelCall("IMOutputInformation.SetCurrentItermediateStep");
        }

        public virtual void ResetItermediateStep()
        {
            Module1.KernelCall("IMOutputInformation.ResetItermediateStep");
        }
    }
}
