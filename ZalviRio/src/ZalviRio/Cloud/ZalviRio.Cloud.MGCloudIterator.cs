namespace ZalviRio.Cloud
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.ExceptionServices;
    using TIndex = global::System.UInt64;

    /// <summary>
    /// <para>Iterator pattern class for parsing a cloud of n-dim points</para>
    /// </summary>
    public unsafe partial class MGCloudIterator : IMGCloudIterator
    {
        /// <summary>
        /// The one owner of the native iterator for this wrapper. Disposing the wrapper disposes
        /// this handle.
        /// </summary>
        protected readonly global::NativeIteratorHandle m_NativeIterator;

        #region Properties

        /// <summary>
        /// Checks whether the wrapped native object has been disposed e.g through a call to <see cref="IDisposable.Dispose()"/>
        /// </summary>
        /// <value> <c>true</c> if disposed; otherwise, <c>false</c> </value>
        public virtual bool IsDisposed
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Read into a local so the property reads the readonly field only once.
                var handle = m_NativeIterator;
                return handle.IsDisposed();
            }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// <para>Reset the iterator with index iPointIndex</para>
        /// </summary>
        /// <param name="iPointIndex">
        /// <para>index number of the first point after a call to <see cref="Reset(global::ZalviRio.MULongIndex)"/> </para>
        /// </param>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Reset(global::ZalviRio.MULongIndex iPointIndex)
        {
            // Throws ObjectDisposedException if the handle was disposed, released or built with
            // null.
            var iterator = m_NativeIterator.op_MemberSelection();
            // The index is narrowed to the native UInt64 index type before the call.
            return Module1.IteratorReset(iterator, (TIndex)iPointIndex);
        }

        /// <summary>
        /// <para>Go to the next point in the cloud</para>
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Increment()
        {
            // The bool returned comes straight from the native step. Callers use it to learn
            // whether a point is still available.
            var iterator = m_NativeIterator.op_MemberSelection();
            return Module1.IteratorIncrement(iterator);
        }

        /// <summary>
        /// <para>Go to the next point in the cloud</para>
        /// </summary>
        /// <param name="iIncrement">
        /// <para>number added to the index</para>
        /// </param>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Increment(global::ZalviRio.MULongIndex iIncrement)
        {
            var iterator = m_NativeIterator.op_MemberSelection();
            // Adds iIncrement to the index in one native call instead of stepping one point at a
            // time.
            return Module1.IteratorIncrement(iterator, (TIndex)iIncrement);
        }

        /// <summary>
        /// <para>True only if the iterator iterates on the dimension that makes the scan vertical i.e for Lidar cloud, the one that makes the tour around the rotation axis</para>
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IteratesOnScanDir()
        {
            // The answer depends on how the native cloud is laid out, not on the current position.
            var iterator = m_NativeIterator.op_MemberSelection();
            return Module1.IteratorIteratesOnScanDir(iterator);
        }

        /// <summary>
        /// <para>get the iterator index</para>
        /// </summary>
        public virtual global::ZalviRio.MULongIndex GetCurrentIndex()
        {
            var iterator = m_NativeIterator.op_MemberSelection();
            // The native UInt64 index is converted back to MULongIndex for callers.
            return (global::ZalviRio.MULongIndex)Module1.IteratorGetCurrentIndex(iterator);
        }

        public void NoOperation()
        {
        }

        #endregion Public Methods

        #region Funcs and Actions

        /// <summary>
        /// <para>Return pointer passed to constructor</para>
        /// </summary>
        public virtual void * get()
        {
            // No disposed check: this can return null after releasePtr or Dispose.
            return this.m_NativeIterator.get();
        }

        /// <summary>
        /// <para>For internal purposes: return a pointer to the native object</para>
        /// </summary>
        public virtual unsafe ZalviRio.Cloud.GCloud.Iterator * getIterator()
        {
            // Same pointer as get(), typed as the native iterator and with no disposed check.
            return this.m_NativeIterator.get();
        }

        /// <summary>
        /// <para>The pointer is then owned by the user, who will have to destroy it.</para>
        /// </summary>
        public virtual void releasePtr()
        {
            // After this call, Dispose no longer frees the native iterator, and the caller must
            // destroy it.
            this.m_NativeIterator.releasePtr();
        }
        #endregion Funcs and Actions

        #region Dispose

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only explicit disposal touches the handle. On the finalizer path the handle's own
            // finalizer takes care of it.
            if (disposing)
            {
                m_NativeIterator.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // The wrapper has no finalizer work left once the handle is disposed.
            GC.SuppressFinalize(this);
        }

        #endregion Dispose
    }
}
