using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Contains the received data.
    /// </summary>
    public class TcpProtocolMessage : IProtocolMessage
    {
        /// <summary>
        /// The body is a view over the caller's buffer, not a copy of it. Handlers that keep it
        /// after the event returns must set DoNotReleaseBuffer.
        /// </summary>
        public TcpProtocolMessage(ArraySegment<byte> body)
        {
            Body = body;
            DoNotReleaseBuffer = false;
        }

        public ArraySegment<byte> Body { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether [do not release buffer].
        /// Normal behaviour is to release buffer after listen event MessageReceived or HeartbeatReceived has completed.
        /// </summary>
        /// <value><c>true</c> if [do not release buffer]; otherwise, <c>false</c>.</value>
        public bool DoNotReleaseBuffer { get; set; }
    }
}
