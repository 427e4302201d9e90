/*
 * Data carrier for one device event: serial number, input, topic name, time of occurrence, and a
 * record held as a list of integer lists.
 */
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.Contracts.Model
{
    public class DeviceEvent
    {
        public string DeviceSerialNumber { get; set; }
        public string Input { get; set; }
        public string TopicName { get; set; }
        public DateTime OccurredAt { get; set; }        
        public List<List<int>> Record { get; set; }
    }
}
