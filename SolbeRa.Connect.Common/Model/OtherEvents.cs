/*
 * Despite the plural name, RaspberryPiRawEvents is the RawEvent wrapper and RaspberryPiRawEvent is
 * the payload, exposed as RpEvents and carrying Id, SensorId, data, serial number and extra
 * key/value pairs.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.Common.Model
{
    [Serializable]
    public class RaspberryPiRawEvents: RawEvent
    {
        public RaspberryPiRawEvent RpEvents { get; set; }
        public RaspberryPiRawEvents()
        {
            // Keeps RpEvents non-null on new instances.
            RpEvents = new RaspberryPiRawEvent();
        }
    }

    [Serializable]
    public class RaspberryPiRawEvent
    {
        public int Id { get; set; }
        public int SensorId { get; set; }
        public string data { get; set; }
        public string DeviceSerialNumber { get; set; }
        public Dictionary<string, string> AdditionalData { get; set; }

        public RaspberryPiRawEvent()
        {
            AdditionalData = new Dictionary<string, string>();
        }
    }
}
