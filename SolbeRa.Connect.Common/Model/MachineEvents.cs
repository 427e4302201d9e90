/*
 * MachineEvents has the same shape as MachineCommonEvent: a RawEvent subclass exposing a
 * MachineRawEvents payload as machineRawEvent, with data, info, serial number and extra key/value
 * pairs.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.Common.Model
{
    [Serializable]
    public class MachineEvents: RawEvent
    {
        public MachineRawEvents machineRawEvent { get; set; }
        public MachineEvents()
        {
            machineRawEvent = new MachineRawEvents();
        }
    }

    [Serializable]
    public class MachineRawEvents
    {
        public int Id { get; set; }
        public int SensorId { get; set; }
        public string data { get; set; }
        public string info { get; set; }
        public string DeviceSerialNumber { get; set; }
        public Dictionary<string, string> AdditionalData { get; set; }

        public MachineRawEvents()
        {
            // Empty, not null, on each payload built through this constructor.
            AdditionalData = new Dictionary<string, string>();
        }
    }
}
