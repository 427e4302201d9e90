// The base of the helpers that call methods of a server's objects over a session
// (FileMethodHelper, FileDirectoryMethodHelper, TrustListManagement, CertificateDirectoryClient, ...), written from its callers.
using System;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Holds the session a helper calls methods over: the caller's own session, or one the helper connects to EndpointUrl and closes itself.
    /// </summary>
    public class SessionMethodHelper : IDisposable
    {
        /// <summary>
        /// A helper that connects its own session to EndpointUrl when first called.
        /// </summary>
        public SessionMethodHelper(ApplicationInstanceBase application)
        {
            // A null application falls back to ApplicationInstanceBase.Default, which BeginConnect
            // hands to the session it creates.
            Application = application ?? ApplicationInstanceBase.Default;
            // The session BeginConnect creates later belongs to this helper, so Disconnect and
            // Dispose close it.
            MustCloseSession = true;
        }

        /// <summary>
        /// A helper that calls over the caller's session (which it does not close).
        /// </summary>
        public SessionMethodHelper(Session session)
        {
            // MustCloseSession stays false, so Disconnect and Dispose leave this session to the
            // caller.
            Session = session ?? throw new ArgumentNullException(nameof(session));
            Application = session.Application;
        }

        /// <summary>
        /// The application the helper's own session belongs to.
        /// </summary>
        public ApplicationInstanceBase Application { get; private set; }

        /// <summary>
        /// The session the methods are called over.
        /// </summary>
        public Session Session { get; protected set; }

        /// <summary>
        /// The URL the helper connects its own session to.
        /// </summary>
        public string EndpointUrl { get; set; }

        /// <summary>
        /// True when the helper created the session and so closes it.
        /// </summary>
        public bool MustCloseSession { get; private set; }

        /// <summary>
        /// True when the session is connected.
        /// </summary>
        public bool IsConnected => Session != null && Session.ConnectionStatus == ServerConnectionStatus.Connected;

        /// <summary>
        /// The request settings of the session (a default set while there is none).
        /// </summary>
        public RequestSettings DefaultRequestSettings => Session?.DefaultRequestSettings ?? m_defaultRequestSettings;

        /// <summary>
        /// The timeout of the helper's operations, in milliseconds.
        /// </summary>
        public int DefaultTimeout => DefaultRequestSettings.OperationTimeout;

        /// <summary>
        /// Connects the helper's own session to EndpointUrl (creating it first).
        /// </summary>
        public IAsyncResult BeginConnect(AsyncCallback callback, object callbackData)
        {
            // The URL is checked before any session is made, so a missing URL throws
            // StatusException with BadConfigurationError and leaves Session unchanged.
            if (string.IsNullOrEmpty(EndpointUrl))
            {
                throw new StatusException(StatusCodes.BadConfigurationError, "No session was given and no EndpointUrl is set.");
            }

            // An existing Session is reused, whether the caller passed it in or an earlier call
            // created it. Only a session made here is marked for closing, so a caller's session
            // connected by this method is still left open by Disconnect and Dispose.
            if (Session == null)
            {
                Session = new Session(Application);
                MustCloseSession = true;
            }

            return Session.BeginConnect(EndpointUrl, SecuritySelection.BestAvailable, null, RetryInitialConnect.No, null, callback, callbackData);
        }

        /// <summary>
        /// Disconnects the session if the helper created it.
        /// </summary>
        public void Disconnect()
        {
            // A caller's session is never disconnected here, even if this helper connected it.
            if (MustCloseSession && Session != null)
            {
                Session.Disconnect();
            }
        }

        /// <summary>
        /// Disconnects and releases the helper's own session.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disconnects and releases the helper's own session.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Only a session this helper owns is disposed. Session is then set to null, so a later
            // BeginConnect creates a fresh one and DefaultRequestSettings falls back to the
            // helper's own settings. Nothing is released when disposing is false.
            if (disposing && MustCloseSession && Session != null)
            {
                Session.Dispose();
                Session = null;
            }
        }

        /// <summary>
        /// Used while Session is null, so DefaultRequestSettings and DefaultTimeout never read
        /// through a null session.
        /// </summary>
        private readonly RequestSettings m_defaultRequestSettings = new RequestSettings();
    }
}
