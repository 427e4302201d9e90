/*
 * MTConnectHucroEvent wraps an MTConnectHucroRawEvent under MTEvent, using the same four-field
 * payload shape as the other MTConnect events, with AdditionalData created empty by the payload
 * constructor.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.Common.Model
{
    [Serializable]
    public class MTConnectHucroEvent : RawEvent
    {
        public MTConnectHucroRawEvent MTEvent { get; set; }
        public MTConnectHucroEvent()
        {
            // MTEvent is created here, so it is never null right after construction.
            MTEvent = new MTConnectHucroRawEvent();
        }
    }

    [Serializable]
    public class MTConnectHucroRawEvent
    {
        public int Id { get; set; }
        public int SensorId { get; set; }
        public string data { get; set; }
        public Dictionary<string, string> AdditionalData { get; set; }

        public MTConnectHucroRawEvent()
        {
            AdditionalData = new Dictionary<string, string>();
        }
    }
}
