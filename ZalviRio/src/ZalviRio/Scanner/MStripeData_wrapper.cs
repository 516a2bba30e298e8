/*
 * Extends MSensorData with a second handle, a StripeDataHandle, and overrides the pointer, release
 * and disposed members so they act on that stripe handle. ReSize, Reduce and Reverse pass the
 * stripe pointer to the native stripe functions. Disposal disposes the inherited sensor handle
 * first, through base.Dispose, and the stripe handle after it.
 */
namespace ZalviRio.Scanner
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
    
    public partial class MStripeData : MSensorData, IMStripeData
    {
        /// <summary>
        /// This handle is separate from the inherited m_SensorData; releasePtr and IsDisposed in
        /// this class look only at this one.
        /// </summary>
        readonly StripeDataHandle m_StripeData;
        
        public virtual unsafe void
        /* System.Void    */ ReSize(/* System.UInt32 */uint
        /* System.UInt32  */ NumberOfPointsToStore)
        {
            // The call uses getStripeData, so it passes null to StripeReSize once the handle is released or
            // disposed.
            Module1.StripeReSize(this.getStripeData(), NumberOfPointsToStore);
        }
        
        public virtual unsafe void
        /* System.Void    */ Reduce(/* System.Double */double
        /* System.Double  */ DistanceBetweenPoints)
        {
            // DistanceBetweenPoints is passed on as is; this wrapper does no range check.
            Module1.StripeReduce(this.getStripeData(), DistanceBetweenPoints);
        }
        
        public virtual unsafe void
        /* System.Void    */ Reverse()
        {
            Module1.StripeReverse(this.getStripeData());
        }
        
        public override unsafe void* GetNativePointer()
        {
            // Because this overrides the base member, inherited code such as getSensorData also
            // gets the stripe pointer.
            return m_StripeData.GetNativePointer();
        }
        
        public override void releasePtr()
        {
            // Only the stripe handle's pointer is cleared; the inherited m_SensorData keeps its
            // pointer.
            m_StripeData.releasePtr();
        }
        
        public virtual unsafe StripeData* getStripeData()
        {
            return ((StripeData*)(this.GetNativePointer()));
        }
        
        public override bool IsDisposed
        {
            [return: MarshalAsAttribute(UnmanagedType.U1)]
            get
            {
                // This reports on the stripe handle only, so it can be true while m_SensorData
                // still holds a pointer.
                return m_StripeData.IsDisposed();
            }
        }
        
        public static unsafe MStripeData GcNew(StripeData* pNative)
        {
            return new MStripeData(pNative);
        }
        
        public unsafe void Reserved2()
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
                    // base.Dispose(true) disposes m_SensorData first, and the stripe handle
                    // follows in the inner finally, so it is disposed even if that call throws.
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        m_StripeData.Dispose();
                    }
                }
            }
            else
            {
                // On the finalizer path neither handle is touched, because MSensorData's
                // Dispose(false) does nothing.
                base.Dispose(false);
            }
        }
    }
}
