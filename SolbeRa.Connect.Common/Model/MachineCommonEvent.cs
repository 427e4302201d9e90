/*
 * MachineCommonEvent wraps a MachineCommonRawEvents under machineRawEvent; besides data, the
 * payload has a separate info string and the device serial number, and its AdditionalData begins
 * empty.
 */
using SolbeRa.Connect.Data.Contracts.Model;
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.Common.Model
{
    [Serializable]
    public class MachineCommonEvent : RawEvent
    {
        public MachineCommonRawEvents machineRawEvent { get; set; }
        public MachineCommonEvent()
        {
            // Created here so machineRawEvent is ready to fill right after construction.
            machineRawEvent = new MachineCommonRawEvents();
        }
    }

    [Serializable]
    public class MachineCommonRawEvents
    {
        public int Id { get; set; }
        public int SensorId { get; set; }
        public string data { get; set; }
        public string info { get; set; }
        public string DeviceSerialNumber { get; set; }
        public Dictionary<string, string> AdditionalData { get; set; }

        public MachineCommonRawEvents()
        {
            AdditionalData = new Dictionary<string, string>();
        }
    }
}
