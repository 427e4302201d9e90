/*
 * FanucEvent wraps a FanucRawEvent under FREvent; the payload holds the reading in data, a
 * DateTime stamp, the serial number and an AdditionalData map that its constructor leaves empty
 * instead of null.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.Common.Model
{
    [Serializable]
    public class FanucEvent: RawEvent
    {
        public FanucRawEvent FREvent { get; set; }
        public FanucEvent()
        {
            // Ensures FREvent exists before any field is set.
            FREvent = new FanucRawEvent();
        }
    }

    [Serializable]
    public class FanucRawEvent
    {
        public int Id { get; set; }
        public int SensorId { get; set; }
        public string data { get; set; }
        public DateTime DateTime { get; set; }
        public string DeviceSerialNumber { get; set; }
        public Dictionary<string, string> AdditionalData { get; set; }

        public FanucRawEvent()
        {
            AdditionalData = new Dictionary<string, string>();
        }
    }
}
