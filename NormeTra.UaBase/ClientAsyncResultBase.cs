// The base of the client's asynchronous operation states, written from its callers in NormeTra.UaClient (which names it NormeTra.UaBase.AsyncResultBase).
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The state of an asynchronous operation: completes once, signals its waiters and calls its callback.
    /// </summary>
    public class AsyncResultBase : IAsyncResult, IDisposable
    {
        private readonly object m_lock = new object();
        private readonly AsyncCallback m_callback;
        private object m_callbackData;
        private readonly int m_timeout;
        /// <summary>
        /// Dispose sets this to null under the lock, which is why OperationCompleted uses a
        /// null-conditional Set.
        /// </summary>
        private ManualResetEvent m_waitHandle = new ManualResetEvent(false);
        private bool m_isCompleted;

        /// <summary>
        /// Creates the state of an operation that ends within timeout milliseconds (none if timeout &lt;= 0).
        /// </summary>
        public AsyncResultBase(AsyncCallback callback, object callbackData, int timeout)
        {
            m_callback = callback;
            m_callbackData = callbackData;
            m_timeout = timeout;
        }

        /// <summary>
        /// The object passed by the caller of the Begin method.
        /// </summary>
        public object AsyncState
        {
            get { return m_callbackData; }
            set { m_callbackData = value; }
        }

        /// <summary>
        /// Signalled when the operation completes.
        /// </summary>
        public WaitHandle AsyncWaitHandle => m_waitHandle;

        /// <summary>
        /// Operations complete on another thread.
        /// </summary>
        public bool CompletedSynchronously => false;

        /// <summary>
        /// True once the operation has completed or failed.
        /// </summary>
        public bool IsCompleted
        {
            get { lock (m_lock) { return m_isCompleted; } }
        }

        /// <summary>
        /// The error the operation failed with, if any.
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// Marks the operation completed, wakes the waiters and calls the callback.
        /// </summary>
        public void OperationCompleted()
        {
            lock (m_lock)
            {
                // A second completion is ignored, so waiters are woken and the callback runs at
                // most once.
                if (m_isCompleted)
                {
                    return;
                }

                m_isCompleted = true;
                m_waitHandle?.Set();
            }

            // Invoked outside the lock so the callback's own code never runs while the lock is
            // held.
            m_callback?.Invoke(this);
        }

        /// <summary>
        /// Completes the operation with an error.
        /// </summary>
        public void Fault(Exception e)
        {
            // Set before completing, so a waiter released by the handle finds the error.
            Exception = e;
            OperationCompleted();
        }

        /// <summary>
        /// Completes the operation with a bad status.
        /// </summary>
        public void Fault(StatusCode error)
        {
            Fault(new StatusException(error));
        }

        /// <summary>
        /// Waits until the operation completes; throws BadTimeout past the timeout and rethrows the operation's error.
        /// </summary>
        public void WaitForComplete()
        {
            // A timeout of zero or less waits indefinitely; with 5000 the wait gives up after 5 s
            // and throws BadTimeout.
            if (!m_waitHandle.WaitOne(m_timeout > 0 ? m_timeout : Timeout.Infinite))
            {
                throw new StatusException(StatusCodes.BadTimeout, "The operation did not complete within {0} ms.", m_timeout);
            }

            if (Exception != null)
            {
                // Capture rethrows on the waiting thread and keeps the error's original stack
                // trace.
                ExceptionDispatchInfo.Capture(Exception).Throw();
            }
        }

        /// <summary>
        /// Waits for the operation behind an IAsyncResult returned by a Begin method.
        /// </summary>
        public static void WaitForComplete(IAsyncResult result)
        {
            // Only this class carries the wait handle and the error to wait on.
            if (!(result is AsyncResultBase asyncResult))
            {
                throw new ArgumentException("The IAsyncResult was not returned by a Begin method of this client.", nameof(result));
            }

            asyncResult.WaitForComplete();
        }

        /// <summary>
        /// Releases the wait handle.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the wait handle.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The class has no finalizer, so only an explicit Dispose releases the handle.
            if (!disposing)
            {
                return;
            }

            // Locked so that disposal cannot interleave with the Set in OperationCompleted.
            lock (m_lock)
            {
                m_waitHandle?.Dispose();
                m_waitHandle = null;
            }
        }
    }
}
