/*
 * Makes a WaitHandle awaitable through a one-shot thread-pool wait that completes a task with true
 * when signalled and false on timeout.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Runtime.CompilerServices;

namespace Lorbetor
{
  /// <summary>Helper extensions.</summary>
  public static class TaskHelper
  {
    /// <summary>Waiters for handle, with no timeout.</summary>
    /// <returns>False if the supplied handle raised an error.</returns>
    public static TaskAwaiter<bool> GetAwaiter(this WaitHandle handle)
    {
      return handle.AsTask().GetAwaiter();
    }

    #region Implementation
    static Task<bool> AsTask(this WaitHandle handle, int timeoutInMs = Timeout.Infinite)
    {
      var tcs = new TaskCompletionSource<bool>();

      ManualResetEventSlim tokenReady = new ManualResetEventSlim(false);
      RegisteredWaitHandle token = null;
      token = ThreadPool.RegisterWaitForSingleObject(handle, (state, timedOut) =>
        {
          // The callback can run before RegisterWaitForSingleObject returns and token is assigned,
          // so it blocks until the Set below.
          tokenReady.Wait();
          tokenReady.Dispose();
          token.Unregister(null);
          tcs.SetResult(!timedOut);
        }, null, timeoutInMs, true);

      tokenReady.Set();

      return tcs.Task;
    }
    #endregion
  }
}
