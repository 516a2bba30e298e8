/*
 * Wraps a native grid-options object whose pointer is held in a GridOptionsHandle. SetOptionFlags
 * passes the pointer from getGridOptions and the flags to Module1. Disposing frees the object
 * through the handle, which calls delete with 48 bytes and then clears the pointer.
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
    
    /// <summary>Class MGridOptions.</summary>
    public partial class MGridOptions : IMGridOptions
    {
        /// <summary>
        /// After Dispose this handle's pointer is null, so getGridOptions returns null and
        /// SetOptionFlags then passes null.
        /// </summary>
        readonly GridOptionsHandle m_GridOptions;
        
        /// <summary>Sets the grid option flags.</summary>
        /// <param name="iFlag">The flags to set.</param>
        public virtual unsafe void SetOptionFlags(MGridOptionFlags iFlag)
        {
            // The flags value is handed over whole; whether it replaces or adds to earlier flags
            // is decided by GridOptionsSetOptionFlags.
            Module1.GridOptionsSetOptionFlags(this.getGridOptions(), iFlag);
        }
        
        public virtual unsafe void* GetNativePointer()
        {
            return m_GridOptions.GetNativePointer();
        }
        
        public virtual void releasePtr()
        {
            // This clears the pointer without calling delete, leaving the 48-byte object to
            // whoever holds the pointer.
            m_GridOptions.releasePtr();
        }
        
        public virtual unsafe GridOptions* getGridOptions()
        {
            return ((GridOptions*)(this.GetNativePointer()));
        }
        
        public virtual bool IsDisposed
        {
            [return: MarshalAsAttribute(UnmanagedType.U1)]
            get
            {
                return m_GridOptions.IsDisposed();
            }
        }
        
        public static unsafe MGridOptions GcNew(GridOptions* pNative)
        {
            return new MGridOptions(pNative);
        }
        
        public unsafe void Reserved()
        {
        }

        [HandleProcessCorruptedStateExceptionsAttribute()]
        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
        {
            // A call with false does nothing here; only the disposing path frees the options.
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    // Disposal sits in a finally after an empty try, so on .NET Framework a thread
                    // abort cannot cut it short.
                    m_GridOptions.Dispose();
                }
            }
        }
        
        /// <summary>Releases unmanaged and - optionally - managed resources.</summary>
        public void Dispose()
        {
            // Take this object of teh finalization queue of the GC:
            this.Dispose(true);
            // The GC is told to skip finalization only after the options have been freed.
            GC.SuppressFinalize(this);
        }
    }
}
