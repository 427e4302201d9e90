/*
 * OpcEvents wraps an OpcRawEvents under OpcRawEvent, the same property name as in
 * BrotherOpcEvents; the payload holds a DateTime stamp along with data, serial number and extra
 * key/value pairs.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.Common.Model
{
    [Serializable]
    public class OpcEvents: RawEvent
    {
        public OpcRawEvents OpcRawEvent { get; set; }
        public OpcEvents()
        {
            OpcRawEvent = new OpcRawEvents();
        }
    }

    [Serializable]
    public class OpcRawEvents
    {
        public int Id { get; set; }
        public int SensorId { get; set; }
        public string data { get; set; }
        public DateTime DateTime { get; set; }
        public string DeviceSerialNumber { get; set; }
        public Dictionary<string, string> AdditionalData { get; set; }

        public OpcRawEvents()
        {
            // Empty dictionary, not null, after construction.
            AdditionalData = new Dictionary<string, string>();
        }
    }
}
