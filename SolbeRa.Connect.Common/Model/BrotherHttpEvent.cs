/*
 * Pairs a RawEvent subclass with a BrotherHttpRawEvent payload exposed as BHttpEvent; the payload
 * adds a DateTime stamp to the identifier, sensor, data and serial number fields.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.Common.Model
{
    [Serializable]
    public class BrotherHttpEvent: RawEvent
    {
        public BrotherHttpRawEvent BHttpEvent { get; set; }
        public BrotherHttpEvent()
        {
            BHttpEvent = new BrotherHttpRawEvent();
        }
    }

    [Serializable]
    public class BrotherHttpRawEvent
    {
        public int Id { get; set; }
        public int SensorId { get; set; }
        public string data { get; set; }
        public DateTime DateTime { get; set; }
        public string DeviceSerialNumber { get; set; }
        public Dictionary<string, string> AdditionalData { get; set; }

        public BrotherHttpRawEvent()
        {
            // Starts empty rather than null, so callers can add keys straight away.
            AdditionalData = new Dictionary<string, string>();
        }
    }
}
