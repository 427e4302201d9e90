// Small result types and helpers of the client, written from their callers in NormeTra.UaClient.
using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// The servers found by FindServersOnNetwork and the time the server last reset its record counter.
    /// </summary>
    public class FindServersOnNetworkResult
    {
        public List<ServerOnNetwork> Servers { get; set; }

        public DateTime LastCounterResetTime { get; set; }
    }

    /// <summary>
    /// The outcome of moving one subscription from another session to this one.
    /// </summary>
    public class TransferFromSessionResult
    {
        public Subscription Subscription { get; set; }

        public StatusCode StatusCode { get; set; }

        public UInt32Collection AvailableSequenceNumbers { get; set; }
    }

    /// <summary>
    /// What the server said about the node types and the filter of a query.
    /// </summary>
    public class QueryValidationResult
    {
        public ParsingResultCollection Results { get; set; }

        public ContentFilterResult FilterResult { get; set; }
    }

    /// <summary>
    /// The transport profiles of OPC UA (Part 7) and the canonical form of their URIs.
    /// </summary>
    public static class TransportProfiles
    {
        public const string UaTcp = "http://opcfoundation.org/UA-Profile/Transport/uatcp-uasc-uabinary";
        public const string HttpsBinary = "http://opcfoundation.org/UA-Profile/Transport/https-uabinary";
        public const string WssBinary = "http://opcfoundation.org/UA-Profile/Transport/wss-uasc-uabinary";
        public const string WssJson = "http://opcfoundation.org/UA-Profile/Transport/wss-uajson";

        private static readonly string[] s_known = { UaTcp, HttpsBinary, WssBinary, WssJson };

        /// <summary>
        /// Returns the canonical URI of a known profile written with other case, spaces or a trailing slash; other URIs unchanged.
        /// </summary>
        public static string NormalizeUri(string profileUri)
        {
            // Null, empty and whitespace-only input is returned unchanged.
            if (string.IsNullOrWhiteSpace(profileUri))
            {
                return profileUri;
            }

            // Surrounding whitespace and every trailing slash are removed before the compare. For
            // example, the UaTcp URI in upper case with a leading space and two trailing slashes
            // returns the UaTcp constant.
            var trimmed = profileUri.Trim().TrimEnd('/');

            foreach (var known in s_known)
            {
                // The comparison is ordinal and ignores case, so the current culture has no effect
                // on it.
                if (string.Equals(known, trimmed, StringComparison.OrdinalIgnoreCase))
                {
                    return known;
                }
            }

            // A URI that matches no known profile is returned exactly as passed, including its
            // spaces and slashes.
            return profileUri;
        }
    }
}

namespace NormeTra.UaClient
{
    /// <summary>
    /// Answers questions about the type hierarchy of a server (implemented by CacheManager).
    /// </summary>
    public interface ITypeTable
    {
    }

    /// <summary>
    /// Marks a model property as a collection of the children reached over a reference type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class UaCollectionAttribute : System.Attribute
    {
        public UaCollectionAttribute(string referenceTypeId)
        {
            // The string is parsed once, when the attribute instance is created.
            ExpandedNodeId = ExpandedNodeId.Parse(referenceTypeId);
        }

        /// <summary>
        /// The reference type that leads to the children.
        /// </summary>
        public ExpandedNodeId ExpandedNodeId { get; }
    }

    /// <summary>
    /// A queue of jobs of type T worked off one at a time, in order, on the application thread pool.
    /// </summary>
    public class JobQueue<T>
    {
        private readonly object m_lock = new object();
        private readonly Queue<(T Job, Action<T> Handler)> m_jobs = new Queue<(T, Action<T>)>();
        private bool m_working;

        public JobQueue(ApplicationThreadPool threadPool)
        {
            ThreadPool = threadPool;
        }

        public ApplicationThreadPool ThreadPool { get; }

        /// <summary>
        /// Queues the job for the handler and starts a worker if none runs.
        /// </summary>
        public StatusCode TryEnqueue(T job, Action<T> handler)
        {
            // Only the handler is checked; a null or default job is queued as given.
            if (handler == null)
            {
                return StatusCodes.BadInvalidArgument;
            }

            lock (m_lock)
            {
                m_jobs.Enqueue((job, handler));

                // The running worker takes this job before it exits, because it re-checks the
                // queue under the same lock.
                if (m_working)
                {
                    return StatusCodes.Good;
                }

                // At most one worker runs at a time, so jobs are handled one after another in
                // enqueue order.
                m_working = true;
            }

            if (ThreadPool != null)
            {
                // Without an ApplicationThreadPool the worker runs on the .NET thread pool.
                ThreadPool.Queue(null, (state, error) => Work());
            }
            else
            {
                System.Threading.ThreadPool.QueueUserWorkItem(_ => Work());
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Drops the jobs not started yet.
        /// </summary>
        public void Clear()
        {
            // A job that has already been dequeued still runs; the worker stops at its next empty
            // check.
            lock (m_lock)
            {
                m_jobs.Clear();
            }
        }

        private void Work()
        {
            while (true)
            {
                (T Job, Action<T> Handler) next;

                lock (m_lock)
                {
                    if (m_jobs.Count == 0)
                    {
                        // The worker clears m_working under the same lock in which it finds the
                        // queue empty. A concurrent TryEnqueue therefore either adds its job
                        // before this check, and the job is picked up, or sees m_working false and
                        // starts a new worker.
                        m_working = false;
                        return;
                    }

                    next = m_jobs.Dequeue();
                }

                // A throwing handler is logged and the loop continues with the next job.
                try
                {
                    next.Handler(next.Job);
                }
                catch (Exception e)
                {
                    TraceClientModuleInfo.Error(e, "Unexpected error in a queued job.");
                }
            }
        }
    }
}
