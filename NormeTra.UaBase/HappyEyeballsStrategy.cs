using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Implementation of the Happy Eyeballs Strategy.
    /// </summary>
    internal static class HappyEyeballsStrategy
    {
        /// <summary>
        /// Invokes an delegate in the provided sequential order and returns the result of the first task that succeeds.
        /// </summary>
        /// <param name="source">Sequentially ordered list of items on which the task will be applied.</param>
        /// <param name="func">Task that will be applied to each item.</param>
        /// <param name="dispose">Delegate used to cleanup remaining tasks that are still pending when the result is found.</param>
        /// <param name="delay">Overwrite the default delay implementation, which waits a fixed time multiplied by the index of the attempt.</param>
        public static async Task<TResult> InvokeAsync<TSource, TResult>(IEnumerable<TSource> source, Func<TSource, CancellationToken, Task<TResult>> func, Action<TResult> dispose, Func<int, CancellationToken, Task>? delay = null)
        {
            var tasks = new List<Task<TResult>>();
            
            int index = 0;
            delay ??= DefaultDelay;
            
            var cancellationTokenSource = new CancellationTokenSource();
            
            Task<TResult>? lastTask = null;
            
            foreach (var element in source)
            {
                var task = InvokeSingleAsync(lastTask, element, func, delay, index, cancellationTokenSource);
                tasks.Add(task);
                lastTask = task;
                
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    break;
                }

                index++;
            }
            
            lastTask = null;

            while (tasks.Any())
            {
                var finishedTask = await Task.WhenAny(tasks).ConfigureAwait(false);
                tasks.Remove(finishedTask);
                
                if (!finishedTask.IsCanceled && !finishedTask.IsFaulted)
                {
                    cancellationTokenSource.Cancel();
                    _ = CleanupRemainingTasksAsync(tasks, dispose);
                    return await finishedTask.ConfigureAwait(false);
                }

                lastTask = finishedTask;
            }
            
            return await lastTask!.ConfigureAwait(false);
        }

        /// <summary>
        /// Calls the delegate func with the provided element. Starts the task after an calculated delay of (delay * index). 
        /// </summary>
        /// <param name="last">Possible task, that was spawned for the previous element.</param>
        /// <param name="element">Element provided to the delegate.</param>
        /// <param name="func">Delegate that will be invoked (possibly delayed).</param>
        /// <param name="delay">Delegate that returns some time to wait.</param>
        /// <param name="index">Sequential index of the actual element.</param>
        /// <param name="cts">Cancellation token source.</param>
        private static async Task<TResult> InvokeSingleAsync<TSource, TResult>(Task? last, TSource element, Func<TSource, CancellationToken, Task<TResult>> func, Func<int, CancellationToken, Task> delay, int index, CancellationTokenSource cts)
        {
            CancellationToken token = cts.Token;
            
            if (last != null && await Task.WhenAny(last, delay(index, token)).ConfigureAwait(false) == last && !last.IsFaulted && !last.IsCanceled)
            {
                throw new OperationCanceledException();
            }

            token.ThrowIfCancellationRequested();
            
            var result = await func(element, token).ConfigureAwait(false);

            cts.Cancel();
            
            return result;
        }

        /// <summary>
        /// Waits for the remaining tasks and disposes the result using the provided delegate.
        /// </summary>
        private static async Task CleanupRemainingTasksAsync<TResult>(List<Task<TResult>> tasks, Action<TResult> dispose)
        {
            while (tasks.Any())
            {
                var finishedTask = await Task.WhenAny(tasks).ConfigureAwait(false);
                tasks.Remove(finishedTask);

                if (!finishedTask.IsCanceled && !finishedTask.IsFaulted)
                {
                    var result = await finishedTask.ConfigureAwait(false);
                    try
                    {
                        dispose(result);
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }
            }
        }

        /// <summary>
        /// Default delay implementation. Waits a fixed time multiplied by the index of the attempt.
        /// </summary>
        /// <param name="index">Index of the actual attempt.</param>
        /// <param name="token">Cancellation token.</param>
        private static Task DefaultDelay(int index, CancellationToken token)
        {
            return Task.Delay(s_delay * index, token);
        }
        static private readonly int s_delay = 50;
    }
}
