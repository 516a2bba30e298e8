/*
 * Owns a native GPolyhedron pointer, adopted through the pointer constructor or built by the
 * parameterless constructor in a 320-byte block via GPolyhedron_Construct. The NoInit constructor
 * gives a handle already marked disposed. Dispose(true) goes through DisposeOnce, which sets
 * isDisposed before calling ReleaseNative, while the finalizer calls ReleaseNative directly.
 * releasePtr sets the flag and nulls the pointer without releasing, leaving the caller to free the
 * object.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System;
using ZalviRio.Mesh;


    public sealed unsafe partial class NativePolyhedronHandle : IDisposable
    {
        private GPolyhedron * nativePointer;

        volatile bool isDisposed;

        public NativePolyhedronHandle(NoInit _)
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

            // Because the flag is set here, a later Dispose skips ReleaseNative, so the pointer
            // returned earlier by get is not released by this handle.
            isDisposed = true;
            nativePointer = null;
        }

        public bool IsDisposed()
        {
            return (isDisposed || nativePointer == null);
        }

        public GPolyhedron * get()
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
            // SuppressFinalize keeps the finalizer from calling ReleaseNative again after
            // DisposeOnce has run.
            GC.SuppressFinalize(this);
        }

        ~NativePolyhedronHandle()
        {
            Dispose(disposing: false);
        }

        public NativePolyhedronHandle(GPolyhedron * inNativePointer)
        {
            nativePointer = inNativePointer;
            isDisposed = false;
        }

        public NativePolyhedronHandle()
        {
            isDisposed = false;
            // A 320-byte block is obtained and then built in place by GPolyhedron_Construct.
            var alloc = (GPolyhedron *)Module1.AllocateBlock(320ul);
            // Stays false only if GPolyhedron_Construct throws, and only then is the raw block given back.
            var preAllocs = false;
            try
            {
                if (alloc != null)
                {
                    // The pointer from GPolyhedron_Construct is the one the handle keeps.
                    nativePointer = Module1.GPolyhedron_Construct(alloc);
                    preAllocs = true;
                    return;
                }
                // On a failed allocation the handle keeps a null pointer, which IsDisposed reports
                // as disposed.
                nativePointer = null;
                preAllocs = true;
            }
            finally
            {
                if (!preAllocs)
                {
                    Module1.FreeBlockSized(alloc, 320ul);
                }
            }
        }
    }
