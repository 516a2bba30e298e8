/*
 * Wraps a Matrix3x3 pointer whose lifetime ends in one of two ways. Dispose, through DisposeOnce,
 * or the finalizer passes it to ReleaseBlock, while releasePtr only forgets it. The NoInit
 * constructor yields a handle that reports disposed from the start and that Dispose leaves alone.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System;
using ZalviRio.Math;


    /// <summary>
    /// Owns one native Matrix3x3. Dispose hands it to ReleaseBlock once, and releasePtr gives ownership back
    /// to the caller.
    /// </summary>
    public sealed unsafe class NativeMatrix3x3Handle : IDisposable
    {
        private Matrix3x3 * nativePointer;

        volatile bool isDisposed;

        public NativeMatrix3x3Handle(NoInit _)
        {
            // Marked disposed so that DisposeOnce and releasePtr return at once. Only the
            // pointer-taking constructor leaves the flag false.
            isDisposed = true;
            nativePointer = null;
        }

        private void DisposeOnce()
        {
            if (isDisposed)
                return;

            // Raised before the release so that a repeated Dispose does not call ReleaseBlock again.
            isDisposed = true;
            ReleaseNative();
        }

        private void ReleaseNative()
        {
            Module1.ReleaseBlock(nativePointer);
            nativePointer = null;
        }

        public void releasePtr()
        {
            if (isDisposed)
                return;

            isDisposed = true;
            nativePointer = null;
        }

        public bool IsDisposed()
        {
            return (isDisposed || nativePointer == null);
        }

        public Matrix3x3 * get()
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
                // The finalizer path goes straight to ReleaseNative without consulting isDisposed.
                // A handle that already ran Dispose is normally not finalized, because Dispose
                // calls GC.SuppressFinalize.
                ReleaseNative();
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        ~NativeMatrix3x3Handle()
        {
            Dispose(disposing: false);
        }

        public NativeMatrix3x3Handle(Matrix3x3 * inNativePointer)
        {
            nativePointer = inNativePointer;
            isDisposed = false;
        }
    }
