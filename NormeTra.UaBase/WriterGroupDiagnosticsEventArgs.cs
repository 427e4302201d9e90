namespace NormeTra.UaBase
{
    /// <summary>
    /// Holds diagnostic information regarding a writer group.
    /// </summary>
    public class WriterGroupDiagnosticsEventArgs : PubSubElementDiagnosticsEventArgs
    {
        /// <summary>
        /// Controls the number of successful sent network messages.
        /// </summary>
        public uint SentNetworkMessagesCounter { get; set; }

        /// <summary>
        /// Controls the number of failed network message transfers due to network errors
        /// e.g. Transport Profile errors.
        /// </summary>
        public uint FailedTransmissionsCounter  { get; set; }

        /// <summary>
        /// Controls the number of failed encryption operations of network messages.
        /// </summary>
        public uint EncryptionErrorsCounter { get; set; }


        /// <summary>
        /// Controls the SecurityTokenId currently used on this writer group.
        /// Is null if not using encryption.
        /// </summary>
        public uint? SecurityTokenId { get; set; }

        /// <summary>
        /// Controls the timespan to the next SecurityTokenId.
        /// This value is only valid for KeyRolloverType TimeBased and FutureKeyCount zero. 
        /// Fortunately this is often the case.
        /// </summary>
        public double? TimeToNextTokenId { get; set; }
    }
}
