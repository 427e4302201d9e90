/*
 * HaasEvents wraps a HaasRawEvent under HaasEvent; the payload has no timestamp field, only
 * identifiers, the data string, the device serial number and an AdditionalData map that starts
 * empty.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.Common.Model
{
    [Serializable]
    public class HaasEvents:RawEvent
    {
        public HaasRawEvent HaasEvent { get; set; }
        public HaasEvents()
        {
            // Keeps HaasEvent non-null on new instances.
            HaasEvent = new HaasRawEvent();
        }
    }

    [Serializable]
    public class HaasRawEvent
    {
        public int Id { get; set; }
        public int SensorId { get; set; }
        public string data { get; set; }
        public string DeviceSerialNumber { get; set; }
        public Dictionary<string, string> AdditionalData { get; set; }

        public HaasRawEvent()
        {
            AdditionalData = new Dictionary<string, string>();
        }
    }
}
