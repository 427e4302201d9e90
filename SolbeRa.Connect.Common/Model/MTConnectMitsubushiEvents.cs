/*
 * MTConnectMitsubushiEvent carries an MTConnectMitsubushiRawEvent under MTEvent; the payload keeps
 * only Id, SensorId, the data string and an AdditionalData dictionary, with no serial number or
 * DateTime.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.Common.Model
{
    [Serializable]
    public class MTConnectMitsubushiEvent: RawEvent
    {
        public MTConnectMitsubushiRawEvent MTEvent { get; set; }
        public MTConnectMitsubushiEvent()
        {
            MTEvent = new MTConnectMitsubushiRawEvent();
        }
    }

    [Serializable]
    public class MTConnectMitsubushiRawEvent
    {
        public int Id { get; set; }
        public int SensorId { get; set; }
        public string data { get; set; }
        public Dictionary<string, string> AdditionalData { get; set; }

        public MTConnectMitsubushiRawEvent()
        {
            // Starts as an empty dictionary, so callers can add entries without a null check.
            AdditionalData = new Dictionary<string, string>();
        }
    }
}
