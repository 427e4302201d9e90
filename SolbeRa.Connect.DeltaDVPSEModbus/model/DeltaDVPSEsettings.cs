/*
 * Holds a device's connection settings: address, port and scanning interval. It also holds a list
 * of register blocks to read, each described by start address, register count, data type,
 * change-reporting flag, reading method and limits.
 */
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.DeltaDVPSEModbus.model
{
    [Serializable]
    public class DeltaDVPSESettings
    {
        public string IpAddress { get; set; }
        public int PortNumber { get; set; }
        public int ScanningInterval { get; set; }
        public List<Registers> ReadParameters;

        public DeltaDVPSESettings()
        {
            // ReadParameters starts as an empty list, so it is not null after construction.
            ReadParameters = new List<Registers>();
        }
    }
    [Serializable]
    public class Registers
    {
        public string StartAddress { get; set; }
        public int NumberofRegister { get; set; }
        public string Datatype { get; set; }
        public string SendonDataChange { get; set; }
        public int ReadingMethod { get; set; }
        public int UpperLimit { get; set; }
        public int LowerLimit { get; set; }
    }
}
