/*
 * Helpers that tie the lifetime of IDisposable values to a container. A value is disposed when it
 * is replaced, when it is removed, or when its container is disposed. A value handed to a
 * container that is already disposed is disposed at once. State is swapped under a lock or with
 * Interlocked, and each Dispose call runs after the swap, outside any lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace NormeTra.UaClient;

internal class DictionaryDisposable<TKey> : IDisposable
{
	private readonly object m_lock = new object();

	private Dictionary<TKey, IDisposable> m_dictionary = new Dictionary<TKey, IDisposable>();

	public TKey[] Keys
	{
		get
		{
			lock (m_lock)
			{
				return m_dictionary.Keys.ToArray();
			}
		}
	}

	public void Set(TKey key, IDisposable value)
	{
		IDisposable disposable;
		lock (m_lock)
		{
			if (m_dictionary == null)
			{
				disposable = value;
			}
			else
			{
				// Any previous value for the key is disposed after the lock is released; for
				// example, Set(k, a) followed by Set(k, b) disposes a. Setting the same instance
				// again throws.
				m_dictionary.TryGetValue(key, out var previous);
				m_dictionary[key] = value;
				if (value == previous)
				{
					throw new InvalidOperationException("Disposable was added twice to a DictionaryDisposable");
				}
				disposable = previous;
			}
		}
		disposable?.Dispose();
	}

	public bool Remove(TKey key)
	{
		IDisposable disposable;
		bool result;
		lock (m_lock)
		{
			if (m_dictionary != null && m_dictionary.TryGetValue(key, out disposable))
			{
				result = m_dictionary.Remove(key);
			}
			else
			{
				disposable = null;
				result = false;
			}
		}
		disposable?.Dispose();
		return result;
	}

	public void Clear()
	{
		IDisposable[] array;
		lock (m_lock)
		{
			array = m_dictionary.Values.ToArray();
			m_dictionary.Clear();
		}
		foreach (IDisposable obj in array)
		{
			obj.Dispose();
		}
	}

	public void Dispose()
	{
		Dictionary<TKey, IDisposable> dictionary;
		lock (m_lock)
		{
			// A null dictionary marks the container as disposed. After that, Set disposes its
			// value at once and Remove returns false.
			dictionary = m_dictionary;
			m_dictionary = null;
		}
		if (dictionary != null)
		{
			foreach (IDisposable item in dictionary.Values)
			{
				item.Dispose();
			}
		}
	}
}

internal class CompositeDisposable : IDisposable
{
	private readonly DictionaryDisposable<IDisposable> m_dictionary = new DictionaryDisposable<IDisposable>();

	public void Add(IDisposable disposable)
	{
		// Each disposable is its own key, so adding the same instance twice reaches the duplicate
		// check in Set.
		m_dictionary.Set(disposable, disposable);
	}

	public bool Remove(IDisposable disposable)
	{
		return m_dictionary.Remove(disposable);
	}

	public void Clear()
	{
		m_dictionary.Clear();
	}

	public void Dispose()
	{
		m_dictionary.Dispose();
	}
}

internal class SerialDisposable : IDisposable
{
	/// <summary>
	/// Sentinel stored by Dispose. The getter reports it as null, so callers never receive it.
	/// </summary>
	private static readonly IDisposable s_alreadyDisposed = new AnonymousDisposable(delegate
	{
	});

	private readonly object m_lock = new object();

	private IDisposable m_disposable;

	public IDisposable Disposable
	{
		get
		{
			IDisposable disposable = m_disposable;
			if (disposable != s_alreadyDisposed)
			{
				return disposable;
			}
			return null;
		}
		set
		{
			IDisposable disposable;
			lock (m_lock)
			{
				// After disposal, a new value is disposed at once instead of being kept. Otherwise
				// the old value is swapped out and disposed.
				if (m_disposable == s_alreadyDisposed)
				{
					disposable = value;
				}
				else
				{
					disposable = m_disposable;
					m_disposable = value;
				}
			}
			disposable?.Dispose();
		}
	}

	public void Dispose()
	{
		IDisposable disposable;
		lock (m_lock)
		{
			disposable = m_disposable;
			m_disposable = s_alreadyDisposed;
		}
		disposable?.Dispose();
	}
}

internal class SingleAssignmentDisposable : IDisposable
{
	private static readonly IDisposable s_alreadyDisposed = new AnonymousDisposable(delegate
	{
	});

	private IDisposable m_disposable;

	public IDisposable Disposable
	{
		get
		{
			IDisposable disposable = m_disposable;
			if (disposable != s_alreadyDisposed)
			{
				return disposable;
			}
			return null;
		}
		set
		{
			// Only an assignment into a null slot succeeds. If the slot holds the disposed
			// sentinel, the new value is disposed; any other existing value throws.
			IDisposable disposable = Interlocked.CompareExchange(ref m_disposable, value, null);
			if (disposable == null)
			{
				return;
			}
			if (disposable != s_alreadyDisposed)
			{
				throw new InvalidOperationException("Disposable property was already assigned before.");
			}
			value?.Dispose();
		}
	}

	public void Dispose()
	{
		// Only the first call gets the assigned value back and disposes it. Later calls only get
		// the no-op sentinel back.
		Interlocked.Exchange(ref m_disposable, s_alreadyDisposed)?.Dispose();
	}
}

internal class AnonymousDisposable : IDisposable
{
	private Action m_action;

	public AnonymousDisposable(Action action)
	{
		m_action = action;
	}

	public void Dispose()
	{
		// Swapping the action out before invoking it makes it run at most once, even when Dispose
		// is called repeatedly or concurrently.
		Interlocked.Exchange(ref m_action, null)?.Invoke();
	}
}

internal class EmptyDisposable : IDisposable
{
	/// <summary>
	/// Shared no-op instance, for places where a disposable is needed but nothing has to be
	/// released.
	/// </summary>
	public static IDisposable Instance { get; } = new EmptyDisposable();

	private EmptyDisposable()
	{
	}

	public void Dispose()
	{
	}
}
