/*
 * Flat event record with identifiers, a line number and status, an OccurredAt time and optional
 * extra key/value pairs.
 */
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.Common.Model
{
    public class SolberaEvent
    {
        public int Id { get; set; }
        /// <summary>
        /// The null! initializer leaves DeviceId null until a caller sets it, while silencing the
        /// nullable warning.
        /// </summary>
        public string DeviceId { get; set; } = null!;
        public int MachineId { get; set; }
        public int LineNumber { get; set; }
        public int LineStatus { get; set; }
        public DateTime OccurredAt { get; set; }
        public Dictionary<string, string>? ExtraInfos { get; set; } = null!;
    }
}
