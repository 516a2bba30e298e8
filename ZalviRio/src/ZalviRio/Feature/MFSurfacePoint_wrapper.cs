/*
 * Wraps a native surface point as an MGFeature, holding the pointer in a CFSurfacePoint handle.
 * The pointer access, the release and the disposed check all forward to that handle. Disposal runs
 * the base feature cleanup and then disposes the handle, whose DisposeOnce frees the native point
 * at most once.
 */
namespace ZalviRio.Feature
{
    using global::System;
    using global::System.ComponentModel;
    using global::System.Diagnostics;
    using global::System.Diagnostics.Contracts;
    using global::System.Reflection;
    using global::System.Runtime;
    using global::System.Runtime.ExceptionServices;
    using global::System.Runtime.InteropServices;
    using global::System.Security;
    using global::System.Threading;
    
    public partial class MFSurfacePoint : MGFeature, IMFSurfacePoint
    {
        /// <summary>
        /// After releasePtr this handle's pointer is null and IsDisposed reports true, but the
        /// native point is not freed.
        /// </summary>
        readonly CFSurfacePoint m_FSurfacePoint;

        public override unsafe void* GetPointer()
        {
            return m_FSurfacePoint.GetNativePointer();
        }
        
        public override void releasePtr()
        {
            m_FSurfacePoint.releasePtr();
        }
        
        public virtual unsafe FSurfacePoint* getFSurfacePoint()
        {
            // This returns whatever the handle holds, even after Dispose, because the handle's
            // GetNativePointer does not check its flag.
            return ((FSurfacePoint*)(this.GetPointer()));
        }
        
        public override bool IsDisposed
        {
            [return: MarshalAsAttribute(UnmanagedType.U1)]
            get
            {
                return m_FSurfacePoint.IsDisposed();
            }
        }
        
        public static unsafe MFSurfacePoint GcNew(FSurfacePoint* pNative)
        {
            // GcNew forwards pNative to the constructor that takes a native pointer.
            return new MFSurfacePoint(pNative);
        }
        
        public unsafe void Reserved()
        {
        }

        [HandleProcessCorruptedStateExceptionsAttribute()]
        protected override void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    // The handle is disposed in the inner finally, so it runs even when
                    // base.Dispose(true) throws.
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        m_FSurfacePoint.Dispose();
                    }
                }
            }
            else
            {
                // The finalizer path calls only the base cleanup and leaves the handle as it is.
                base.Dispose(false);
            }
        }
    }
}
