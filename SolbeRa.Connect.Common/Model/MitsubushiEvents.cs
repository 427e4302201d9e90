/*
 * MitsubushiEvents holds a MitsubushiRawEvent under MsEvent, with the same property name and field
 * layout as the EZSocket variant but a distinct type, including a DateTime stamp and serial
 * number.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.Common.Model
{
    [Serializable]
    public class MitsubushiEvents : RawEvent
    {
        public MitsubushiRawEvent MsEvent { get; set; }
        public MitsubushiEvents()
        {
            MsEvent = new MitsubushiRawEvent();
        }
    }

    [Serializable]
    public class MitsubushiRawEvent 
    {
        public int Id { get; set; }
        public int SensorId { get; set; }
        public string data { get; set; }
        public DateTime DateTime { get; set; }
        public string DeviceSerialNumber { get; set; }
        public Dictionary<string, string> AdditionalData { get; set; }

        public MitsubushiRawEvent()
        {
            // Created empty so entries can be added without a null check.
            AdditionalData = new Dictionary<string, string>();
        }
    }
}
