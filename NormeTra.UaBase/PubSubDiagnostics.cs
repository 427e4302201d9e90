using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Event arguments for updated diagnostics
    /// </summary>
    public class DataSetReaderDiagnosticsEventArgs : PubSubElementDiagnosticsEventArgs
    {

        /// <summary>
        /// Counts <see cref="DataSetMessage"/>s that failed to be processed
        /// </summary>
        public uint FailedDataSetMessagesCounter { get; set; }

        /// <summary>
        /// Counts decryption errors for all messages
        /// </summary>
        public uint DecryptionErrorsCounter { get; set; }

        /// <summary>
        /// Counts messages that have a lower sequence number than the <see cref="SequenceNumber"/>.
        /// </summary>
        public uint OutOfOrderMessagesCounter { get; set; }

        /// <summary>
        /// Counts the number of messages missed as determined by the difference between the <see cref="SequenceNumber"/> of the current message and the number of the last received message.
        /// </summary>
        public uint MissedMessagesBySequenceNumberCounter { get; set; }

        /// <summary>
        /// Counts the number of missed messages as determined by the set timeout that waits for messages to arrive.
        /// </summary>
        public uint MissedMessagesByTimeoutCounter { get; set; }

        /// <summary>
        /// Counts forced resets while the Publisher is sending <see cref="DataSetMessage.KeepAlive"/> <see cref="DataSetMessage"/>s (May indicate an operationally dependent permanent loss of messages).
        /// </summary>
        public uint ForcedKeyResetCounter { get; set; }
        
        /// <summary>
        /// The <see cref="DataSetMessage.SequenceNumber"/> of the <see cref="DataSetMessage"/>.
        /// </summary>
        public object SequenceNumber { get; set; }
        
        /// <summary>
        /// The <see cref="DataSetMessage.Status"/> of the <see cref="DataSetMessage"/>.
        /// </summary>
        public StatusCode StatusCode { get; set; }
        
        /// <summary>
        /// The <see cref="DataSetMessage.Version"/> of the <see cref="DataSetMessage"/>.
        /// </summary>
        public ConfigurationVersionDataType Version { get; set; }

        /// <summary>
        /// The id of the <see cref="AesCtrSecurityKey"/> used receiving the <see cref="DataSetMessage"/> for secured readers.
        /// </summary>
        public uint? SecurityTokenId { get; set; }

        /// <summary>
        /// Seconds available until the next <see cref="AesCtrSecurityKey"/> will expire for secured readers.
        /// </summary>
        public double? TimeToNextTokenId { get; set; }

        /// <summary>
        /// Instantiates an empty <see cref="DataSetReaderDiagnosticsEventArgs"/> instance.
        /// </summary>
        public DataSetReaderDiagnosticsEventArgs() { }

        /// <summary>
        /// Instantiates a <see cref="DataSetReaderDiagnosticsEventArgs"/> instance filled with the values of the given template.
        /// </summary>
        /// <param name="template">Seed values for the new instance.</param>
        public DataSetReaderDiagnosticsEventArgs(DataSetReaderDiagnosticsEventArgs template)
        {
            // The template must not be null. Every property is copied one by one, so a property
            // added to this class or its base must also be added here.
            this.FailedDataSetMessagesCounter = template.FailedDataSetMessagesCounter;
            this.DecryptionErrorsCounter = template.DecryptionErrorsCounter;
            this.OutOfOrderMessagesCounter = template.OutOfOrderMessagesCounter;
            this.MissedMessagesBySequenceNumberCounter = template.MissedMessagesBySequenceNumberCounter;
            this.MissedMessagesByTimeoutCounter = template.MissedMessagesByTimeoutCounter;
            this.ForcedKeyResetCounter = template.ForcedKeyResetCounter;
            this.SequenceNumber = template.SequenceNumber;
            this.StatusCode = template.StatusCode;
            this.Version = template.Version;
            this.SecurityTokenId = template.SecurityTokenId;
            this.TimeToNextTokenId = template.TimeToNextTokenId;
            // Status is declared in the base class, which has no copy constructor, so it is copied
            // here.
            this.Status = template.Status;
        }
    }

    /// <summary>
    /// Event arguments for diagnostics relating to <see cref="DataSetWriter"/>s.
    /// </summary>
    public class DataSetWriterDiagnosticsEventArgs : PubSubElementDiagnosticsEventArgs
    {
        /// <summary>
        /// Counts <see cref="DataSetMessage"/>s that failed to be processed
        /// </summary>
        public uint FailedDataSetMessagesCounter { get; set; }
        
        /// <summary>
        /// The <see cref="DataSetMessage.SequenceNumber"/> of the <see cref="DataSetMessage"/>.
        /// </summary>
        public object SequenceNumber { get; set; }

        /// <summary>
        /// The <see cref="DataSetMessage.Status"/> of the <see cref="DataSetMessage"/>.
        /// </summary>
        public StatusCode StatusCode { get; set; }

        /// <summary>
        /// The <see cref="DataSetMessage.Version"/> of the <see cref="DataSetMessage"/>.
        /// </summary>
        public ConfigurationVersionDataType Version { get; set; }

        /// <summary>
        /// Instantiates an empty <see cref="DataSetWriterDiagnosticsEventArgs"/> instance.
        /// </summary>
        public DataSetWriterDiagnosticsEventArgs() { }

        /// <summary>
        /// Instantiates a <see cref="DataSetWriterDiagnosticsEventArgs"/> instance filled with the values of the given template.
        /// </summary>
        /// <param name="template">Seed values for the new instance.</param>
        public DataSetWriterDiagnosticsEventArgs(DataSetWriterDiagnosticsEventArgs template)
        {
            // The template must not be null. Every property is copied one by one, so a property
            // added to this class or its base must also be added here.
            this.FailedDataSetMessagesCounter = template.FailedDataSetMessagesCounter;
            this.SequenceNumber = template.SequenceNumber;
            this.StatusCode = template.StatusCode;
            this.Version = template.Version;
            // Status is declared in the base class, which has no copy constructor, so it is copied
            // here.
            this.Status = template.Status;
        }
    }

    /// <summary>
    /// Event arguments for updated diagnostics
    /// </summary>
    public class PubSubConnectionDiagnosticsEventArgs : PubSubElementDiagnosticsEventArgs
    {
        /// <summary>
        /// The address by which the <see cref="PubSubConnection"/> communicates.
        /// </summary>
        public string ResolvedAddress { get; set; }

        /// <summary>
        ///  Instantiates an empty <see cref="PubSubConnectionDiagnosticsEventArgs"/> instance.
        /// </summary>
        public PubSubConnectionDiagnosticsEventArgs() : base() { }
    }

    /// <summary>
    /// Event arguments for diagnostics events.
    /// </summary>
    public class PubSubElementDiagnosticsEventArgs
    {
        /// <summary>
        /// The <see cref="StatusCode"/> of the PubSub element.
        /// </summary>
        public StatusCode Status { get; set; }
    }
}
