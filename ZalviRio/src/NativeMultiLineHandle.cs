/*
 * Owns a native GMultiLine pointer, either adopted from a caller or allocated and constructed here
 * in a 128-byte block. Dispose goes through DisposeOnce, so repeated Dispose calls reach
 * ReleaseNative at most once, while the finalizer calls ReleaseNative directly. releasePtr marks
 * the handle disposed and forgets the pointer, so ownership passes to the caller. IsDisposed
 * treats a null pointer as disposed.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System;
using ZalviRio.PolyLine;


    public sealed unsafe partial class NativeMultiLineHandle : IDisposable
    {
        private GMultiLine * nativePointer;

        volatile bool isDisposed;

        public NativeMultiLineHandle(NoInit _)
        {
            isDisposed = true;
            nativePointer = null;
        }

        private void DisposeOnce()
        {
            if (isDisposed)
                return;

            isDisposed = true;
            ReleaseNative();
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

        public GMultiLine * get()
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
                ReleaseNative();
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        ~NativeMultiLineHandle()
        {
            // Runs only if Dispose was never called, since Dispose suppresses finalization.
            Dispose(disposing: false);
        }

        public NativeMultiLineHandle(GMultiLine * inNativePointer)
        {
            nativePointer = inNativePointer;
            isDisposed = false;
        }

        public NativeMultiLineHandle()
        {
            // isDisposed is false even when the allocation returns null; IsDisposed still reports
            // true then, because the pointer stays null.
            isDisposed = false;
            // A 128-byte block is obtained and then built in place by GMultiLine_Construct.
            var alloc = (GMultiLine *)Module1.AllocateBlock(128ul);
            // Stays false only if GMultiLine_Construct throws, and only then does the finally block give the raw
            // block back.
            var preAllocs = false;
            try
            {
                if (alloc != null)
                {
                    // The pointer GMultiLine_Construct returns, not the raw block, becomes the owned pointer.
                    nativePointer = Module1.GMultiLine_Construct(alloc);
                    preAllocs = true;
                    return;
                }
                // A null block leaves the handle empty without calling GMultiLine_Construct.
                // preAllocs is set so that the finally block does not hand a null pointer to
                // FreeBlockSized.
                nativePointer = null;
                preAllocs = true;
            }
            finally
            {
                if (!preAllocs)
                {
                    Module1.FreeBlockSized(alloc, 128ul);
                }
            }
        }
    }
