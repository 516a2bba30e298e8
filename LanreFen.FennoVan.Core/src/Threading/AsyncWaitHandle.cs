/*
 * Manual-reset events that add a blocking wait with an optional timeout in milliseconds, an
 * IsWaiting flag that is true while a wait runs, and a Task wrapper that runs the wait on a pool
 * thread. The generic handle passes a value from Set(T) to the waiter and throws on timeout or
 * cancellation. The plain handle reports a timeout or a cancellation as false.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace LanreFen.FennoVan.Core.Threading
{
  public class AsyncResultWaitHandle<T> : ManualResetEventSlim
  {
    public AsyncResultWaitHandle(bool state = false) : base(state) {}

    public bool IsWaiting { get; private set; } = false;

    /// <summary>
    /// A timeout of -1 waits without limit. A timeout of 500 waits up to half a second, then throws
    /// OperationCanceledException, as cancelling the token also does. IsWaiting is reset in finally
    /// on every path.
    /// </summary>
    public T WaitOne(CancellationToken token, int timeout = -1)
    {
      try
      {
        IsWaiting = true;
        if (timeout != -1)
        {
          var success = Wait(timeout: new TimeSpan(0, 0, 0, 0, timeout), cancellationToken: token);
          if (!success)
          {
            throw new OperationCanceledException("Wait timed out");
          }
        }
        else
        {
          Wait(cancellationToken: token);
        }

        // Returns the value Set(T) stored last. Because the event is manual-reset, later waits
        // after one Set return at once with that same value until Reset is called.
        return _result;
      }
      finally
      {
        IsWaiting = false;
      }
    }
    
    /// <summary>
    /// The token also goes to Task.Run, so a token cancelled before the run starts cancels the task
    /// without ever waiting.
    /// </summary>
    public async Task<T> WaitOneAsync(CancellationToken token, int timeout = -1)
    {
      return await Task.Run(() =>
      {
        return WaitOne(token: token, timeout: timeout);
      }, cancellationToken: token).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// Stores the result before signalling, so a woken waiter reads the new value.
    /// </summary>
    public void Set(T result)
    {
      _result = result;
      Set();
    }

    private T _result;
  }

  public class AsyncWaitHandle : ManualResetEventSlim
  {
    public AsyncWaitHandle(bool state = false) : base(state) {}

    public bool IsWaiting { get; private set; } = false;

    /// <summary>
    /// Returns false on timeout or on cancellation instead of throwing. It returns true when the
    /// event is signalled.
    /// </summary>
    public bool WaitOne(CancellationToken token, int timeout = -1)
    {
      try
      {
        var success = true;
        IsWaiting = true;
        if (timeout != -1)
        {
          success = Wait(timeout: new TimeSpan(0, 0, 0, 0, timeout), cancellationToken: token);
        }
        else
        {
          Wait(cancellationToken: token);
        }

        return success;
      }
      catch (OperationCanceledException)
      {
        return false;
      }
      finally
      {
        IsWaiting = false;
      }
    }

    /// <summary>
    /// No token is passed to Task.Run here. Cancellation is seen only inside WaitOne, which turns
    /// it into false.
    /// </summary>
    public async Task<bool> WaitOneAsync(CancellationToken token, int timeout = -1)
    {
      return await Task.Run(() =>
      {
        return WaitOne(token: token, timeout: timeout);
      }).ConfigureAwait(continueOnCapturedContext: false);
    }
  }
}
