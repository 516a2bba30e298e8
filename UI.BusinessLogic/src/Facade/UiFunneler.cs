using System;
using System.Collections.Generic;
using System.Threading;

namespace UI.BusinessLogic.Facade
{
    static class UiFunneler
    {
        /// <returns>A tuple that indicates if a task should start or should not, and the done callback.</returns>
        public static (bool Start, Action Done) StartOperation()
        {
            if (GARSALIA.Core.Globals.InUnitTest)
            {
                // done callback is a nop!!!
                return (true, () => { });
            }

            // Avoid locks if we can.
            if (Interlocked.CompareExchange(ref _performingOperation, 1, 0) == 1)
            {
                return (false, null);
            }

            return (true, () =>
            {
                // Clears the flag before running queued callbacks, so callbacks that call
                // OnComplete run immediately.
                Interlocked.Exchange(ref _performingOperation, 0);
                lock (_whenDone)
                {
                    _whenDone.ForEach(a=>a());
                    _whenDone.Clear();
                }
            });
        }

        static int _performingOperation = 0;

        public static bool InOperation => Thread.VolatileRead(ref _performingOperation) == 1;
      
        static readonly List<Action> _whenDone = new List<Action>();

        /// <summary>
        /// This is for work like the dirt sweeper that helps the UI, but needs this thread to be idle.
        /// </summary>
        public static void OnComplete(Action whenDone)
        {
            if (whenDone == null) { return; }
            lock (_whenDone)
            {
                // Checked under the same lock as Done, so an action is either queued before the
                // flush or run directly.
                if (UiFunneler.InOperation)
                {
                    _whenDone.Add(whenDone);
                }
                else
                {
                    whenDone();
                }
            }
        }
    }
}
