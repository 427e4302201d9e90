namespace NormeTra.UaBase
{
    /// <summary>
    /// Holds diagnostic information regarding a reader group.
    /// </summary>
    public class ReaderGroupDiagnosticsEventArgs : PubSubElementDiagnosticsEventArgs
    {
        /// <summary>
        /// Controls the number of network messages received by the reader group
        /// excluding malformed or invalid ones.
        /// </summary>
        public uint ReceivedNetworkMessagesCounter { get; set; }

        /// <summary>
        /// Controls the number of malformed or invalid network messages received by the
        /// reader group.
        /// </summary>
        public uint ReceivedInvalidNetworkMessagesCounter { get; set; }

        /// <summary>
        /// Controls the number of decryption operations that failed for the reader group.
        /// </summary>
        public uint DecryptionErrorsCounter { get; set; }
    }
}
