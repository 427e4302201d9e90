/*
 * Wraps one raw reading in an AdamRawEvent payload under a RawEvent subclass; both classes are
 * marked [Serializable], and each constructor creates its nested object, so neither AdamRawEvent
 * nor AdditionalData is null on a new instance.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.Common.Model
{
    [Serializable]
    public class AdamEvents : RawEvent
    {
        public AdamRawEvent AdamRawEvent { get; set; }
        public AdamEvents()
        {
            AdamRawEvent = new AdamRawEvent();
        }
    }

    [Serializable]
    public class AdamRawEvent
    {
        public int Id { get; set; }
        public int SensorId { get; set; }
        public string data { get; set; }
        public string DeviceSerialNumber { get; set; }
        public Dictionary<string, string> AdditionalData { get; set; }

        public AdamRawEvent()
        {
            AdditionalData = new Dictionary<string, string>();
        }
    }

}
