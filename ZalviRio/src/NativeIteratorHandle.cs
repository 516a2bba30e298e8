/*
 * Owns a native cloud iterator pointer. Dispose or the finalizer destroys and frees it. releasePtr
 * drops it without freeing, so the caller keeps it. After either has happened, op_MemberSelection
 * and TryNotDisposed throw ObjectDisposedException. A set isDisposed flag and a null pointer both
 * count as disposed.
 */
using System.Runtime.ExceptionServices;
using System;
using ZalviRio.Cloud;


    public sealed unsafe class NativeIteratorHandle : IDisposable
    {
        private GCloud.Iterator * nativePointer;

        volatile bool isDisposed;

        /// <summary>
        /// Setting isDisposed before ReleaseNative makes a second Dispose return at once instead of
        /// freeing the iterator again.
        /// </summary>
        private void DisposeOnce()
        {
            if (isDisposed)
                return;

            isDisposed = true;
            ReleaseNative();
        }

        private void ReleaseNative()
        {
            // The field is copied and null-checked. A handle built with null, released by
            // releasePtr, or already freed skips DestroyCloudIterator and delete.
            var handlePointer = nativePointer;
            if (handlePointer != null)
            {
                // Class Gcloud.Iterator
                Module1.DestroyCloudIterator(handlePointer);
                Module1.delete(handlePointer, 136ul);
            }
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
            // Also true for a handle built around a null pointer, even though isDisposed starts
            // false.
            return (isDisposed || nativePointer == null);
        }

        public GCloud.Iterator * get()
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

        ~NativeIteratorHandle()
        {
            Dispose(disposing: false);
        }

        public NativeIteratorHandle(GCloud.Iterator * inNativePointer)
        {
            nativePointer = inNativePointer;
            isDisposed = false;
        }

        public GCloud.Iterator * op_MemberSelection()
        {
            if (IsDisposed())
                throw new ObjectDisposedException("NativeDisposable<T>");

            return nativePointer;
        }

        public void TryNotDisposed()
        {
            if (IsDisposed())
                throw new ObjectDisposedException("NativeDisposable<T>");
        }
    }
