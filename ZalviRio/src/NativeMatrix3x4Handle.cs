using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System;
using ZalviRio.Math;


    /// <summary>
    /// Owns one native Matrix3x4, released once through ReleaseBlock or handed back by releasePtr.
    /// </summary>
    public sealed unsafe class NativeMatrix3x4Handle : IDisposable
    {
        private Matrix3x4 * nativePointer;

        volatile bool isDisposed;

        /// <summary>
        /// A placeholder handle that starts disposed with a null pointer.
        /// </summary>
        public NativeMatrix3x4Handle(NoInit _)
        {
            isDisposed = true;
            nativePointer = null;
        }

        private void DisposeOnce()
        {
            if (isDisposed)
                return;

            // Raised first so that ReleaseBlock is not called again on a repeated Dispose.
            isDisposed = true;
            ReleaseNative();
        }

        private void ReleaseNative()
        {
            // The pointer is passed to ReleaseBlock without a null check.
            Module1.ReleaseBlock(nativePointer);
            nativePointer = null;
        }

        public void releasePtr()
        {
            if (isDisposed)
                return;

            // The caller takes ownership, and nothing is released here.
            isDisposed = true;
            nativePointer = null;
        }

        public bool IsDisposed()
        {
            // True after release or dispose, and also when no pointer was given.
            return (isDisposed || nativePointer == null);
        }

        public Matrix3x4 * get()
        {
            return nativePointer;
        }

        [HandleProcessCorruptedStateExceptions]
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeOnce();
            }
            else
            {
                // The finalizer path skips the once-only flag.
                ReleaseNative();
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        ~NativeMatrix3x4Handle()
        {
            Dispose(disposing: false);
        }

        public NativeMatrix3x4Handle(Matrix3x4 * inNativePointer)
        {
            // The handle takes ownership of the given pointer.
            nativePointer = inNativePointer;
            isDisposed = false;
        }

        public NativeMatrix3x4Handle()
        {
            isDisposed = false;
            // A 96-byte block is obtained and then built in place by Matrix3x4_Construct.
            var alloc = (Matrix3x4 *)Module1.AllocateBlock(96ul);
            // Stays false only if Matrix3x4_Construct throws, and only then is the block given back.
            var preAllocs = false;
            try
            {
                if (alloc != null)
                {
                    // The pointer from Matrix3x4_Construct, not the raw block, becomes the owned pointer.
                    nativePointer = Module1.Matrix3x4_Construct(alloc);
                    preAllocs = true;
                    return;
                }
                // A null block leaves the handle empty, so it reports itself as disposed.
                nativePointer = null;
                preAllocs = true;
            }
            finally
            {
                if (!preAllocs)
                {
                    // Must use the same 96-byte size as the block was obtained with.
                    Module1.FreeBlockSized(alloc, 96ul);
                }
            }
        }
    }
