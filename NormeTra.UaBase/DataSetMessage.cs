/*
 * Represents one dataset message as a base record of header fields, plus four nested sealed
 * subclasses that add the payload: an array of field values, ushort-keyed value pairs, event field
 * variants, or nothing for keep-alive. Because the base constructor is private, only these nested
 * classes can create instances. SequenceNumberToUInt16 reduces the loosely typed sequence number
 * to 16 bits and uses a status code to report whether that was exact.
 */
using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{

    /// <summary>
    /// A DataSetMessage
    /// </summary>
    public class DataSetMessage
    {

        public ushort DataSetWriterId { get; set; }

        public string DataSetWriterName { get; set; }

        public Variant PublisherId { get; set; }

        public string WriterGroupName { get; set; }

        /// <summary>
        /// Held as object so that either a 16-bit or a 32-bit number can be carried; the setter
        /// throws ArgumentException for anything else, so readers may assume null, ushort or uint.
        /// </summary>
        private object m_sequenceNumber;

        public object SequenceNumber
        {
            get
            {
                return m_sequenceNumber;
            }
            set
            {
                if (value == null || value is ushort || value is uint)
                {
                    m_sequenceNumber = value;
                    return;
                }
                throw new ArgumentException("The value may only be null or of the type ushort or uint.", nameof(value));
            }
        }

        public DateTime Timestamp { get; set; }

        public ushort Picoseconds { get; set; }

        public StatusCode Status { get; set; }

        public ConfigurationVersionDataType Version { get; set; }

        public Guid DataSetClassId { get; set; }

        public DataSetMetaDataType MetaData { get; set; }

        private DataSetMessage() { }

        /// <summary>
        /// A ushort is returned unchanged with Good. A uint of 300 gives 300 with Good. A uint of
        /// 70000 keeps its low 16 bits, 70000 - 65536 = 4464, with GoodClamped. Null or any other
        /// type gives 0 with BadNoData.
        /// </summary>
        public static ushort SequenceNumberToUInt16(object sequenceNumber, out StatusCode statusCode)
        {
            switch (sequenceNumber)
            {
                case ushort value:
                    statusCode = StatusCodes.Good;
                    return value;

                case uint value when value <= ushort.MaxValue:
                    statusCode = StatusCodes.Good;
                    return (ushort)value;

                case uint outOfRangeValue:
                    statusCode = StatusCodes.GoodClamped;
                    return (ushort)(outOfRangeValue & 0xffff);

                default:
                    statusCode = StatusCodes.BadNoData;
                    return 0;
            }
        }

        public sealed class DataKeyFrame : DataSetMessage
        {
            public DataValue[] DataSetFields { get; set; }

            public DataKeyFrame() : base() { }
        }

        public sealed class DataDeltaFrame : DataSetMessage
        {
            public KeyValuePair<ushort, DataValue>[] DeltaFrameFields { get; set; }

            public DataDeltaFrame() : base() { }
        }

        public sealed class Event : DataSetMessage
        {
            public Variant[] EventFields { get; set; }

            public Event() : base() { }
        }

        public sealed class KeepAlive : DataSetMessage
        {
            public KeepAlive() : base() { }
        }
    }
}
