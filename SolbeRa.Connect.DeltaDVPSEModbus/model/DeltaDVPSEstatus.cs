using System.Collections.Generic;
using Newtonsoft.Json;

namespace SolbeRa.Connect.DeltaDVPSEModbus.model
{
    /// <summary>
    /// Represents a status for the DeltaDVP device.
    /// </summary>
    public class DeltaDVPSEStatus
    {
        /// <summary>
        /// Gets or sets the serial number of the device.
        /// </summary>
        /// <value>The serial number.</value>
        public string DeviceSerialNumber { get; set; }
        public List<DeltaDVPSEeventData> EventData { get; set; }

        /// <summary>
        /// EventData starts empty so entries can be added without a null check.
        /// </summary>
        public DeltaDVPSEStatus()
        {
            this.EventData = new List<DeltaDVPSEeventData>();
        }
    }
}
