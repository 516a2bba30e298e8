/*
 * Wraps a native regular polygon as an MGFeature, keeping its pointer in a RegularPolygonHandle.
 * GetPointer and getFRegularPolygon read the pointer through that handle, and GetOuterDiameter
 * passes it to Module1 to compute the value natively. IsDisposed and releasePtr forward to the
 * handle, and disposal runs the base cleanup before disposing the handle.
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
    
    public partial class MFRegularPolygon : MGFeature, IMFRegularPolygon
    {
        /// <summary>
        /// Holds the native polygon; its get() result is the pointer that GetPointer returns.
        /// </summary>
        readonly RegularPolygonHandle m_FRegularPolygon;
        
        public virtual unsafe double
        /* System.Double   */ GetOuterDiameter()
        {
            // No IsDisposed check runs first, so the pointer from getFRegularPolygon goes to
            // FRegularPolygon_GetOuterDiameter as it is, even after release.
            return Module1.FRegularPolygon_GetOuterDiameter(this.getFRegularPolygon());
        }
        
        public override unsafe void* GetPointer()
        {
            return m_FRegularPolygon.get();
        }
        
        public override void releasePtr()
        {
            m_FRegularPolygon.releasePtr();
        }
        
        public virtual unsafe FRegularPolygon* getFRegularPolygon()
        {
            // GetPointer is virtual, so a subclass override changes what this cast yields.
            return ((FRegularPolygon*)(this.GetPointer()));
        }
        
        public override bool IsDisposed
        {
            [return: MarshalAsAttribute(UnmanagedType.U1)]
            get
            {
                return m_FRegularPolygon.IsDisposed();
            }
        }
        
        public static unsafe MFRegularPolygon GcNew(FRegularPolygon* pNative)
        {
            return new MFRegularPolygon(pNative);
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
                    // base.Dispose(true) runs first, and the handle is disposed in the inner
                    // finally, so the polygon handle is released even if the base cleanup throws.
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        m_FRegularPolygon.Dispose();
                    }
                }
            }
            else
            {
                // On the finalizer path only the base cleanup runs; the handle is not touched
                // here.
                base.Dispose(false);
            }
        }
    }
}
