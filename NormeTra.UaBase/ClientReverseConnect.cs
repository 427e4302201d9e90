// The client side of reverse connect (OPC UA Part 6, 7.1.3), written from its callers in NormeTra.UaClient:
// a client listens on a URL and servers dial in; the connections that arrive are kept in groups per listening URL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Raises an event for each reverse connection that arrives and lists the groups of open ones.
    /// </summary>
    public interface IIncomingReverseConnectionEvent
    {
        event EventHandler<IncomingReverseConnectionGroupUpdateEventArgs> IncomingConnectionOpened;

        IEnumerable<IncomingReverseConnectionGroup> IncomingReverseConnections { get; }
    }

    /// <summary>
    /// The group a reverse connection arrived in.
    /// </summary>
    public class IncomingReverseConnectionGroupUpdateEventArgs : EventArgs
    {
        public IncomingReverseConnectionGroupUpdateEventArgs(IncomingReverseConnectionGroup group, IProtocolConnection connection)
        {
            Group = group;
            Connection = connection;
        }

        public IncomingReverseConnectionGroup Group { get; }

        public IProtocolConnection Connection { get; }
    }

    /// <summary>
    /// The reverse connections that arrived on one listening URL and are not used yet.
    /// </summary>
    public class IncomingReverseConnectionGroup
    {
        private readonly object m_lock = new object();
        private readonly List<IProtocolConnection> m_connections = new List<IProtocolConnection>();

        public IncomingReverseConnectionGroup(string url)
        {
            Url = url;
        }

        /// <summary>
        /// The URL the client listens on.
        /// </summary>
        public string Url { get; }

        public void Add(IProtocolConnection connection)
        {
            lock (m_lock) { m_connections.Add(connection); }
        }

        /// <summary>
        /// Takes the oldest connection not used yet (null when there is none).
        /// </summary>
        public IProtocolConnection Take()
        {
            lock (m_lock)
            {
                var connection = m_connections.FirstOrDefault();

                if (connection != null)
                {
                    m_connections.RemoveAt(0);
                }

                return connection;
            }
        }

        /// <summary>
        /// Drops the connections not used yet.
        /// </summary>
        public void Clear()
        {
            List<IProtocolConnection> connections;

            lock (m_lock)
            {
                connections = m_connections.ToList();
                m_connections.Clear();
            }

            foreach (var connection in connections)
            {
                connection.Dispose();
            }
        }
    }

    /// <summary>
    /// Opens the client's listeners for reverse connections and keeps the connections that arrive, one group per listening URL.
    /// </summary>
    public class ReverseConnectManager : IIncomingReverseConnectionEvent, IDisposable
    {
        private readonly object m_lock = new object();
        private readonly ApplicationInstanceBase m_application;
        private readonly Dictionary<string, IncomingReverseConnectionGroup> m_groups = new Dictionary<string, IncomingReverseConnectionGroup>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, IProtocolListener> m_listeners = new Dictionary<string, IProtocolListener>(StringComparer.OrdinalIgnoreCase);
        private readonly CancellationTokenSource m_cancellation = new CancellationTokenSource();

        public ReverseConnectManager(ApplicationInstanceBase application)
        {
            m_application = application ?? throw new ArgumentNullException(nameof(application));
        }

        public event EventHandler<IncomingReverseConnectionGroupUpdateEventArgs> IncomingConnectionOpened;

        public IEnumerable<IncomingReverseConnectionGroup> IncomingReverseConnections
        {
            get { lock (m_lock) { return m_groups.Values.ToList(); } }
        }

        /// <summary>
        /// Starts listening on the URL (once per URL).
        /// </summary>
        public void InitializeTransportListener(string url)
        {
            var uri = new Uri(url);

            lock (m_lock)
            {
                if (m_listeners.ContainsKey(url))
                {
                    return;
                }

                var factory = m_application.ProtocolFactory ?? new DefaultProtocolFactory();
                var listener = factory.CreateListener(factory.CreateListenerSettings(m_application, Profiles.UaTcpTransport, uri));
                var group = GetGroup(url);

                listener.ConnectionOpened += (sender, e) =>
                {
                    group.Add(e.Connection);
                    IncomingConnectionOpened?.Invoke(this, new IncomingReverseConnectionGroupUpdateEventArgs(group, e.Connection));
                };

                m_listeners.Add(url, listener);
                _ = listener.ListenAsync(m_cancellation.Token);
            }
        }

        /// <summary>
        /// The group of the connections that arrive on the URL.
        /// </summary>
        public IncomingReverseConnectionGroup GetConnectionGroup(string url)
        {
            lock (m_lock)
            {
                return GetGroup(url);
            }
        }

        private IncomingReverseConnectionGroup GetGroup(string url)
        {
            if (!m_groups.TryGetValue(url, out var group))
            {
                group = new IncomingReverseConnectionGroup(url);
                m_groups.Add(url, group);
            }

            return group;
        }

        public void Dispose()
        {
            m_cancellation.Cancel();

            lock (m_lock)
            {
                foreach (var listener in m_listeners.Values)
                {
                    listener.Dispose();
                }

                m_listeners.Clear();
            }
        }
    }
}
