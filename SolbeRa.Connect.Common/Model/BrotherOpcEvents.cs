/*
 * Follows the same wrapper-and-payload layout as the other device events: BrotherOpcEvents holds a
 * BrotherOpcRawEvents under OpcRawEvent, and the payload carries a DateTime alongside data and the
 * device serial number.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.Common.Model
{
    [Serializable]
    public class BrotherOpcEvents: RawEvent
    {
        public BrotherOpcRawEvents OpcRawEvent { get; set; }
        public BrotherOpcEvents()
        {
            // Created here so OpcRawEvent is non-null on a fresh instance.
            OpcRawEvent = new BrotherOpcRawEvents();
        }
    }

    [Serializable]
    public class BrotherOpcRawEvents
    {
        public int Id { get; set; }
        public int SensorId { get; set; }
        public string data { get; set; }
        public DateTime DateTime { get; set; }
        public string DeviceSerialNumber { get; set; }
        public Dictionary<string,string> AdditionalData { get; set; }

        public BrotherOpcRawEvents()
        {
            AdditionalData = new Dictionary<string, string>();
        }
    }
}
