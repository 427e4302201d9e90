using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SolbeRa.Connect.DeltaDVPSEModbus.model
{
    /// <summary>
    /// Represents an event in the processor.
    /// </summary>
    [Serializable]
    public class DeltaDVPSEevent
    {
        /// <summary>
        /// Gets or sets the PE value of the event.
        /// </summary>
        /// <value>The PE value.</value>
        public int PE { get; set; }

        /// <summary>
        /// Gets or sets the UID value of the event.
        /// </summary>
        /// <value>The UID value.</value>
        public string UID { get; set; }

        /// <summary>
        /// Gets or sets the TIM value of the event.
        /// </summary>
        /// <value>The TIM value.</value>
        public string TIM { get; set; }
        /// <summary>
        /// Gets or sets the MAC  value of the event.
        /// </summary>
        /// <value>The MAC value.</value>
        public string MAC { get; set; }

        /// <summary>
        /// Gets or sets the record of the event.
        /// </summary>
        /// <value>The record.</value>
        public List<List<int>> Record { get; set; }

    }
    /// <summary>
    /// One entry per device line; the status service seeds 20 of these, numbered 1 to 20, for a
    /// device it has not seen.
    /// </summary>
    public class DeltaDVPSEeventData
    {
        public int LineNumber { get; set; }
        /// <summary>
        /// Seeded entries start at 0.
        /// </summary>
        public int LineStatus { get; set; }
        /// <summary>
        /// Seeded entries start at 1, unlike the other fields.
        /// </summary>
        public int Type { get; set; }
        public int Value { get; set; }


    }
}
