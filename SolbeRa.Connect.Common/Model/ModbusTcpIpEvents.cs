/*
 * ModbusTcpIpEvents wraps a ModbusTcpIpRawEvent in a property of the same name; the payload has
 * identifiers, a data string, the device serial number and an AdditionalData map, but no
 * timestamp.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.Common.Model
{
    [Serializable]
    public class ModbusTcpIpEvents: RawEvent
    {
        public ModbusTcpIpRawEvent ModbusTcpIpRawEvent { get; set; }
        public ModbusTcpIpEvents()
        {
            // Ensures the payload exists on a fresh instance.
            ModbusTcpIpRawEvent = new ModbusTcpIpRawEvent();
        }
    }

    [Serializable]
    public class ModbusTcpIpRawEvent
    {
        public int Id { get; set; }
        public int SensorId { get; set; }
        public string data { get; set; }
        public string DeviceSerialNumber { get; set; }
        public Dictionary<string, string> AdditionalData { get; set; }

        public ModbusTcpIpRawEvent()
        {
            AdditionalData = new Dictionary<string, string>();
        }
    }
}
