/*
 * MTConnectClientEvents wraps an MTConnectClientRawEvent under MTEvent; unlike several device
 * payloads it has no serial number or timestamp, just Id, SensorId, the data string and extra
 * key/value pairs.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.Common.Model
{
    [Serializable]
    public class MTConnectClientEvents : RawEvent
    {
        public MTConnectClientRawEvent MTEvent { get; set; }
        public MTConnectClientEvents()
        {
            MTEvent = new MTConnectClientRawEvent();
        }
    }

    [Serializable]
    public class MTConnectClientRawEvent
    {
        public int Id { get; set; }
        public int SensorId { get; set; }
        public string data { get; set; }
        public Dictionary<string, string> AdditionalData { get; set; }

        public MTConnectClientRawEvent()
        {
            // Empty, not null, after construction.
            AdditionalData = new Dictionary<string, string>();
        }
    }
}
