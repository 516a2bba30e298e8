/*
 * Thread-safe store in which Put adds, TryGetAndRemove takes one with cancellation,
 * TryExecuteWhenFull runs an action, and Clear empties.
 */
using System;
using System.Threading;

namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface IThreadSafeCheckInCheckOutCollection<T>
    {
        void Put(T task);
        bool TryGetAndRemove(out T t, CancellationToken token);
        bool TryExecuteWhenFull(Action<T> action, CancellationToken token);
        void Clear();
    }
}
