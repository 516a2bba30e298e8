/*
 * Wraps native sensor data, taking the pointer, the release and the disposed state from a
 * SensorDataHandle. Its members are virtual, so MStripeData can route them to its own handle
 * instead. Dispose(true) disposes the handle, whose DisposeOnce frees the native data at most
 * once.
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
    
    public partial class MSensorData : IMSensorData
    {
        /// <summary>
        /// SensorDataHandle's releasePtr clears this pointer without freeing the native data.
        /// </summary>
        readonly SensorDataHandle m_SensorData;

        public virtual unsafe void* GetNativePointer()
        {
            return m_SensorData.GetNativePointer();
        }
        
        public virtual void releasePtr()
        {
            m_SensorData.releasePtr();
        }
        
        public virtual unsafe SensorData* getSensorData()
        {
            // GetNativePointer is virtual, so on an MStripeData this returns the stripe handle's
            // pointer and not this class's own handle.
            return ((SensorData*)(this.GetNativePointer()));
        }
        
        public virtual bool IsDisposed
        {
            [return: MarshalAsAttribute(UnmanagedType.U1)]
            get
            {
                return m_SensorData.IsDisposed();
            }
        }
        
        public static unsafe MSensorData GcNew(SensorData* pNative)
        {
            return new MSensorData(pNative);
        }
        
        public unsafe void Reserved()
        {
        }

        [HandleProcessCorruptedStateExceptionsAttribute()]
        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
        {
            // A call with false does nothing; only the disposing path disposes the handle.
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    // The handle is disposed in a finally after an empty try, so on .NET Framework
                    // a thread abort cannot interrupt it.
                    m_SensorData.Dispose();
                }
            }
        }
        
        public void Dispose()
        {
            // Take this object of teh finalization queue of the GC:
            this.Dispose(true);
            // Finalization is suppressed only after the handle has been disposed.
            GC.SuppressFinalize(this);
        }
    }
}
