/*
 * MTConnectHaasEvent pairs a RawEvent subclass with an MTConnectHaasRawEvent under MTEvent; the
 * payload has Id, SensorId, data and extra key/value pairs, but no serial number or timestamp.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.Common.Model
{
    [Serializable]
    public class MTConnectHaasEvent: RawEvent
    {
        public MTConnectHaasRawEvent MTEvent { get; set; }
        public MTConnectHaasEvent()
        {
            // Ensures MTEvent exists on a fresh instance.
            MTEvent = new MTConnectHaasRawEvent();
        }
    }

    [Serializable]
    public class MTConnectHaasRawEvent
    {
        public int Id { get; set; }
        public int SensorId { get; set; }
        public string data { get; set; }
        public Dictionary<string, string> AdditionalData { get; set; }

        public MTConnectHaasRawEvent()
        {
            AdditionalData = new Dictionary<string, string>();
        }
    }
}
