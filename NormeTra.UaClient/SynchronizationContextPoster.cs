/*
 * Runs callbacks on a captured SynchronizationContext, or inline when no context was captured.
 * Once disposed, it silently drops posted callbacks. Dispose swaps in a sentinel context that Post
 * compares by reference. The RunAsync overloads wrap a callback in a task that completes with the
 * callback's result or exception, so the caller can await work posted to the context.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using NormeTra.UaBase;

namespace NormeTra.UaClient;

internal class SynchronizationContextPoster : IDisposable
{
	private static readonly SynchronizationContext s_disposed = new SynchronizationContext();

	private SynchronizationContext m_synchronizationContext;

	public SynchronizationContextPoster(SynchronizationContext synchronizationContext)
	{
		m_synchronizationContext = synchronizationContext;
	}

	public static SynchronizationContextPoster Create()
	{
		return new SynchronizationContextPoster(SynchronizationContext.Current);
	}

	public void Post(SendOrPostCallback d, object state)
	{
		SynchronizationContext synchronizationContext = m_synchronizationContext;
		if (synchronizationContext == null)
		{
			d(state);
		}
		else if (synchronizationContext != s_disposed)
		{
			m_synchronizationContext.Post(d, state);
		}
	}

	public void Post(Action action)
	{
		SynchronizationContext synchronizationContext = m_synchronizationContext;
		if (synchronizationContext == null)
		{
			action();
		}
		else if (synchronizationContext != s_disposed)
		{
			m_synchronizationContext.Post(delegate(object a)
			{
				((Action)a)();
			}, action);
		}
	}

	public void Dispose()
	{
		Interlocked.Exchange(ref m_synchronizationContext, s_disposed);
	}

	public Task<T> RunAsync<T>(Func<T> func, TaskCreationOptions options = TaskCreationOptions.RunContinuationsAsynchronously)
	{
		// RunContinuationsAsynchronously, the default, keeps awaiting code from running inline
		// inside TrySetResult on the context's thread.
		TaskCompletionSource<T> tcs = new TaskCompletionSource<T>(options);
		// Without a context the callback runs synchronously here, so the returned task is already
		// finished. After disposal the callback is dropped and the task stays incomplete.
		Post(delegate
		{
			try
			{
				T result = func();
				tcs.TrySetResult(result);
			}
			catch (Exception ex)
			{
				tcs.TrySetException(ex);
			}
		}, null);
		return tcs.Task;
	}

	public Task RunAsync(Action func, TaskCreationOptions options = TaskCreationOptions.RunContinuationsAsynchronously)
	{
		TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>(options);
		Post(delegate
		{
			try
			{
				func();
				tcs.TrySetResult(result: true);
			}
			catch (Exception exception)
			{
				tcs.TrySetException(exception);
			}
		}, null);
		return tcs.Task;
	}

	public Task<T> RunAsync<T>(Func<Task<T>> func)
	{
		// When a context is set, a task-returning function is passed to the context's RunAsync;
		// otherwise it runs directly on the caller.
		SynchronizationContext synchronizationContext = m_synchronizationContext;
		if (synchronizationContext != null)
		{
			return synchronizationContext.RunAsync(func);
		}
		return func();
	}
}
