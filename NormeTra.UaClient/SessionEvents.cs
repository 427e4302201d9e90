#region Using Directives

using System;
using System.Collections.Generic;
using NormeTra.UaBase;
using System.Security.Cryptography.X509Certificates;

#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// A class that handle the connection status update events.
    /// </summary>
    public class ServerConnectionStatusUpdateEventArgs : EventArgs
    {
        #region Public Constructors
        /// <summary>
        /// Initializes the event.
        /// </summary>
        public ServerConnectionStatusUpdateEventArgs(
            ServerConnectionStatus status,
            ServerConnectionStatus previousStatus,
            StatusCode error
            )
        {
            // The three values are stored exactly as given, with no checks between Status and
            // PreviousStatus. Their setters are private, so handlers can read them but never
            // change them.
            Status = status;

            // Nothing here requires PreviousStatus to differ from Status.
            PreviousStatus = previousStatus;

            // Error is stored as passed, which may be the default status code.
            Error = error;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the current status.
        /// </summary>
        public ServerConnectionStatus Status { get; private set; }

        /// <summary>
        /// Gets the previous status.
        /// </summary>
        public ServerConnectionStatus PreviousStatus { get; private set; }

        /// <summary>
        /// Gets the error that caused the status change.
        /// </summary>
        public StatusCode Error { get; private set; }

        #endregion
    }

    /// <summary>
    /// A class that handle the session validation events.
    /// </summary>
    public class SessionValidationEventArgs : EventArgs
    {
        #region Public Constructors
        /// <summary>
        /// Initializes the event.
        /// </summary>
        /// <param name="error">The error.</param>
        public SessionValidationEventArgs(StatusCode error)
        {
            // Error is fixed once the event is created. Ignore is not set here and starts as
            // false, so the error counts as not ignored unless a handler sets Ignore to true.
            Error = error;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the error that caused the validation event to be raised.
        /// </summary>
        public StatusCode Error { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the error should be ignored.
        /// </summary>
        /// <value>
        ///   <c>true</c> if ignore; otherwise, <c>false</c>.
        /// </value>
        public Boolean Ignore { get; set; }

        #endregion
    }

    /// <summary>
    /// A class that handle the update endpoint events.
    /// </summary>
    public class UpdateEndpointEventArgs : EventArgs
    {
        #region Public Constructors
        /// <summary>
        /// Initializes the event.
        /// </summary>
        public UpdateEndpointEventArgs(
            Uri discoveryUrl,
            EndpointDescription selectedEndpoint,
            IList<EndpointDescription> availableEndpoints
            )
        {
            // The value is stored as passed, and null is not checked. The public setter lets a
            // handler replace the discovery URL after construction, so readers must use the
            // property's value once the handlers have run, not the constructor argument.
            DiscoveryUrl = discoveryUrl;

            // This is only the starting choice. A handler may set a different endpoint or null,
            // and nothing here checks that the new value is one of the available endpoints.
            SelectedEndpoint = selectedEndpoint;

            // The list is stored by reference, not copied. The private setter only stops the
            // property from being reassigned, so changes a handler makes to the list's contents
            // are visible to whoever passed it in. UseDnsNameAndPortFromDiscoveryUrl is not set
            // here, so it starts as false until a handler sets it.
            AvailableEndpoints = availableEndpoints;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the discovery URL.
        /// </summary>
        public Uri DiscoveryUrl { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use the DNS name and port from the discovery URL instead of a reported value from the endpoint description.
        /// </summary>
        public bool UseDnsNameAndPortFromDiscoveryUrl { get; set; }

        /// <summary>
        /// Gets or sets the selected endpoint.
        /// </summary>
        public EndpointDescription SelectedEndpoint { get; set; }

        /// <summary>
        /// Gets the available endpoints for the server.
        /// </summary>
        public IList<EndpointDescription> AvailableEndpoints { get; private set; }

        #endregion
    }

    /// <summary>
    /// A class that handle the insecure credentials events.
    /// </summary>
    public class InsecureCredentialsEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes an instance of the InsecureCredentialsEventArgs class.
        /// </summary>
        public InsecureCredentialsEventArgs()
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether the insecure credentials should be sent to the server.
        /// </summary>
        /// <value>
        ///   <c>true</c> if insecure credentials from the username identity token should be sent to the server; otherwise, <c>false</c>.
        /// </value>
        public bool AllowInsecureCredentials { get; set; }

        /// <summary>
        /// Gets the status code of the response containing the servers's nonce.
        /// </summary>
        /// <value>
        /// The status code of the response containing the servers's nonce.
        /// </value>
        public StatusCode StatusCode { get; internal set; }

        /// <summary>
        /// Gets the server nonce of the response.
        /// </summary>
        /// <value>
        /// The server nonce of the response.
        /// </value>
        public byte[] ServerNonce { get; internal set; }

        /// <summary>
        /// Gets the encryption algorithm used as given in the policy <see cref="UserTokenPolicy.SecurityPolicyUri"/>.
        /// </summary>
        /// <value>
        /// The encryption algorithm used.
        /// </value>
        public string EncryptionAlgorithm { get; internal set; }
    }


    #region Set Triggering Result Class

    /// <summary>
    /// A class that contains the results of a SetTriggering operation.
    /// </summary>
    public class SetTriggeringResult
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets the add results.
        /// </summary>
        public List<StatusCode> AddResults { get; set; }

        /// <summary>
        /// Gets or sets the remove results.
        /// </summary>
        public List<StatusCode> RemoveResults { get; set; }

        #endregion
    }

    #endregion

    /// <summary>
    /// The query context containing the parameters used for queries.
    /// </summary>
    public class QueryContext
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets the <see cref="ViewDescription"/> used for queries.
        /// </summary>
        public ViewDescription View { get; set; }

        /// <summary>
        /// Gets or sets a list of <see cref="NodeTypeDescription"/> used for queries.
        /// </summary>
        public List<NodeTypeDescription> NodeTypes { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ContentFilter"/> used for queries.
        /// </summary>
        public ContentFilter ContentFilter { get; set; }

        /// <summary>
        /// Gets or sets the maximum count of data sets returned by queries.
		/// If set to 0 the server can decide the count of data sets.
        /// </summary>
        public uint MaxNumberOfDataSets { get; set; }

        /// <summary>
        /// Gets or sets the maximum count of references returned by queries.
		/// If set to 0 the server can decide the count of references.
        /// </summary>
        public uint MaxNumberOfReferences { get; set; }

        #endregion
    }
}
