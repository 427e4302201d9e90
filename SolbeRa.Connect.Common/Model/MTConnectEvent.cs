/*
 * MTConnectEvent is a RawEvent subclass whose MTEvent payload holds Id, SensorId, a data string
 * and an AdditionalData map; both constructors create their nested objects, so a new event needs
 * no null checks.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.Common.Model
{
    [Serializable]
    public class MTConnectEvent : RawEvent
    {
        public MTConnectRawEvent MTEvent { get; set; }
        public MTConnectEvent()
        {
            MTEvent = new MTConnectRawEvent();
        }
    }

    [Serializable]
    public class MTConnectRawEvent
    {
        public int Id { get; set; }
        public int SensorId { get; set; }
        public string data { get; set; }
        public Dictionary<string, string> AdditionalData { get; set; }

        public MTConnectRawEvent()
        {
            AdditionalData = new Dictionary<string, string>();
        }
    }
}
