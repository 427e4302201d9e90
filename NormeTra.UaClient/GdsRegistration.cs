// The settings and the service interface of the GDS registration (read off GdsRegisterManagement).
using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Where and how often the application registers with a Global Discovery Server.
    /// </summary>
    public class GdsSettings
    {
        /// <summary>
        /// The discovery URL of the GDS.
        /// </summary>
        public string GdsDiscoveryUrl { get; set; }

        /// <summary>
        /// The time between two attempts after a failure, in milliseconds.
        /// </summary>
        public int RetryFrequency { get; set; }

        /// <summary>
        /// The discovery URLs to register (the application's base addresses when null).
        /// </summary>
        public IList<string> ServerDiscoveryUrls { get; set; }

        /// <summary>
        /// The certificate group to pull the trust list and certificate for (found by CertificateGroupName when null).
        /// </summary>
        public ExpandedNodeId CertificateGroupId { get; set; }

        /// <summary>
        /// The browse name of the certificate group to use when CertificateGroupId is null.
        /// </summary>
        public string CertificateGroupName { get; set; }

        /// <summary>
        /// Pulls the trust list even when its last update time did not change.
        /// </summary>
        public bool IgnoreLastUpdateTime { get; set; }

        /// <summary>
        /// Uses DefaultUpdateFrequency even when the GDS defines an update frequency.
        /// </summary>
        public bool IgnoreGdsDefinedUpdateFrequency { get; set; }

        /// <summary>
        /// The time between two pulls of the trust list when the GDS defines none, in milliseconds.
        /// </summary>
        public long DefaultUpdateFrequency { get; set; }
    }

    /// <summary>
    /// Registers the application with a Global Discovery Server (implemented by GdsRegisterManagement).
    /// </summary>
    public interface IGlobalDiscoveryService
    {
    }
}
