using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A protocol listener settings object.
    /// </summary>
    public class ProtocolListenerSettings
    {
        /// <summary>
        /// The maximum size of a message chunk accepted by the listener.
        /// </summary>
        public int MaxMessageChunkSize { get; set; }
    }

    /// <summary>
    /// Event arguments for the message received event.
    /// </summary>
    public class MessageReceivedEventArgs : EventArgs
    {
        #region Public Members

        /// <summary>
        /// Initializes the argument.
        /// </summary>
        public MessageReceivedEventArgs(IProtocolConnection connection, IProtocolMessage message)
        {
            // These properties are set only here, so every handler sees the same connection and
            // message.
            Connection = connection;
            Message    = message;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The connection that received the message.
        /// </summary>
        public IProtocolConnection Connection { get; private set; } 

        /// <summary>
        /// The message received.
        /// </summary>
        public IProtocolMessage Message { get; private set; }
        #endregion
    }

    /// <summary>
    /// Event arguments for the connection state change event.
    /// </summary>
    public class ConnectionStateChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the event.
        /// </summary>
        public ConnectionStateChangeEventArgs(IProtocolConnection connection, StatusCode error)
        {
            // Error carries the status that went with the connection's change of state.
            Connection = connection;
            Error      = error;
        }

        public IProtocolConnection Connection { get; private set; } 

        public StatusCode Error { get; private set; } 
    }
}
