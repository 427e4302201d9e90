#region ServerConnectionStatus Class

namespace NormeTra.UaClient
{
    /// <summary>
    /// Provides the set of possible server states.
    /// </summary>
    public enum ServerConnectionStatus
    {
        /// <summary>
        /// The server is not connected.
        /// The protocol considers the client as connection level down.
        /// </summary>
        Disconnected,

        /// <summary>
        /// The server is connected.
        /// The protocol considers the client as running.
        /// </summary>
        Connected,

        /// <summary>
        /// No response from the server within the watch dog timeout.
        /// Client is still connected but there could be problems.
        /// </summary>
        ConnectionWarningWatchdogTimeout,

        /// <summary>
        /// There was an error which requires a session reconnect.
        /// </summary>
        ConnectionErrorClientReconnect,

        /// <summary>
        /// The server is shutting down.
        /// The server announced a shutdown.
        /// </summary>
        ServerShutdownInProgress,

        /// <summary>
        /// The server is in shutdown process.
        /// The server is no longer available.
        /// </summary>
        ServerShutdown,

        /// <summary>
        /// The server announced a session close and the session is recreated automatically.
        /// </summary>
        SessionAutomaticallyRecreated,

        /// <summary>
        /// The client is connecting to the server for the first time.
        /// </summary>
        Connecting,

        /// <summary>
        /// The License of the Server is expired.
        /// </summary>
        LicenseExpired
    }

    /// <summary>
    /// A delegate used when handling ServerConnectionStatusUpdate event from the Session class
    /// </summary>
    /// <param name="sender">the session sending the event</param>
    /// <param name="e">Event Arguments that includes the new status and the reason for the change, if available it includes also the request handle of the service request causng the reason if available.</param>
    public delegate void ServerConnectionStatusUpdateEventHandler(Session sender, ServerConnectionStatusUpdateEventArgs e);

    #endregion
}
