/*
 * Exposes a native cone to managed code as an MGFeature. The cone pointer lives in an FConeHandle:
 * GetPointer and getFCone read it back through that handle, and IsDisposed and releasePtr forward
 * to it. Disposal runs the base feature's cleanup first and then disposes the handle.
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
    
    public partial class MFCone : MGFeature, IMFCone
    {
        /// <summary>
        /// Owns the native cone pointer; the pointer reads, the release and the disposed check in
        /// this class all go through this handle.
        /// </summary>
        readonly FConeHandle m_FCone;
        

        public override unsafe void* GetPointer()
        {
            return m_FCone.GetNativePointer();
        }
        
        public override void releasePtr()
        {
            m_FCone.releasePtr();
        }
        
        public virtual unsafe FCone* getFCone()
        {
            // After releasePtr the handle's pointer is null, so this cast returns null; because
            // GetPointer is virtual, a subclass override changes what comes back here.
            return ((FCone*)(this.GetPointer()));
        }
        
        public override bool IsDisposed
        {
            [return: MarshalAsAttribute(UnmanagedType.U1)]
            get
            {
                return m_FCone.IsDisposed();
            }
        }
        
        public static unsafe MFCone GcNew(FCone* pNative)
        {
            return new MFCone(pNative);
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
                    // The handle is disposed in the inner finally, so it is released even when
                    // base.Dispose(true) throws.
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        m_FCone.Dispose();
                    }
                }
            }
            else
            {
                // The finalizer path only runs the base cleanup and leaves the handle untouched.
                base.Dispose(false);
            }
        }
    }
}
