/*
 * MqttEvents holds a MqttRawEvents under mqttRawEvent; like the machine events, the payload keeps
 * a separate info string next to data, plus the serial number and extra key/value pairs.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.Common.Model
{
    [Serializable]
    public class MqttEvents : RawEvent
    {
        public MqttRawEvents mqttRawEvent { get; set; }
        public MqttEvents()
        {
            // Created here so mqttRawEvent is non-null after construction.
            mqttRawEvent = new MqttRawEvents();
        }
    }

    [Serializable]
    public class MqttRawEvents
    {
        public int Id { get; set; }
        public int SensorId { get; set; }
        public string data { get; set; }
        public string info { get; set; }
        public string DeviceSerialNumber { get; set; }
        public Dictionary<string, string> AdditionalData { get; set; }

        public MqttRawEvents()
        {
            AdditionalData = new Dictionary<string, string>();
        }
    }
}
