/*
 * Wait handle that also carries an elapsed TimeSpan, stored just before the event is signalled.
 */
using System;

namespace LanreFen.FennoVan.Core.Threading
{
  public class AsyncWaitTimer : AsyncWaitHandle
  {
    public AsyncWaitTimer(bool state = false) : base(state){}

    public TimeSpan Elapsed { get; private set; } = TimeSpan.Zero;

    public void Set(TimeSpan elapsed)
    {
      Elapsed = elapsed;
      Set();
    }
  }
}
