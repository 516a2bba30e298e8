/*
 * Wraps an enumerator and holds the write lock of the given ReaderWriterLockSlim from construction
 * until Dispose, so a foreach over it keeps other users of that lock out. A null lock is replaced
 * with a new private one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UI.Interfaces;

namespace UI.Settings
{
    public class SafeEnumerator<T> : IEnumerator<T>
    {

        private readonly IEnumerator<T> _inner;
        private ReaderWriterLockSlim _locker;

        public SafeEnumerator(IEnumerator<T> inner, ReaderWriterLockSlim locker)
        {
            _locker = locker ?? new ReaderWriterLockSlim();
            _inner = inner;
            // The lock is entered only when this thread does not already hold it.
            if (!_locker.IsWriteLockHeld)
                _locker.EnterWriteLock();
        }

        public void Dispose()
        {
            if (_locker.IsWriteLockHeld)
                _locker.ExitWriteLock();
        }

        public bool MoveNext()
        {
            return _inner.MoveNext();
        }

        public void Reset()
        {
            _inner.Reset();
        }

        public T Current => _inner.Current;


        object IEnumerator.Current => Current;
    }
}
