/*
 * MTConnectDMGEvents holds an MTConnectDMGRawEvent under MTEvent. The other MTConnect wrappers use
 * the same property name, but each points to its own payload type with the same four fields.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.Common.Model
{
    [Serializable]
    public class MTConnectDMGEvents : RawEvent
    {
        public MTConnectDMGRawEvent MTEvent { get; set; }
        public MTConnectDMGEvents()
        {
            // Creates the payload up front so MTEvent is never null on a new instance.
            MTEvent = new MTConnectDMGRawEvent();
        }
    }

    [Serializable]
    public class MTConnectDMGRawEvent
    {
        public int Id { get; set; }
        public int SensorId { get; set; }
        public string data { get; set; }
        public Dictionary<string, string> AdditionalData { get; set; }

        public MTConnectDMGRawEvent()
        {
            AdditionalData = new Dictionary<string, string>();
        }
    }
}
