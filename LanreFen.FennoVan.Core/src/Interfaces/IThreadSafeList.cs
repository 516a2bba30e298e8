using System.Collections.Generic;

namespace LanreFen.FennoVan.Core.Interfaces
{
    /// <summary>
    /// An interface for thread safe lists, generic should be a class
    /// </summary>
    public interface IThreadSafeList<T>
    {
        object GetLock();
        /// <summary>
        /// The inner list may only be used while holding the lock returned by GetLock.
        /// </summary>
        IList<T> UnsafeGetInner();
    }
}
