/*
 * Task helpers that run a delegate on a new STA thread and expose its outcome as a task. They also
 * attach a continuation to a task and turn a WaitHandle into a task so it can be awaited.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace LanreFen.FennoVan.Core.Threading
{
  public static class TaskExtenstions
  {
    /// <summary>
    /// Starts a dedicated thread whose apartment is set to STA before Start, as the apartment state
    /// must be set before the thread runs. The task completes with the result of func or faults
    /// with its exception.
    /// </summary>
    public static Task<T> StartStaTask<T>(Func<T> func)
    {
      var tcs = new TaskCompletionSource<T>();
      var thread = new Thread(() =>
      {
        try
        {
          tcs.SetResult(func());
        }
        catch(Exception e)
        {
          tcs.SetException(e);
        }
      });
      thread.SetApartmentState(ApartmentState.STA);
      thread.Start();
      return tcs.Task;
    }

    public static Task StartStaTask(Action func)
    {
      // A TaskCompletionSource<int> serves as a plain task here; the 0 result carries no meaning.
      var tcs = new TaskCompletionSource<int>();

      var thread = new Thread(() =>
      {
        try
        {
          func();
          tcs.SetResult(0);
        }
        catch (Exception e)
        {
          tcs.SetException(e);
        }
      });

      thread.SetApartmentState(ApartmentState.STA);
      thread.Start();
      return tcs.Task;
    }

    /// <summary>
    /// Attaches a continuation that only reads the task's IsCompleted flag. Nothing is returned to
    /// the caller.
    /// </summary>
    public static void RunInBackground(this Task task)
    {
      task.ContinueWith(tsk =>
      {
        tsk.IsCompleted.Equals(true);
      }).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// Lets await be applied directly to a WaitHandle by converting it with ToTask.
    /// </summary>
    public static TaskAwaiter GetAwaiter(this WaitHandle handle)
    {
      return handle.ToTask().GetAwaiter();
    }

    /// <summary>
    /// Registers a one-shot pool wait with no timeout, so timedOut is always false. When the handle
    /// is signalled, the callback completes the task with null.
    /// </summary>
    public static Task ToTask(this WaitHandle handle)
    {
      var tcs = new TaskCompletionSource<object>();
      var localVariableInitLock = new object();

      lock (localVariableInitLock)
      {
        RegisteredWaitHandle callbackHandle = null;
        ThreadPool.RegisterWaitForSingleObject(
            handle,
            (state, timedOut) =>
            {
              tcs.SetResult(result: null);
              lock (localVariableInitLock)
              {
                callbackHandle?.Unregister(null);
              }
            },
            state: null,
            millisecondsTimeOutInterval: -1,
            executeOnlyOnce: true);
      }
      return tcs.Task;
    }
  }
}
