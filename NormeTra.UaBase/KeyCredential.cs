using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The attributes of a Key Credential.
    /// </summary>
    public class KeyCredential
    {
        /// <summary>
        /// A unique ID for the Key Credential in name space format.
        /// </summary>
        /// <value>The id.</value>
        public Guid Id { get; }

        /// <summary>
        /// The URI of the protected resource.
        /// </summary>
        /// <value>The resource URI.</value>
        public string ResourceUri { get; }

        /// <summary>
        /// The URI of the Key Credential profile.
        /// </summary>
        /// <value>The profile URI.</value>
        public string ProfileUri { get; }

        /// <summary>
        /// The endpoints where the Key Credential applies.
        /// </summary>
        /// <value>The endpoint urls.</value>
        public string[] EndpointUrls { get; }

        /// <summary>
        /// An identifier for the Key Credential.
        /// </summary>
        /// <value>The credential id.</value>
        public string CredentialId { get; }

        /// <summary>
        /// A secret which can be used to authenticate the Key Credential.
        /// </summary>
        /// <value>The credential secret.</value>
        public byte[] CredentialSecret { get; }
        
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public KeyCredential(
            Guid id,
            string resourceUri,
            string profileUri,
            string[] endpointUrls,
            string credentialId,
            byte[] credentialSecret)
        {
            // Values are stored as given, with no null or format checks.
            this.Id               = id;
            this.ResourceUri      = resourceUri;
            this.ProfileUri       = profileUri;
            // The endpoint array and the secret array keep the caller's references, so changing
            // those arrays after construction changes this credential.
            this.EndpointUrls     = endpointUrls;
            this.CredentialId     = credentialId;
            this.CredentialSecret = credentialSecret;
        }
    }
}
