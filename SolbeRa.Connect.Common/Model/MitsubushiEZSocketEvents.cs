/*
 * MitsubushiEZSocketEvents wraps a MitsubushiEZSocketRawEvent under MsEvent; the payload adds a
 * DateTime stamp to Id, SensorId, data and the serial number, and AdditionalData starts as an
 * empty dictionary.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.Common.Model
{
    [Serializable]
    public class MitsubushiEZSocketEvents : RawEvent
    {
        public MitsubushiEZSocketRawEvent MsEvent { get; set; }
        public MitsubushiEZSocketEvents()
        {
            // Keeps MsEvent non-null on new instances, so fields can be set directly.
            MsEvent = new MitsubushiEZSocketRawEvent();
        }
    }

    [Serializable]
    public class MitsubushiEZSocketRawEvent
    {
        public int Id { get; set; }
        public int SensorId { get; set; }
        public string data { get; set; }
        public DateTime DateTime { get; set; }
        public string DeviceSerialNumber { get; set; }
        public Dictionary<string, string> AdditionalData { get; set; }

        public MitsubushiEZSocketRawEvent()
        {
            AdditionalData = new Dictionary<string, string>();
        }
    }
}
