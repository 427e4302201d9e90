/*
 * Defines two RawEvent wrappers for the same device family, each holding its payload in a property
 * named deltarawevent, but of a different type. DeltaRawEvent adds a line number and line status
 * to the common fields, while DeltaTelemetryRawEvent carries only identifiers, data, serial number
 * and extra key/value pairs.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.Common.Model
{
    [Serializable]
    public class DeltaDVPSECommonEvent : RawEvent
    {
        public DeltaRawEvent deltarawevent { get; set; }
        public DeltaDVPSECommonEvent()
        {
            deltarawevent = new DeltaRawEvent();
        }

    }
    [Serializable]
    public class DeltaRawEvent
    {
        public int Id { get; set; }
        public int SensorId { get; set; }
        public string data { get; set; }
        public string DeviceSerialNumber { get; set; }
        /// <summary>
        /// LineNumber and Linestatus are plain ints defaulting to 0, and nothing here checks their
        /// range.
        /// </summary>
        public int LineNumber { get; set; }
        public int Linestatus { get; set; }

        public Dictionary<string, string> AdditionalData { get; set; }

        public DeltaRawEvent()
        {
            AdditionalData = new Dictionary<string, string>();
        }
    }

    [Serializable]
    public class DeltaDVSPETelemetryCommonEvent : RawEvent
    {
        public DeltaTelemetryRawEvent deltarawevent { get; set; }
        public DeltaDVSPETelemetryCommonEvent()
        {
            // Keeps deltarawevent non-null, so callers can write fields on it right after
            // construction.
            deltarawevent = new DeltaTelemetryRawEvent();
        }

    }
    [Serializable]
    public class DeltaTelemetryRawEvent
    {
        public int Id { get; set; }
        public int SensorId { get; set; }
        public string data { get; set; }
        public string DeviceSerialNumber { get; set; }

        public Dictionary<string, string> AdditionalData { get; set; }

        public DeltaTelemetryRawEvent()
        {
            AdditionalData = new Dictionary<string, string>();
        }
    }
}
