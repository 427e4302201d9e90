using System;
using System.Threading;
using System.Threading.Tasks;

namespace NormeTra.UaBase;

/// <summary>
/// Provides platform independent access to non portable methods.
/// </summary>
public static class ExtensionMethods
{
    /// <summary>
    /// An instance Dispose method always takes precedence over this extension, so a call binds here
    /// only where the type exposes no public Dispose.
    /// </summary>
    public static void Dispose(this System.Threading.ManualResetEvent e)
    {
        ((IDisposable)e).Dispose();
    }
    public static void Dispose(this System.Threading.Semaphore e)
    {
        ((IDisposable)e).Dispose();
    }
    #region Task Extensions

    /// <summary>
    /// Handles unexpected exceptions thrown by an async method.
    /// </summary>
    public static void ForgetOrThrow(this Task task)
    {
        // Runs only for faulted tasks, so cancelled and successful tasks are not logged. The
        // logged exception is the AggregateException that wraps the task's failures.
        task.ContinueWith(t => TraceBase<TraceStackModuleInfo>.Error(t.Exception, "Unexpected error executing task."), TaskContinuationOptions.OnlyOnFaulted);
    }

    /// <summary>
    /// Returns an IAsyncResult instance to represent the asynchronous operation represented by the specified task.
    /// </summary>
    public static IAsyncResult AsApm<T>(this Task<T> task, AsyncCallback callback, Object callbackData)
    {
        if (task == null) throw new ArgumentNullException(nameof(task));

        // the continuations should prefer to run in different threads than the thread that completes the transaction.
        return AsApm(task, TaskContinuationOptions.PreferFairness, callback, callbackData);
    }

    /// <summary>
    /// Returns an IAsyncResult instance to represent the asynchronous operation represented by the specified task.
    /// </summary>
    internal static IAsyncResult AsApm<T>(this Task<T> task, TaskContinuationOptions options, AsyncCallback callback, Object callbackData)
    {
        if (task == null) throw new ArgumentNullException(nameof(task));

        // create a task completion source to allow the result to be communicated to a callback method.
        TaskCompletionSource<T> tcs = new(callbackData);

        // CancellationToken.None means the continuation is never skipped. TaskScheduler.Default
        // keeps it off the caller's current scheduler.
        task.ContinueWith(t =>
        {
            if (t.IsFaulted)
            {
                // Passing the inner exceptions keeps the original AggregateException from being
                // wrapped in a second one.
                tcs.TrySetException(t.Exception.InnerExceptions);
            }
            else if (t.IsCanceled)
            {
                tcs.TrySetCanceled();
            }
            else
            {
                tcs.TrySetResult(t.Result);
            }

            // The result is set before the callback runs, so an End method called from the
            // callback finds the task complete and does not block.
            if (callback != null)
            {
                callback(tcs.Task);
            }

        }, CancellationToken.None, options, TaskScheduler.Default);

        return tcs.Task;
    }

    /// <summary>
    /// Returns an IAsyncResult instance to represent the asynchronous operation represented by the specified task.
    /// </summary>
    public static IAsyncResult AsApm(this Task task, AsyncCallback callback, Object callbackData)
    {
        if (task == null) throw new ArgumentNullException(nameof(task));

        // create a task completion source to allow the result to be communicated to a callback method.
        TaskCompletionSource<bool> tcs = new(callbackData);

        // Same sequence as the generic overload. A plain Task has no result, so success completes
        // the returned task with true.
        task.ContinueWith(t =>
        {
            if (t.IsFaulted)
            {
                tcs.TrySetException(t.Exception.InnerExceptions);
            }
            else if (t.IsCanceled)
            {
                tcs.TrySetCanceled();
            }
            else
            {
                tcs.TrySetResult(true);
            }

            if (callback != null)
            {
                callback(tcs.Task);
            }

        }, CancellationToken.None, TaskContinuationOptions.PreferFairness, TaskScheduler.Default);

        return tcs.Task;
    }

    #endregion
}

/// <summary>
/// A task type that has a timeout and allows completing the task from another thread.
/// </summary>
public sealed class TaskWithTimeout<T> : IDisposable
{
    /// <summary>
    /// The task completion source.
    /// </summary>
    private readonly TaskCompletionSource<T> m_tcs;

    /// <summary>
    /// The registration with the cancellation token, used in disposing it
    /// with the instance
    /// </summary>
    private readonly IDisposable m_registration;

    #region Constructors, Destructor, Initialization

    /// <summary>
    /// Creates a new instance with the specified timeout.
    /// </summary>
    public TaskWithTimeout(int timeout)
    {
        // The timeout is in milliseconds. A value of -1 means no timeout, and other negative
        // values throw ArgumentOutOfRangeException.
        System.Threading.CancellationTokenSource tgs = new(timeout);
        m_tcs = new TaskCompletionSource<T>();
        // Whichever comes first, this cancellation or Completed, decides the task, and the Try
        // methods ignore the later one. Once the registration is disposed, only Completed can
        // finish the task.
        m_registration = tgs.Token.Register(() => m_tcs.TrySetCanceled());
    }

    /// <summary>
    /// Releases the resources used by the object.
    /// </summary>
    public void Dispose() => m_registration?.Dispose();

    #endregion

    #region Public Properties
    /// <summary>
    /// Returns the task.
    /// </summary>
    public Task<T> Task => m_tcs.Task;
    
    /// <summary>
    /// Complete the task with the specified result value.
    /// </summary>
    public void Completed(T result) => m_tcs.TrySetResult(result);

    #endregion
}
