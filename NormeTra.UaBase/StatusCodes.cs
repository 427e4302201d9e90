using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    #region StatusCodes Class
    /// <summary>
    /// The status codes of OPC UA (numeric values from the OPC UA specification, Part 4 and Part 6).
    /// </summary>
    public static class StatusCodes
    {
        /// <summary>
        /// The operation succeeded.
        /// </summary>
        public const uint Good = 0x00000000;

        /// <summary>
        /// The operation was uncertain.
        /// </summary>
        public const uint Uncertain = 0x40000000;

        /// <summary>
        /// The operation failed.
        /// </summary>
        public const uint Bad = 0x80000000;

        /// <summary>
        /// An unexpected error occurred.
        /// </summary>
        public const uint BadUnexpectedError = 0x80010000;

        /// <summary>
        /// An internal error occurred as a result of a programming or configuration error.
        /// </summary>
        public const uint BadInternalError = 0x80020000;

        /// <summary>
        /// Not enough memory to complete the operation.
        /// </summary>
        public const uint BadOutOfMemory = 0x80030000;

        /// <summary>
        /// An operating system resource is not available.
        /// </summary>
        public const uint BadResourceUnavailable = 0x80040000;

        /// <summary>
        /// A low level communication error occurred.
        /// </summary>
        public const uint BadCommunicationError = 0x80050000;

        /// <summary>
        /// Encoding halted because of invalid data in the objects being serialized.
        /// </summary>
        public const uint BadEncodingError = 0x80060000;

        /// <summary>
        /// Decoding halted because of invalid data in the stream.
        /// </summary>
        public const uint BadDecodingError = 0x80070000;

        /// <summary>
        /// The message encoding/decoding limits imposed by the stack have been exceeded.
        /// </summary>
        public const uint BadEncodingLimitsExceeded = 0x80080000;

        /// <summary>
        /// An unrecognized response was received from the server.
        /// </summary>
        public const uint BadUnknownResponse = 0x80090000;

        /// <summary>
        /// The operation timed out.
        /// </summary>
        public const uint BadTimeout = 0x800A0000;

        /// <summary>
        /// The server does not support the requested service.
        /// </summary>
        public const uint BadServiceUnsupported = 0x800B0000;

        /// <summary>
        /// The operation was cancelled because the application is shutting down.
        /// </summary>
        public const uint BadShutdown = 0x800C0000;

        /// <summary>
        /// The operation could not complete because the client is not connected to the server.
        /// </summary>
        public const uint BadServerNotConnected = 0x800D0000;

        /// <summary>
        /// The server has stopped and cannot process any requests.
        /// </summary>
        public const uint BadServerHalted = 0x800E0000;

        /// <summary>
        /// No processing could be done because there was nothing to do.
        /// </summary>
        public const uint BadNothingToDo = 0x800F0000;

        /// <summary>
        /// The request could not be processed because it specified too many operations.
        /// </summary>
        public const uint BadTooManyOperations = 0x80100000;

        /// <summary>
        /// The certificate provided as a parameter is not valid.
        /// </summary>
        public const uint BadCertificateInvalid = 0x80120000;

        /// <summary>
        /// An error occurred verifying security.
        /// </summary>
        public const uint BadSecurityChecksFailed = 0x80130000;

        /// <summary>
        /// The certificate has expired or is not yet valid.
        /// </summary>
        public const uint BadCertificateTimeInvalid = 0x80140000;

        /// <summary>
        /// An issuer certificate has expired or is not yet valid.
        /// </summary>
        public const uint BadCertificateIssuerTimeInvalid = 0x80150000;

        /// <summary>
        /// The HostName used to connect to a server does not match a HostName in the certificate.
        /// </summary>
        public const uint BadCertificateHostNameInvalid = 0x80160000;

        /// <summary>
        /// The URI specified in the ApplicationDescription does not match the URI in the certificate.
        /// </summary>
        public const uint BadCertificateUriInvalid = 0x80170000;

        /// <summary>
        /// The certificate may not be used for the requested operation.
        /// </summary>
        public const uint BadCertificateUseNotAllowed = 0x80180000;

        /// <summary>
        /// The issuer certificate may not be used for the requested operation.
        /// </summary>
        public const uint BadCertificateIssuerUseNotAllowed = 0x80190000;

        /// <summary>
        /// The certificate is not trusted.
        /// </summary>
        public const uint BadCertificateUntrusted = 0x801A0000;

        /// <summary>
        /// It was not possible to determine if the certificate has been revoked.
        /// </summary>
        public const uint BadCertificateRevocationUnknown = 0x801B0000;

        /// <summary>
        /// It was not possible to determine if the issuer certificate has been revoked.
        /// </summary>
        public const uint BadCertificateIssuerRevocationUnknown = 0x801C0000;

        /// <summary>
        /// The certificate has been revoked.
        /// </summary>
        public const uint BadCertificateRevoked = 0x801D0000;

        /// <summary>
        /// The issuer certificate has been revoked.
        /// </summary>
        public const uint BadCertificateIssuerRevoked = 0x801E0000;

        /// <summary>
        /// User does not have permission to perform the requested operation.
        /// </summary>
        public const uint BadUserAccessDenied = 0x801F0000;

        /// <summary>
        /// The user identity token is not valid.
        /// </summary>
        public const uint BadIdentityTokenInvalid = 0x80200000;

        /// <summary>
        /// The user identity token is valid but the server has rejected it.
        /// </summary>
        public const uint BadIdentityTokenRejected = 0x80210000;

        /// <summary>
        /// The specified secure channel is no longer valid.
        /// </summary>
        public const uint BadSecureChannelIdInvalid = 0x80220000;

        /// <summary>
        /// The nonce does appear to be not a random value or it is not the correct length.
        /// </summary>
        public const uint BadNonceInvalid = 0x80240000;

        /// <summary>
        /// The session id is not valid.
        /// </summary>
        public const uint BadSessionIdInvalid = 0x80250000;

        /// <summary>
        /// The session was closed by the client.
        /// </summary>
        public const uint BadSessionClosed = 0x80260000;

        /// <summary>
        /// The session cannot be used because ActivateSession has not been called.
        /// </summary>
        public const uint BadSessionNotActivated = 0x80270000;

        /// <summary>
        /// The subscription id is not valid.
        /// </summary>
        public const uint BadSubscriptionIdInvalid = 0x80280000;

        /// <summary>
        /// The header for the request is missing or invalid.
        /// </summary>
        public const uint BadRequestHeaderInvalid = 0x802A0000;

        /// <summary>
        /// The request was cancelled by the client.
        /// </summary>
        public const uint BadRequestCancelledByClient = 0x802C0000;

        /// <summary>
        /// The subscription was transferred to another session.
        /// </summary>
        public const uint GoodSubscriptionTransferred = 0x002D0000;

        /// <summary>
        /// The value written was accepted but was clamped.
        /// </summary>
        public const uint GoodClamped = 0x00300000;

        /// <summary>
        /// Waiting for the server to obtain values from the underlying data source.
        /// </summary>
        public const uint BadWaitingForInitialData = 0x80320000;

        /// <summary>
        /// The syntax the node id is not valid or refers to a node that is not valid for the operation.
        /// </summary>
        public const uint BadNodeIdInvalid = 0x80330000;

        /// <summary>
        /// The node id refers to a node that does not exist in the server address space.
        /// </summary>
        public const uint BadNodeIdUnknown = 0x80340000;

        /// <summary>
        /// The server does not support the requested data encoding for the node.
        /// </summary>
        public const uint BadDataEncodingUnsupported = 0x80390000;

        /// <summary>
        /// The access level does not allow reading or subscribing to the Node.
        /// </summary>
        public const uint BadNotReadable = 0x803A0000;

        /// <summary>
        /// The access level does not allow writing to the Node.
        /// </summary>
        public const uint BadNotWritable = 0x803B0000;

        /// <summary>
        /// The requested operation is not supported.
        /// </summary>
        public const uint BadNotSupported = 0x803D0000;

        /// <summary>
        /// A requested item was not found or a search operation ended without success.
        /// </summary>
        public const uint BadNotFound = 0x803E0000;

        /// <summary>
        /// The security token request type is not valid.
        /// </summary>
        public const uint BadRequestTypeInvalid = 0x80530000;

        /// <summary>
        /// The security mode does not meet the requirements set by the server.
        /// </summary>
        public const uint BadSecurityModeRejected = 0x80540000;

        /// <summary>
        /// The security policy does not meet the requirements set by the server.
        /// </summary>
        public const uint BadSecurityPolicyRejected = 0x80550000;

        /// <summary>
        /// The user token signature is missing or invalid.
        /// </summary>
        public const uint BadUserSignatureInvalid = 0x80570000;

        /// <summary>
        /// The signature generated with the client certificate is missing or invalid.
        /// </summary>
        public const uint BadApplicationSignatureInvalid = 0x80580000;

        /// <summary>
        /// The type definition node id does not reference an appropriate type node.
        /// </summary>
        public const uint BadTypeDefinitionInvalid = 0x80630000;

        /// <summary>
        /// The value supplied for the attribute is not of the same type as the attribute's value.
        /// </summary>
        public const uint BadTypeMismatch = 0x80740000;

        /// <summary>
        /// The server has reached the maximum number of queued publish requests.
        /// </summary>
        public const uint BadTooManyPublishRequests = 0x80780000;

        /// <summary>
        /// There is no subscription available for this session.
        /// </summary>
        public const uint BadNoSubscription = 0x80790000;

        /// <summary>
        /// The requested notification message is no longer available.
        /// </summary>
        public const uint BadMessageNotAvailable = 0x807B0000;

        /// <summary>
        /// The type of the message specified in the header invalid.
        /// </summary>
        public const uint BadTcpMessageTypeInvalid = 0x807E0000;

        /// <summary>
        /// The size of the message chunk specified in the header is too large.
        /// </summary>
        public const uint BadTcpMessageTooLarge = 0x80800000;

        /// <summary>
        /// An internal error occurred.
        /// </summary>
        public const uint BadTcpInternalError = 0x80820000;

        /// <summary>
        /// The server does not recognize the QueryString specified.
        /// </summary>
        public const uint BadTcpEndpointUrlInvalid = 0x80830000;

        /// <summary>
        /// The secure channel has been closed.
        /// </summary>
        public const uint BadSecureChannelClosed = 0x80860000;

        /// <summary>
        /// The token has expired or is not recognized.
        /// </summary>
        public const uint BadSecureChannelTokenUnknown = 0x80870000;

        /// <summary>
        /// The sequence number is not valid.
        /// </summary>
        public const uint BadSequenceNumberInvalid = 0x80880000;

        /// <summary>
        /// There is a problem with the configuration that affects the usefulness of the value.
        /// </summary>
        public const uint BadConfigurationError = 0x80890000;

        /// <summary>
        /// The variable should receive its value from another variable, but has never been configured to do so.
        /// </summary>
        public const uint BadNotConnected = 0x808A0000;

        /// <summary>
        /// No data exists for the requested time range or event filter.
        /// </summary>
        public const uint BadNoData = 0x809B0000;

        /// <summary>
        /// The operation is not finished and needs to be called again.
        /// </summary>
        public const uint GoodCallAgain = 0x00A90000;

        /// <summary>
        /// One or more arguments are invalid.
        /// </summary>
        public const uint BadInvalidArgument = 0x80AB0000;

        /// <summary>
        /// Could not establish a network connection to remote server.
        /// </summary>
        public const uint BadConnectionRejected = 0x80AC0000;

        /// <summary>
        /// The server has disconnected from the client.
        /// </summary>
        public const uint BadDisconnect = 0x80AD0000;

        /// <summary>
        /// The network connection has been closed.
        /// </summary>
        public const uint BadConnectionClosed = 0x80AE0000;

        /// <summary>
        /// The operation cannot be completed because the object is closed, uninitialized or in some other invalid state.
        /// </summary>
        public const uint BadInvalidState = 0x80AF0000;

        /// <summary>
        /// The asynchronous operation was abandoned by the caller.
        /// </summary>
        public const uint BadOperationAbandoned = 0x80B30000;

        /// <summary>
        /// The request message size exceeds limits set by the server.
        /// </summary>
        public const uint BadRequestTooLarge = 0x80B80000;

        /// <summary>
        /// The response message size exceeds limits set by the client or server.
        /// </summary>
        public const uint BadResponseTooLarge = 0x80B90000;

        /// <summary>
        /// The applications do not have compatible protocol versions.
        /// </summary>
        public const uint BadProtocolVersionUnsupported = 0x80BE0000;

        /// <summary>
        /// The server does not support changing the user identity assigned to the session.
        /// </summary>
        public const uint BadIdentityChangeNotSupported = 0x80C60000;

        /// <summary>
        /// The operation is not permitted over the current secure channel.
        /// </summary>
        public const uint BadSecurityModeInsufficient = 0x80E60000;

        /// <summary>
        /// The log-on for the user succeeded but the user is required to change the password.
        /// </summary>
        public const uint GoodPasswordChangeRequired = 0x00EF0000;

        /// <summary>
        /// The certificate chain is incomplete.
        /// </summary>
        public const uint BadCertificateChainIncomplete = 0x810D0000;

        /// <summary>
        /// The server requires a license to operate in general or to perform a service or operation, but existing license is expired.
        /// </summary>
        public const uint BadLicenseExpired = 0x810E0000;

        /// <summary>
        /// The description of each status code, keyed by its code bits.
        /// </summary>
        public static readonly Dictionary<uint, StatusCodeDescription> Dictionary = new Dictionary<uint, StatusCodeDescription>()
        {
            { Good, new StatusCodeDescription(Good, "Good", "The operation succeeded.") },
            { Uncertain, new StatusCodeDescription(Uncertain, "Uncertain", "The operation was uncertain.") },
            { Bad, new StatusCodeDescription(Bad, "Bad", "The operation failed.") },
            { BadUnexpectedError, new StatusCodeDescription(BadUnexpectedError, "BadUnexpectedError", "An unexpected error occurred.") },
            { BadInternalError, new StatusCodeDescription(BadInternalError, "BadInternalError", "An internal error occurred as a result of a programming or configuration error.") },
            { BadOutOfMemory, new StatusCodeDescription(BadOutOfMemory, "BadOutOfMemory", "Not enough memory to complete the operation.") },
            { BadResourceUnavailable, new StatusCodeDescription(BadResourceUnavailable, "BadResourceUnavailable", "An operating system resource is not available.") },
            { BadCommunicationError, new StatusCodeDescription(BadCommunicationError, "BadCommunicationError", "A low level communication error occurred.") },
            { BadEncodingError, new StatusCodeDescription(BadEncodingError, "BadEncodingError", "Encoding halted because of invalid data in the objects being serialized.") },
            { BadDecodingError, new StatusCodeDescription(BadDecodingError, "BadDecodingError", "Decoding halted because of invalid data in the stream.") },
            { BadEncodingLimitsExceeded, new StatusCodeDescription(BadEncodingLimitsExceeded, "BadEncodingLimitsExceeded", "The message encoding/decoding limits imposed by the stack have been exceeded.") },
            { BadUnknownResponse, new StatusCodeDescription(BadUnknownResponse, "BadUnknownResponse", "An unrecognized response was received from the server.") },
            { BadTimeout, new StatusCodeDescription(BadTimeout, "BadTimeout", "The operation timed out.") },
            { BadServiceUnsupported, new StatusCodeDescription(BadServiceUnsupported, "BadServiceUnsupported", "The server does not support the requested service.") },
            { BadShutdown, new StatusCodeDescription(BadShutdown, "BadShutdown", "The operation was cancelled because the application is shutting down.") },
            { BadServerNotConnected, new StatusCodeDescription(BadServerNotConnected, "BadServerNotConnected", "The operation could not complete because the client is not connected to the server.") },
            { BadServerHalted, new StatusCodeDescription(BadServerHalted, "BadServerHalted", "The server has stopped and cannot process any requests.") },
            { BadNothingToDo, new StatusCodeDescription(BadNothingToDo, "BadNothingToDo", "No processing could be done because there was nothing to do.") },
            { BadTooManyOperations, new StatusCodeDescription(BadTooManyOperations, "BadTooManyOperations", "The request could not be processed because it specified too many operations.") },
            { BadCertificateInvalid, new StatusCodeDescription(BadCertificateInvalid, "BadCertificateInvalid", "The certificate provided as a parameter is not valid.") },
            { BadSecurityChecksFailed, new StatusCodeDescription(BadSecurityChecksFailed, "BadSecurityChecksFailed", "An error occurred verifying security.") },
            { BadCertificateTimeInvalid, new StatusCodeDescription(BadCertificateTimeInvalid, "BadCertificateTimeInvalid", "The certificate has expired or is not yet valid.") },
            { BadCertificateIssuerTimeInvalid, new StatusCodeDescription(BadCertificateIssuerTimeInvalid, "BadCertificateIssuerTimeInvalid", "An issuer certificate has expired or is not yet valid.") },
            { BadCertificateHostNameInvalid, new StatusCodeDescription(BadCertificateHostNameInvalid, "BadCertificateHostNameInvalid", "The HostName used to connect to a server does not match a HostName in the certificate.") },
            { BadCertificateUriInvalid, new StatusCodeDescription(BadCertificateUriInvalid, "BadCertificateUriInvalid", "The URI specified in the ApplicationDescription does not match the URI in the certificate.") },
            { BadCertificateUseNotAllowed, new StatusCodeDescription(BadCertificateUseNotAllowed, "BadCertificateUseNotAllowed", "The certificate may not be used for the requested operation.") },
            { BadCertificateIssuerUseNotAllowed, new StatusCodeDescription(BadCertificateIssuerUseNotAllowed, "BadCertificateIssuerUseNotAllowed", "The issuer certificate may not be used for the requested operation.") },
            { BadCertificateUntrusted, new StatusCodeDescription(BadCertificateUntrusted, "BadCertificateUntrusted", "The certificate is not trusted.") },
            { BadCertificateRevocationUnknown, new StatusCodeDescription(BadCertificateRevocationUnknown, "BadCertificateRevocationUnknown", "It was not possible to determine if the certificate has been revoked.") },
            { BadCertificateIssuerRevocationUnknown, new StatusCodeDescription(BadCertificateIssuerRevocationUnknown, "BadCertificateIssuerRevocationUnknown", "It was not possible to determine if the issuer certificate has been revoked.") },
            { BadCertificateRevoked, new StatusCodeDescription(BadCertificateRevoked, "BadCertificateRevoked", "The certificate has been revoked.") },
            { BadCertificateIssuerRevoked, new StatusCodeDescription(BadCertificateIssuerRevoked, "BadCertificateIssuerRevoked", "The issuer certificate has been revoked.") },
            { BadUserAccessDenied, new StatusCodeDescription(BadUserAccessDenied, "BadUserAccessDenied", "User does not have permission to perform the requested operation.") },
            { BadIdentityTokenInvalid, new StatusCodeDescription(BadIdentityTokenInvalid, "BadIdentityTokenInvalid", "The user identity token is not valid.") },
            { BadIdentityTokenRejected, new StatusCodeDescription(BadIdentityTokenRejected, "BadIdentityTokenRejected", "The user identity token is valid but the server has rejected it.") },
            { BadSecureChannelIdInvalid, new StatusCodeDescription(BadSecureChannelIdInvalid, "BadSecureChannelIdInvalid", "The specified secure channel is no longer valid.") },
            { BadNonceInvalid, new StatusCodeDescription(BadNonceInvalid, "BadNonceInvalid", "The nonce does appear to be not a random value or it is not the correct length.") },
            { BadSessionIdInvalid, new StatusCodeDescription(BadSessionIdInvalid, "BadSessionIdInvalid", "The session id is not valid.") },
            { BadSessionClosed, new StatusCodeDescription(BadSessionClosed, "BadSessionClosed", "The session was closed by the client.") },
            { BadSessionNotActivated, new StatusCodeDescription(BadSessionNotActivated, "BadSessionNotActivated", "The session cannot be used because ActivateSession has not been called.") },
            { BadSubscriptionIdInvalid, new StatusCodeDescription(BadSubscriptionIdInvalid, "BadSubscriptionIdInvalid", "The subscription id is not valid.") },
            { BadRequestHeaderInvalid, new StatusCodeDescription(BadRequestHeaderInvalid, "BadRequestHeaderInvalid", "The header for the request is missing or invalid.") },
            { BadRequestCancelledByClient, new StatusCodeDescription(BadRequestCancelledByClient, "BadRequestCancelledByClient", "The request was cancelled by the client.") },
            { GoodSubscriptionTransferred, new StatusCodeDescription(GoodSubscriptionTransferred, "GoodSubscriptionTransferred", "The subscription was transferred to another session.") },
            { GoodClamped, new StatusCodeDescription(GoodClamped, "GoodClamped", "The value written was accepted but was clamped.") },
            { BadWaitingForInitialData, new StatusCodeDescription(BadWaitingForInitialData, "BadWaitingForInitialData", "Waiting for the server to obtain values from the underlying data source.") },
            { BadNodeIdInvalid, new StatusCodeDescription(BadNodeIdInvalid, "BadNodeIdInvalid", "The syntax the node id is not valid or refers to a node that is not valid for the operation.") },
            { BadNodeIdUnknown, new StatusCodeDescription(BadNodeIdUnknown, "BadNodeIdUnknown", "The node id refers to a node that does not exist in the server address space.") },
            { BadDataEncodingUnsupported, new StatusCodeDescription(BadDataEncodingUnsupported, "BadDataEncodingUnsupported", "The server does not support the requested data encoding for the node.") },
            { BadNotReadable, new StatusCodeDescription(BadNotReadable, "BadNotReadable", "The access level does not allow reading or subscribing to the Node.") },
            { BadNotWritable, new StatusCodeDescription(BadNotWritable, "BadNotWritable", "The access level does not allow writing to the Node.") },
            { BadNotSupported, new StatusCodeDescription(BadNotSupported, "BadNotSupported", "The requested operation is not supported.") },
            { BadNotFound, new StatusCodeDescription(BadNotFound, "BadNotFound", "A requested item was not found or a search operation ended without success.") },
            { BadRequestTypeInvalid, new StatusCodeDescription(BadRequestTypeInvalid, "BadRequestTypeInvalid", "The security token request type is not valid.") },
            { BadSecurityModeRejected, new StatusCodeDescription(BadSecurityModeRejected, "BadSecurityModeRejected", "The security mode does not meet the requirements set by the server.") },
            { BadSecurityPolicyRejected, new StatusCodeDescription(BadSecurityPolicyRejected, "BadSecurityPolicyRejected", "The security policy does not meet the requirements set by the server.") },
            { BadUserSignatureInvalid, new StatusCodeDescription(BadUserSignatureInvalid, "BadUserSignatureInvalid", "The user token signature is missing or invalid.") },
            { BadApplicationSignatureInvalid, new StatusCodeDescription(BadApplicationSignatureInvalid, "BadApplicationSignatureInvalid", "The signature generated with the client certificate is missing or invalid.") },
            { BadTypeDefinitionInvalid, new StatusCodeDescription(BadTypeDefinitionInvalid, "BadTypeDefinitionInvalid", "The type definition node id does not reference an appropriate type node.") },
            { BadTypeMismatch, new StatusCodeDescription(BadTypeMismatch, "BadTypeMismatch", "The value supplied for the attribute is not of the same type as the attribute's value.") },
            { BadTooManyPublishRequests, new StatusCodeDescription(BadTooManyPublishRequests, "BadTooManyPublishRequests", "The server has reached the maximum number of queued publish requests.") },
            { BadNoSubscription, new StatusCodeDescription(BadNoSubscription, "BadNoSubscription", "There is no subscription available for this session.") },
            { BadMessageNotAvailable, new StatusCodeDescription(BadMessageNotAvailable, "BadMessageNotAvailable", "The requested notification message is no longer available.") },
            { BadTcpMessageTypeInvalid, new StatusCodeDescription(BadTcpMessageTypeInvalid, "BadTcpMessageTypeInvalid", "The type of the message specified in the header invalid.") },
            { BadTcpMessageTooLarge, new StatusCodeDescription(BadTcpMessageTooLarge, "BadTcpMessageTooLarge", "The size of the message chunk specified in the header is too large.") },
            { BadTcpInternalError, new StatusCodeDescription(BadTcpInternalError, "BadTcpInternalError", "An internal error occurred.") },
            { BadTcpEndpointUrlInvalid, new StatusCodeDescription(BadTcpEndpointUrlInvalid, "BadTcpEndpointUrlInvalid", "The server does not recognize the QueryString specified.") },
            { BadSecureChannelClosed, new StatusCodeDescription(BadSecureChannelClosed, "BadSecureChannelClosed", "The secure channel has been closed.") },
            { BadSecureChannelTokenUnknown, new StatusCodeDescription(BadSecureChannelTokenUnknown, "BadSecureChannelTokenUnknown", "The token has expired or is not recognized.") },
            { BadSequenceNumberInvalid, new StatusCodeDescription(BadSequenceNumberInvalid, "BadSequenceNumberInvalid", "The sequence number is not valid.") },
            { BadConfigurationError, new StatusCodeDescription(BadConfigurationError, "BadConfigurationError", "There is a problem with the configuration that affects the usefulness of the value.") },
            { BadNotConnected, new StatusCodeDescription(BadNotConnected, "BadNotConnected", "The variable should receive its value from another variable, but has never been configured to do so.") },
            { BadNoData, new StatusCodeDescription(BadNoData, "BadNoData", "No data exists for the requested time range or event filter.") },
            { GoodCallAgain, new StatusCodeDescription(GoodCallAgain, "GoodCallAgain", "The operation is not finished and needs to be called again.") },
            { BadInvalidArgument, new StatusCodeDescription(BadInvalidArgument, "BadInvalidArgument", "One or more arguments are invalid.") },
            { BadConnectionRejected, new StatusCodeDescription(BadConnectionRejected, "BadConnectionRejected", "Could not establish a network connection to remote server.") },
            { BadDisconnect, new StatusCodeDescription(BadDisconnect, "BadDisconnect", "The server has disconnected from the client.") },
            { BadConnectionClosed, new StatusCodeDescription(BadConnectionClosed, "BadConnectionClosed", "The network connection has been closed.") },
            { BadInvalidState, new StatusCodeDescription(BadInvalidState, "BadInvalidState", "The operation cannot be completed because the object is closed, uninitialized or in some other invalid state.") },
            { BadOperationAbandoned, new StatusCodeDescription(BadOperationAbandoned, "BadOperationAbandoned", "The asynchronous operation was abandoned by the caller.") },
            { BadRequestTooLarge, new StatusCodeDescription(BadRequestTooLarge, "BadRequestTooLarge", "The request message size exceeds limits set by the server.") },
            { BadResponseTooLarge, new StatusCodeDescription(BadResponseTooLarge, "BadResponseTooLarge", "The response message size exceeds limits set by the client or server.") },
            { BadProtocolVersionUnsupported, new StatusCodeDescription(BadProtocolVersionUnsupported, "BadProtocolVersionUnsupported", "The applications do not have compatible protocol versions.") },
            { BadIdentityChangeNotSupported, new StatusCodeDescription(BadIdentityChangeNotSupported, "BadIdentityChangeNotSupported", "The server does not support changing the user identity assigned to the session.") },
            { BadSecurityModeInsufficient, new StatusCodeDescription(BadSecurityModeInsufficient, "BadSecurityModeInsufficient", "The operation is not permitted over the current secure channel.") },
            { GoodPasswordChangeRequired, new StatusCodeDescription(GoodPasswordChangeRequired, "GoodPasswordChangeRequired", "The log-on for the user succeeded but the user is required to change the password.") },
            { BadCertificateChainIncomplete, new StatusCodeDescription(BadCertificateChainIncomplete, "BadCertificateChainIncomplete", "The certificate chain is incomplete.") },
            { BadLicenseExpired, new StatusCodeDescription(BadLicenseExpired, "BadLicenseExpired", "The server requires a license to operate in general or to perform a service or operation, but existing license is expired.") },
        };
    }
    #endregion

    #region StatusCodeDescription Class
    /// <summary>
    /// The symbol and text of a status code.
    /// </summary>
    public class StatusCodeDescription
    {
        /// <summary>
        /// Initializes the description.
        /// </summary>
        public StatusCodeDescription(uint code, string symbol, string text)
        {
            Code = code;
            // The symbol is taken as given, and null or empty strings are not rejected. In
            // StatusCodes.Dictionary each symbol repeats the name of the constant it describes,
            // written out as a string literal. Renaming a constant therefore leaves the old text
            // in place unless the literal is edited too. Code that maps a name back to a number by
            // matching Symbol depends on these literals, not on the field names.
            Symbol = symbol;
            // Text is stored as given, with no null check. For every entry in
            // StatusCodes.Dictionary it repeats the summary of the matching constant word for
            // word, so a wording change in one place needs the same change in the other. Code,
            // Symbol and Text are get-only and set only here, so a description cannot change after
            // construction. One instance is shared by every caller that reads it from the static
            // dictionary.
            Text = text;
        }

        /// <summary>
        /// The code bits.
        /// </summary>
        public uint Code { get; }

        /// <summary>
        /// The symbolic name of the code.
        /// </summary>
        public string Symbol { get; }

        /// <summary>
        /// The text that describes the code.
        /// </summary>
        public string Text { get; }
    }
    #endregion

    #region LimitBits Enumeration
    /// <summary>
    /// The limit bits of a status code.
    /// </summary>
    [Flags]
    public enum LimitBits : uint
    {
        /// <summary>The value is free to change.</summary>
        None = 0x00000000,

        /// <summary>The value is at the lower limit for the data source.</summary>
        Low = 0x00000100,

        /// <summary>The value is at the higher limit for the data source.</summary>
        High = 0x00000200,

        /// <summary>The value is constant and cannot change.</summary>
        Constant = 0x00000300
    }
    #endregion

    #region AggregateBits Enumeration
    /// <summary>
    /// The aggregate bits of a status code.
    /// </summary>
    [Flags]
    public enum AggregateBits : uint
    {
        /// <summary>A raw data value.</summary>
        Raw = 0x00,

        /// <summary>A data value which was calculated.</summary>
        Calculated = 0x01,

        /// <summary>A data value which was interpolated.</summary>
        Interpolated = 0x02,

        /// <summary>A mask that selects the bit which identify the source of the value (raw, calculated, interpolated).</summary>
        DataSourceMask = 0x03,

        /// <summary>A data value which was calculated with an incomplete interval.</summary>
        Partial = 0x04,

        /// <summary>A raw data value that hides other data at the same timestamp.</summary>
        ExtraData = 0x08,

        /// <summary>Multiple values match the aggregate criteria.</summary>
        MultipleValues = 0x10
    }
    #endregion
}
