/*
 * Holds the session's private helpers for connecting and running requests. GetUserIdentityToken
 * picks a user token policy from the endpoint's list and builds the matching token, encrypting or
 * signing it against the server certificate and nonce. Two helpers support that choice: one tests
 * whether a policy is supported, the other ranks two policies. ChangeSessionState is the single
 * place where m_state changes under m_lock; it starts and stops the watchdog timer, stops the
 * reconnect timer, and clears publish state on disconnect. The other helpers build request
 * headers, derive discovery URLs and subscription counts, raise connection status events, fold
 * diagnostics into event filter results, and clamp server operation limits.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using NormeTra.UaBase;

#endregion

namespace NormeTra.UaClient
{   
    /// <summary>
    /// Represents a client connection to a server.
    /// </summary>
    /// <remarks>
    /// This class encapsulates a UA client connection to a UA server. The client is responsible for
    /// the reconnecting to the server if the connection is lost. This includes restoring the subscriptions
    /// and the monitored items.
    /// 
    /// This also groups all data that is associated with a connection include: collections of subscriptions, 
    /// notifications and a template for identity that identity the user running the client application.
    /// 
    /// The settings for a connection (including the identity) are defined when the class is created and 
    /// cannot be changed afterwards. To use different settings a new instances of this class must be created.
    /// </remarks>
    public partial class Session : IServiceClient, IDisposable, IMapperContext
    {
        #region Private Methods

        /// <summary>
        /// Gets the user identity token.
        /// </summary>
        /// <param name="identity">The identity.</param>
        /// <param name="endpoint">The endpoint.</param>
        /// <param name="serverCertificate">The server certificate which was part of the Endpoint.</param>
        /// <param name="serverNonce">The Client generated nonce.</param>
        /// <param name="tokenSignature">The token signature.</param>
        /// <returns></returns>
        private UserIdentityToken GetUserIdentityToken(
            UserIdentity identity,
            EndpointDescription endpoint,
            ICertificate serverCertificate,
            byte[] serverNonce,
            out SignatureData tokenSignature)
        {
            // Every return path below replaces this with a SignatureData, either empty or
            // computed, so callers never get null back on success; only the exceptions leave it
            // null.
            tokenSignature = null;

            // This stays null if the endpoint or its token list is null, or if no policy matches
            // the identity. The code after the loop then falls back to a bare anonymous token or
            // throws BadNotSupported.
            UserTokenPolicy selectedTokenPolicy = null;
            if (endpoint != null && endpoint.UserIdentityTokens != null)
            {
                // There might be multiple user token policies for the user name type, e.g. one with
                // security policy none and one with a real security policy. In this case the
                // UserTokenPolicy with the highest security level is chosen
                // (UserName + SecurityPolicyx is better than UserName + SecurityPolicyNone).
                foreach (var t in endpoint.UserIdentityTokens)
                {
                    // A null identity is treated as anonymous. The first anonymous policy in
                    // endpoint order wins and the search stops there.
                    if (identity == null && t.TokenType == UserTokenType.Anonymous)
                    {
                        selectedTokenPolicy = t;
                        break;
                    }
                    
                    if (identity != null && identity.IdentityType == UserIdentityType.Anonymous && t.TokenType == UserTokenType.Anonymous)
                    {
                        selectedTokenPolicy = t;
                        break;
                    }
                    
                    // The username case has no break, unlike the others. The loop keeps scanning
                    // and replaces the selection whenever a later username policy ranks higher.
                    // Example: [UserName/None, UserName/Basic256Sha256] first selects the None
                    // entry, then replaces it because Basic256Sha256 ranks above None.
                    if (identity != null && identity.IdentityType == UserIdentityType.UserName && t.TokenType == UserTokenType.UserName)
                    {
                        // A username policy whose security policy cannot get a crypto provider on
                        // this client is never chosen. If every username policy is skipped, the
                        // selection stays null and the method ends in the BadNotSupported
                        // exception.
                        if (!(IsSecurityPolicySupportedForUserNameToken(t.SecurityPolicyUri, serverCertificate)))
                        {
                            continue;
                        }
                        if (selectedTokenPolicy == null)
                        {
                            selectedTokenPolicy = t;
                        }
                        else
                        {
                            // The ranking returns false on ties and on unlisted URIs, so in those
                            // cases the earlier policy in the list is kept.
                            if (IndicatesSecurityProfileBetterSecurity(t.SecurityPolicyUri, selectedTokenPolicy.SecurityPolicyUri))
                            {
                                selectedTokenPolicy = t;
                            }
                        }
                    }

                    // Certificate and issued token identities take the first matching policy in
                    // endpoint order, with no ranking.
                    if (identity != null && identity.IdentityType == UserIdentityType.Certificate && t.TokenType == UserTokenType.Certificate)
                    {
                        selectedTokenPolicy = t;
                        break;
                    }

                    // An issued token matches only when the identity's XmlTokenType equals the
                    // policy's IssuedTokenType exactly; other issued token policies are passed
                    // over.
                    if (identity != null && identity.IdentityType == UserIdentityType.XmlToken && t.TokenType == UserTokenType.IssuedToken && identity.XmlTokenType == t.IssuedTokenType)
                    {
                        selectedTokenPolicy = t;
                        break;
                    }
                }
            }

            // select the security policy for the user token.
            if (selectedTokenPolicy != null)
            {
                TraceBase<TraceClientModuleInfo>.Info("GetUserIdentityToken: TokenType={0} SecurityPolicyUri={1}", selectedTokenPolicy.TokenType, selectedTokenPolicy.SecurityPolicyUri);

                // The policy's own security policy URI takes precedence. An empty one inherits the
                // channel's policy from the endpoint. With a null endpoint it stays empty and is
                // passed on unchanged to Encrypt or Sign.
                string securityPolicyUri = selectedTokenPolicy.SecurityPolicyUri;

                // use the security policy defined for the client if not overidden by the token.
                if (endpoint != null && String.IsNullOrEmpty(securityPolicyUri))
                {
                    securityPolicyUri = endpoint.SecurityPolicyUri;
                }

                // construct anonymous identity token.
                if (selectedTokenPolicy.TokenType == UserTokenType.Anonymous)
                {
                    // The policy's PolicyId is the only value carried, and no signature is needed.
                    var token = new AnonymousIdentityToken
                    {
                        PolicyId = selectedTokenPolicy.PolicyId
                    };

                    tokenSignature = new SignatureData();
                    return token;
                }

                // construct username token.
                if (selectedTokenPolicy.TokenType == UserTokenType.UserName)
                {
                    // The clear password is held in DecryptedPassword. The wire field Password is
                    // filled either by Encrypt or, in the plaintext branch, by the UTF-8 copy made
                    // below.
                    var token = new UserNameIdentityToken
                    {
                        PolicyId = selectedTokenPolicy.PolicyId,
                        UserName = identity.UserName,
                        DecryptedPassword = identity.Password
                    };

                    // encrypt the token.
                    if (serverCertificate != null)
                    {
                        TraceBase<TraceClientModuleInfo>.Info("Encrypting UserName: Certificate={0} Nonce={1} Policy={2}", serverCertificate.Thumbprint, (ByteString)serverNonce, securityPolicyUri);
                        // A null EncryptionAlgorithm after this call means the chosen policy left
                        // the password unencrypted. The two checks that follow tell that case
                        // apart from a nonce that is too short.
                        token.Encrypt(Application.SecurityProvider, serverCertificate, serverNonce, securityPolicyUri);
                        if (token.EncryptionAlgorithm == null)
                        {
                            // The insecure case goes through CheckAllowInsecureCredentials with
                            // BadSecurityModeInsufficient. The error trace runs only if that call
                            // returns instead of throwing.
                            CheckAllowInsecureCredentials($"The UserToken SecurityPolicy provided by the Server allows unencrypted passwords", null, serverNonce, StatusCodes.BadSecurityModeInsufficient);
                            TraceBase<TraceClientModuleInfo>.Error("Sending Plaintext UserName/Password because of security policy {0}!", securityPolicyUri);
                        }
                        else if (serverNonce == null || (serverNonce.Length < 32))
                        {
                            // The password was encrypted, but a null nonce or one shorter than 32
                            // bytes still counts as insufficient. For example, a 16-byte nonce
                            // leads to this check with BadNonceInvalid.
                            CheckAllowInsecureCredentials($"The Server did not provide enough random data to use for encryption", token.EncryptionAlgorithm, serverNonce, StatusCodes.BadNonceInvalid);
                            TraceBase<TraceClientModuleInfo>.Error(StatusCodes.BadNonceInvalid, "The serverNonce is not valid for encrypting a password: {0}", serverNonce);
                        }
                    }
                    else
                    {
                        // With no server certificate, plaintext is allowed only if the endpoint
                        // offers a username policy with security policy None. Otherwise the method
                        // throws BadSecurityPolicyRejected.
                        if (HasUserTokenWithUsernameAndPolicyNone(endpoint))
                        {
                            CheckAllowInsecureCredentials(
                                "The Server does not have a Certificate available for the selected Endpoint",
                                token.EncryptionAlgorithm,
                                serverNonce,
                                StatusCodes.BadSecurityModeInsufficient);
                            TraceBase<TraceClientModuleInfo>.Error("Sending Plaintext UserName/Password!");
                            // The plaintext password is sent as the UTF-8 bytes of the clear
                            // value.
                            token.Password = Encoding.UTF8.GetBytes(token.DecryptedPassword);
                        }
                        else
                        {
                            throw new StatusException(StatusCodes.BadSecurityPolicyRejected, "Cannot send user credentials over an insecure connection [The server does not provide a certificate which is required for encryption the password].");
                        }

                    }

                    tokenSignature = new SignatureData();
                    return token;
                }
                
                // construct X509 token.
                if (selectedTokenPolicy.TokenType == UserTokenType.Certificate)
                {
                    // This check comes before the token is built, so GetRawData is never called on
                    // a null certificate.
                    if(identity.Certificate == null)
                    {
                        throw new StatusException(StatusCodes.BadConfigurationError, "IdentityType.Certificate is selected, but Certificate is not set at the UserIdentity.");
                    }

                    var token = new X509IdentityToken
                    {
                        PolicyId = selectedTokenPolicy.PolicyId,
                        Certificate = identity.Certificate,
                        CertificateData = identity.Certificate.GetRawData(false)
                    };

                    // sign a proof that the client controls the token.
                    if (serverCertificate != null)
                    {
                        // compute the signature over (serverCertificate + severNonce).
                        var dataToSign = SecurityUtils.Concat(
                            serverCertificate.GetRawData(false),
                            serverNonce);

                        // The client proves it holds the private key by signing the server
                        // certificate's raw data followed by the server nonce, under the chosen
                        // security policy. Without a server certificate nothing can be signed and
                        // an empty SignatureData is returned instead.
                        tokenSignature = token.Sign(Application.SecurityProvider, dataToSign, securityPolicyUri);
                    }
                    else
                    {
                        tokenSignature = new SignatureData();
                    }

                    return token;
                }

                // construct issued token.
                if (selectedTokenPolicy.TokenType == UserTokenType.IssuedToken)
                {
                    var token = new IssuedIdentityToken
                    {
                        PolicyId = selectedTokenPolicy.PolicyId
                    };

                    // The XML token string is stored as UTF-8 bytes in DecryptedTokenData.
                    // TokenData is then filled either by Encrypt or by the plain copy in the
                    // no-certificate branch.
                    token.DecryptedTokenData = Encoding.UTF8.GetBytes(identity.XmlToken);

                    // encrypt the token.
                    if (serverCertificate != null)
                    {
                        TraceBase<TraceClientModuleInfo>.Info("Encrypting IssuedToken: Certificate={0} Nonce={1} Policy={2}", serverCertificate.Thumbprint, (ByteString)serverNonce, securityPolicyUri);
                        // The same checks as the username path follow: a null EncryptionAlgorithm,
                        // or a nonce under 32 bytes, leads to CheckAllowInsecureCredentials.
                        token.Encrypt(Application.SecurityProvider, serverCertificate, serverNonce, securityPolicyUri);
                        if (token.EncryptionAlgorithm == null)
                        {
                            CheckAllowInsecureCredentials($"The UserToken SecurityPolicy provided by the Server allows unencrypted passwords", token.EncryptionAlgorithm, serverNonce, StatusCodes.BadSecurityModeInsufficient);
                            TraceBase<TraceClientModuleInfo>.Error("Sending Plaintext UserName/Password because of security policy {0}!", securityPolicyUri);
                        }
                        else if (serverNonce == null || (serverNonce.Length < 32))
                        {
                            CheckAllowInsecureCredentials($"The Server did not provide enough random data to use for encryption", token.EncryptionAlgorithm, serverNonce, StatusCodes.BadNonceInvalid);
                            TraceBase<TraceClientModuleInfo>.Error(StatusCodes.BadNonceInvalid, "The serverNonce is not valid for encrypting a password: {0}", serverNonce);
                        }
                    }
                    else
                    {
                        // Plaintext permission here uses the same username-with-None test as the
                        // username path. Otherwise BadSecurityPolicyRejected is thrown.
                        if (HasUserTokenWithUsernameAndPolicyNone(endpoint))
                        {
                            CheckAllowInsecureCredentials(
                                "The Server does not have a Certificate available for the selected Endpoint",
                                token.EncryptionAlgorithm,
                                serverNonce,
                                StatusCodes.BadSecurityModeInsufficient);
                            TraceBase<TraceClientModuleInfo>.Error("Sending Plaintext IssuedToken!");
                            token.TokenData = token.DecryptedTokenData;
                        }
                        else
                        {
                            throw new StatusException(StatusCodes.BadSecurityPolicyRejected, "Cannot send user credentials over an insecure connection [The server does not provide a certificate which is required for encryption the IssuedToken].");
                        }
                        
                    }

                    tokenSignature = new SignatureData();
                    return token;
                }
            }

            // construct anonymous identity token.
            if (identity == null || identity.IdentityType == UserIdentityType.Anonymous)
            {
                // This is reached only when no policy was selected. A null or anonymous identity
                // still gets an anonymous token, with no PolicyId set, even when the endpoint
                // lists no anonymous policy or no policies at all.
                var token = new AnonymousIdentityToken();
                tokenSignature = new SignatureData();
                return token;
            }

            // user did not specify an identity and the endpoint does not accept an anonymous user.
            throw new StatusException(StatusCodes.BadNotSupported, "The current endpoint does not support the specified user identity token.");
        }

        /// <summary>
        /// This helper is used only to filter username policies during selection. A policy counts
        /// as usable if the application's security provider can create a crypto provider for its
        /// URI.
        /// </summary>
        private bool IsSecurityPolicySupportedForUserNameToken(string securityPolicyUri, ICertificate serverCertificate)
        {
            // An empty URI means the token inherits the channel's policy, so it is accepted
            // without any provider check.
            if (string.IsNullOrEmpty(securityPolicyUri))
            {
                return true;
            }

            // The provider is created only as a probe and is disposed at once. Any exception, of
            // any type, marks the policy unsupported.
            try
            {
                // the security policy is supported if a crypto provider can be created for it.
                using (Application.SecurityProvider.CreateCryptoProvider(new CryptoProviderSettings { SecurityProfileUri = securityPolicyUri}))
                {
                }
            }
            catch (Exception)
            {
                TraceBase<TraceStackModuleInfo>.Info("Ignoring UserIdentityToken with unsupported SecurityPolicyUri={0}", securityPolicyUri);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true only when the first URI ranks strictly above the second in this order:
        /// None, Basic128Rsa15, Basic256, Basic256Sha256, Aes128_Sha256_RsaOaep,
        /// Aes256_Sha256_RsaPss. Example: (Aes256_Sha256_RsaPss, Basic256) gives true; (Basic256,
        /// Basic256) gives false.
        /// </summary>
        private bool IndicatesSecurityProfileBetterSecurity(string securityProfileToCheck, string securityProfileToCheckAgainst)
        {
            // An empty current selection is beaten by any candidate, even another empty one,
            // because this test runs before the candidate is checked.
            if (string.IsNullOrEmpty(securityProfileToCheckAgainst))
            {
                return true;
            }
            
            // An empty candidate never beats a non-empty selection.
            if (string.IsNullOrEmpty(securityProfileToCheck))
            {
                return false;
            }
            
            // A candidate URI outside the listed cases matches nothing and returns false. A
            // current selection with an unlisted URI is also never replaced, because no case
            // compares against it.
            switch (securityProfileToCheck)
            {
                case SecurityPolicies.None:
                    return false;
                case SecurityPolicies.Basic128Rsa15:
                    if (securityProfileToCheckAgainst == SecurityPolicies.None)
                    {
                        return true;
                    }
                    break;
                case SecurityPolicies.Basic256:
                    if (securityProfileToCheckAgainst == SecurityPolicies.None
                    || securityProfileToCheckAgainst == SecurityPolicies.Basic128Rsa15)
                    {
                        return true;
                    }
                    break;
                case SecurityPolicies.Basic256Sha256:
                    if (securityProfileToCheckAgainst == SecurityPolicies.None
                    || securityProfileToCheckAgainst == SecurityPolicies.Basic128Rsa15
                    || securityProfileToCheckAgainst == SecurityPolicies.Basic256)
                    {
                        return true;
                    }
                    break;
                case SecurityPolicies.Aes256_Sha256_RsaPss:
                    if (securityProfileToCheckAgainst == SecurityPolicies.None
                    || securityProfileToCheckAgainst == SecurityPolicies.Basic128Rsa15
                    || securityProfileToCheckAgainst == SecurityPolicies.Basic256
                    || securityProfileToCheckAgainst == SecurityPolicies.Basic256Sha256
                    || securityProfileToCheckAgainst == SecurityPolicies.Aes128_Sha256_RsaOaep)
                    {
                        return true;
                    }
                    break;
                case SecurityPolicies.Aes128_Sha256_RsaOaep:
                    if (securityProfileToCheckAgainst == SecurityPolicies.None
                    || securityProfileToCheckAgainst == SecurityPolicies.Basic128Rsa15
                    || securityProfileToCheckAgainst == SecurityPolicies.Basic256
                    || securityProfileToCheckAgainst == SecurityPolicies.Basic256Sha256)
                    {
                        return true;
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Validates the certificate against the trust list.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <param name="chain">The trusted certificate chain.</param>
        /// <param name="applicationUri">The application URI.</param>
        /// <param name="endpointUrl">The endpoint URL.</param>
        /// <param name="checkOwnCertificate">Checks if the client has a certificate.</param>
        /// <exception cref="StatusException">Thrown if an error occurs.</exception>
        private void ValidateCertificate(ICertificate certificate, ICertificate[] chain, string applicationUri, string endpointUrl, bool checkOwnCertificate)
        {
            // validate the client certificate
            if (checkOwnCertificate && Application.ApplicationCertificate == null)
            {
                // This guard applies only when the caller asks for the own-certificate check.
                // Without an application certificate no secured connection is possible, so it
                // fails before any validation is done.
                throw new StatusException(StatusCodes.BadCertificateInvalid, "The client application does not have a certificate assigned. Secured connections are not possible.");
            }

            // The real validation is left to the application's CertificateValidator, with the
            // session passed as context; its result or exception is what the caller sees.
            Application.CertificateValidator.Validate(certificate, chain, applicationUri, endpointUrl, this);
        }

        /// <summary>
        /// Checks the session is in the state required to complete the operation.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <exception cref="System.InvalidOperationException">Thrown if the Session is not in the correct state.</exception>
        protected void CheckSessionState(State state)
        {
            // The state must match exactly; being in any other state throws, and the message names
            // the current state.
            if (m_state != state)
            {
                throw new InvalidOperationException("The operation is not available because the session is in the '" + m_state + "' state.");
            }
        }

        /// <summary>
        /// Adapts/changes the current watchdog timings, e.g. due to load on the server
        /// </summary>
        private void AdaptWatchDogTimes()
        {
            // The watchdog cycle is capped at half the revised session timeout. Example: timeout
            // 10000 and cycle 8000 give a new cycle of 5000, while a cycle of 4000 is left as it
            // is. The UInt32 cast drops any fraction.
            if (WatchdogCycleTime > (RevicedSessionTimeout / 2.0))
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                {
                    TraceBase<TraceClientModuleInfo>.Info("Overriding WatchdogCycleTime to {0}.", (UInt32)(RevicedSessionTimeout / 2));
                }

                WatchdogCycleTime = (UInt32)(RevicedSessionTimeout / 2);
            }
        }

        /// <summary>
        /// Changes the session state.
        /// </summary>
        /// <param name="state">The state.</param>
        private void ChangeSessionState(State state)
        {
            // Holding m_lock makes the timer changes, the cleanup and the m_state update one step
            // for any other code that uses the same lock.
            lock (m_lock)
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();

                    TraceBase<TraceClientModuleInfo>.Data(block, "Session.State {");
                    TraceBase<TraceClientModuleInfo>.Data(block, "   OldState = {0}", m_state);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   NewState = {0}", state);
                    TraceBase<TraceClientModuleInfo>.Data(block, "}");

                    TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                }
                
                // start the watchdog timer.
                if (state == State.Connected)
                {
                    // A timer is created only if none exists, so a repeated transition to
                    // Connected does not start a second watchdog.
                    if (m_watchdogTimer == null)
                    {
                        // Adapt Timing before StartTimer is invoked
                        AdaptWatchDogTimes();

                        // start watchdog...
                        m_watchdogReadPending = false;
                        // The pending flag is cleared and the read time is set one cycle ahead of
                        // the current tick count before the timer starts.
                        m_watchdogReadTime = Utils.GetTickCount() + WatchdogCycleTime;
                        // The current m_connectCounter is passed as the timer's state object, so
                        // each callback receives the value from when this timer was created. The
                        // due time and the period are both the cycle time.
                        m_watchdogTimer = new Timer(OnWatchdogCycle, m_connectCounter, (int)WatchdogCycleTime, (int)WatchdogCycleTime);
                    }
                }
                else
                {
                    // Every state other than Connected disposes the watchdog and resets its
                    // pending flag and read time.
                    if (m_watchdogTimer != null)
                    {
                        // ... and stop it.
                        m_watchdogReadPending = false;
                        m_watchdogReadTime = Utils.GetTickCount();
                        m_watchdogTimer.Dispose();
                        m_watchdogTimer = null;
                    }
                }

                // stop the reconnect timer.
                if (state == State.Connected || state == State.Disconnected || state == State.Disconnecting)
                {
                    // The reconnect timer is stopped only for Connected, Disconnected and
                    // Disconnecting; any other state leaves it running.
                    if (m_reconnectTimer != null)
                    {
                        m_reconnectTimer.Dispose();
                        m_reconnectTimer = null;
                    }
                }

                // cleanup.
                if (state == State.Disconnected)
                {
                    // Only a full disconnect disposes the inner session, drops queued publish
                    // requests and clears m_connectedOnce.
                    if (m_session != null)
                    {
                        m_session.Dispose();
                        m_session = null;
                    }

                    m_publishRequests.Clear();
                    m_publishQueue.Clear();
                    m_connectedOnce = false;
                }

                // cleanup information about last known server state when not connected.
                if (state != State.Connected)
                {
                    // The last known server state is reset to Unknown for every state other than
                    // Connected.
                    m_lastServerState = ServerState.Unknown;
                }

                // The new state is stored last, after all timer and cleanup work for the
                // transition is done.
                m_state = state;
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Creates a request header.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>The request header.</returns>
        protected RequestHeader GetRequestHeader(RequestSettings settings)
        {
            // A null settings object falls back to DefaultRequestSettings, so every field below
            // has a source.
            if (settings == null)
            {
                settings = DefaultRequestSettings;
            }

            // The session's authentication token, the diagnostics mask and the operation timeout
            // are copied into every header. AuditEntryId is always null.
            var header = new RequestHeader
            {
                RequestHandle = settings.RequestId,                
                Timestamp = DateTime.UtcNow,                                
                AuditEntryId = null,
                AuthenticationToken = m_authenticationToken,                
                ReturnDiagnostics = (uint)settings.DiagnosticsMasks,
                TimeoutHint = (uint)settings.OperationTimeout
            };

            // A RequestHandle of zero means the caller gave none, so one is generated from
            // m_requestCounter. Any value under 1000000, including a negative value after
            // wraparound, is raised to 1000000. Example: if the increment returns 42, both the
            // counter and the handle become 1000000.
            if (header.RequestHandle == 0)
            {
                int requestId = Utils.IncrementIdentifier(ref m_requestCounter);

                if (requestId < 1000000)
                {
                    m_requestCounter = requestId = 1000000;
                }

                header.RequestHandle = (uint)requestId;
            }

            // TimeoutHint is capped at SecureChannelTimeout. Example: an OperationTimeout of
            // 120000 with a channel timeout of 60000 gives a hint of 60000.
            if (header.TimeoutHint > SecureChannelTimeout)
            {
                header.TimeoutHint = (uint)SecureChannelTimeout;
            }

            return header;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Only an empty transport profile or one of the two SOAP/HTTP profiles leads to rewriting;
        /// any other profile returns the URL as given. Rewriting appends "/discovery" for the http,
        /// net.pipe and net.tcp schemes. Example: path "/Server" becomes "/Server/discovery". Other
        /// schemes are only rebuilt through UriBuilder.
        /// </summary>
        private Uri GetDiscoveryUrlFromUrl(Uri endpointUrl, string transportProfileUri)
        {
            // only transform URLs of the SOAP/HTTP transport profiles
            if (!String.IsNullOrEmpty(transportProfileUri))
            {
                if (transportProfileUri != "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml"
                    && transportProfileUri != "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml-uabinary")
                {
                    return endpointUrl;
                }
            }

            // A null URL with a matching or empty profile is returned as null.
            if (endpointUrl != null)
            {
                var builder = new UriBuilder(endpointUrl);

                switch (builder.Scheme)
                {
                    case "http":
                    case "net.pipe":
                    case "net.tcp":
                    {
                        // append the discovery suffix if it is missing.
                        if (!endpointUrl.PathAndQuery.EndsWith("/discovery"))
                        {
                            builder.Path += "/discovery";
                        }

                        break;
                    }
                }

                return builder.Uri;
            }

            return endpointUrl;
        }

        /// <summary>
        /// Converts the requested keep-alive time and lifetime into counts of publishing intervals,
        /// keeping each count at least 1 and the lifetime count at least three times the keep-alive
        /// count. Example: an interval of 500, a keep-alive time of 10000 and a lifetime of 20000
        /// give a keep-alive count of 20 and a lifetime count of 40, which is raised to 60.
        /// </summary>
        private void AdjustSubscriptionIntervals(double requestedPublishingInterval, double requestedMaxKeepAliveTime, double requestedLifetime, out uint requestedMaxKeepAliveCount, out uint requestedLifetimeCount)
        {
            // A zero or negative interval is replaced with 100 before the divisions below. This
            // keeps the division away from zero and sign changes.
            if (requestedPublishingInterval <= 0)
            {
                requestedPublishingInterval = 100;
            }

            // The cast truncates the quotient, so 1999 / 500 gives 3.
            requestedMaxKeepAliveCount = (uint)(requestedMaxKeepAliveTime / requestedPublishingInterval);
            if (requestedMaxKeepAliveCount < 1)
            {
                requestedMaxKeepAliveCount = 1;
            }

            requestedLifetimeCount = (uint)(requestedLifetime / requestedPublishingInterval);
            if (requestedLifetimeCount < 1)
            {
                requestedLifetimeCount = 1;
            }

            // This runs after both minimums, so a lifetime count of 1 with a keep-alive count of 1
            // becomes 3.
            if (requestedLifetimeCount < (requestedMaxKeepAliveCount * 3))
            {                
                requestedLifetimeCount = requestedMaxKeepAliveCount * 3;
            }
        }

        /// <summary>
        /// Writes the endpoint's URL, security settings and transport profile into an open trace
        /// data block. The endpoint must not be null, since its fields are read directly.
        /// </summary>
        private void TraceEndpoint(
            TraceBlock block,
            EndpointDescription endpoint,
            string name)
        {
            TraceBase<TraceClientModuleInfo>.Data(block, "   {0} [", name);
            TraceBase<TraceClientModuleInfo>.Data(block, "      EndpointUrl = {0}", endpoint.EndpointUrl);
            TraceBase<TraceClientModuleInfo>.Data(block, "      SecurityLevel = {0}", endpoint.SecurityLevel);
            TraceBase<TraceClientModuleInfo>.Data(block, "      SecurityMode = {0}", endpoint.SecurityMode);
            TraceBase<TraceClientModuleInfo>.Data(block, "      SecurityPolicyUri = {0}", endpoint.SecurityPolicyUri);
            TraceBase<TraceClientModuleInfo>.Data(block, "      TransportProfileUri = {0}", endpoint.TransportProfileUri);
            if (endpoint.ServerCertificate != null)
            {
                try
                {
                    // The certificate is loaded only to report its public key size. A load failure
                    // is logged as a warning and the trace block is still closed.
                    var certificate = new Certificate(endpoint.ServerCertificate, true);
                    TraceBase<TraceClientModuleInfo>.Data(block, "      PublicKeySize = {0}", certificate.PublicKeySize);
                }
                catch (Exception e)
                {
                    TraceBase<TraceClientModuleInfo>.Warning(e, "Could not load server certificate of endpoint");
                }
            }
            TraceBase<TraceClientModuleInfo>.Data(block, "   ]");
        }

        /// <summary>
        /// Raises the connection status update event.
        /// </summary>
        private void RaiseConnectionStatusUpdateEvent(ServerConnectionStatus status, StatusCode error)
        {
            // The current ConnectionStatus is used as the previous status.
            RaiseConnectionStatusUpdateEvent(status, ConnectionStatus, error);
        }

        /// <summary>
        /// Raises the connection status update event.
        /// </summary>
        private void RaiseConnectionStatusUpdateEvent(ServerConnectionStatus status, ServerConnectionStatus previousStatus, StatusCode error)
        {
            // An unchanged status neither updates ConnectionStatus nor raises the event.
            if (previousStatus == status)
            {
                return;
            }

            // The new status is stored before the handler runs, and is stored even when there are
            // no subscribers.
            ConnectionStatus = status;

            // Copying the delegate to a local keeps the null check and the invocation on the same
            // handler list, even if another thread unsubscribes in between.
            var callback = ConnectionStatusUpdate;
            if (callback != null)
            {
                var args = new ServerConnectionStatusUpdateEventArgs(status, previousStatus, error);

                try
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                    {
                        TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Calling ConnectionStatusUpdate EventHandler");
                    }
                    // Handler exceptions are caught and logged so they cannot escape into the
                    // session code that raised the status change.
                    callback(this, args);
                }
                catch (Exception e)
                {
                    TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error raising ConnectionStatusUpdate event.");
                }
                finally
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                    {
                        TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Calling ConnectionStatusUpdate EventHandler");
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on event monitored items; other items pass through untouched. FilterErrors is
        /// set to the returned EventFilterResult only when it holds a bad code, and is null
        /// otherwise. Any diagnostic infos are then folded into the status codes and the diagnostic
        /// lists are cleared.
        /// </summary>
        private void UpdateFilterResult(
            MonitoredItem monitoredItem,
            ExtensionObject result,
            DiagnosticInfoCollection diagnosticInfos,
            IList<string> stringTable)
        {
            var item = monitoredItem as EventMonitoredItem;
            if (item != null)
            {
                if (result != null)
                {
                    var filterResult = result.Body as EventFilterResult;
                    if (filterResult != null && !IsEventFilterResultGood(filterResult))
                    {
                        // IsEventFilterResultGood runs only on a non-null EventFilterResult; a
                        // body of any other type leads to null FilterErrors.
                        item.FilterErrors = filterResult;
                    }
                    else
                    {
                        item.FilterErrors = null;
                    }
                }
                else
                {
                    item.FilterErrors = null;
                }
                
                if(item.FilterErrors != null)
                {
                    if(item.FilterErrors.SelectClauseResults != null &&
                        item.FilterErrors.SelectClauseDiagnosticInfos != null)
                    {
                        StatusCodeCollection results = item.FilterErrors.SelectClauseResults;
                        for (int ii = 0; ii < item.FilterErrors.SelectClauseResults.Count; ii++)
                        {
                            // Each select clause code is rebuilt with its own index into the
                            // diagnostic list and the string table, so index ii takes the
                            // diagnostic at ii.
                            results[ii] = new StatusCode(results[ii], ii, item.FilterErrors.SelectClauseDiagnosticInfos, stringTable);
                        }
                        // The diagnostic list is cleared once folded in, so a later call will not
                        // fold it again.
                        item.FilterErrors.SelectClauseDiagnosticInfos = null;
                    }

                    if(item.FilterErrors.WhereClauseResult != null)
                    {
                        ContentFilterResult whereClauseResult = item.FilterErrors.WhereClauseResult;
                        if(whereClauseResult.ElementResults != null &&
                            whereClauseResult.ElementDiagnosticInfos != null)
                        {
                            for (int ii = 0; ii < whereClauseResult.ElementResults.Count; ii++)
                            {
                                // Each element's code takes the element diagnostic at the same
                                // index. Its operand codes below use the element's own operand
                                // diagnostic list.
                                whereClauseResult.ElementResults[ii].StatusCode = new StatusCode(whereClauseResult.ElementResults[ii].StatusCode, ii, whereClauseResult.ElementDiagnosticInfos, stringTable);

                                if(whereClauseResult.ElementResults[ii].OperandStatusCodes != null &&
                                    whereClauseResult.ElementResults[ii].OperandDiagnosticInfos != null)
                                {
                                    for (int jj = 0; jj < whereClauseResult.ElementResults[ii].OperandStatusCodes.Count; jj++)
                                    {
                                        whereClauseResult.ElementResults[ii].OperandStatusCodes[jj] = new StatusCode(whereClauseResult.ElementResults[ii].OperandStatusCodes[jj], jj, whereClauseResult.ElementResults[ii].OperandDiagnosticInfos, stringTable);
                                    }
                                    // Operand diagnostics are cleared per element, but only for
                                    // elements that had both operand codes and operand
                                    // diagnostics.
                                    whereClauseResult.ElementResults[ii].OperandDiagnosticInfos = null;
                                }
                            }
                            // Element diagnostics are cleared only after every element and its
                            // operands have been rebuilt.
                            whereClauseResult.ElementDiagnosticInfos = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false at the first bad code among the select clause results or the where clause
        /// element results. It returns true only if no code in either list is bad.
        /// </summary>
        private bool IsEventFilterResultGood(EventFilterResult result)
        {
            // check the select clause results.
            foreach (StatusCode code in result.SelectClauseResults)
            {
                if (code.IsBad())
                {
                    return false;
                }
            }

            // check the where clause results.
            foreach (ContentFilterElementResult code in result.WhereClauseResult.ElementResults)
            {
                if (code.StatusCode.IsBad())
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Returns the revised value of the specific operation limit.
        /// </summary>
        /// <param name="operationType">Operation type</param>
        /// <returns>Value of specific operation limit. This value is constrained to be less than <see cref="ServerOperationLimits.MaxArrayLength"/>.</returns>
        internal uint GetRevisedServiceOperationLimit(OperationLimits.OperationType operationType)
        {
            // Maps each operation type to the matching server limit, clamped to MaxArrayLength.
            // The three monitored item operations share one limit, as do the four node management
            // operations and register and unregister. Any type not listed returns 0.
            switch (operationType)
            {
                case OperationLimits.OperationType.Read:
                    return ClampToMaxArrayLength(ServerOperationLimits.MaxNodesPerRead);
                case OperationLimits.OperationType.HistoryReadData:
                    return ClampToMaxArrayLength(ServerOperationLimits.MaxNodesPerHistoryReadData);
                case OperationLimits.OperationType.HistoryReadEvents:
                    return ClampToMaxArrayLength(ServerOperationLimits.MaxNodesPerHistoryReadEvents);
                case OperationLimits.OperationType.Write:
                    return ClampToMaxArrayLength(ServerOperationLimits.MaxNodesPerWrite);
                case OperationLimits.OperationType.HistoryUpdateData:
                    return ClampToMaxArrayLength(ServerOperationLimits.MaxNodesPerHistoryUpdateData);
                case OperationLimits.OperationType.HistoryUpdateEvents:
                    return ClampToMaxArrayLength(ServerOperationLimits.MaxNodesPerHistoryUpdateEvents);
                case OperationLimits.OperationType.CallList:
                    return ClampToMaxArrayLength(ServerOperationLimits.MaxNodesPerMethodCall);
                case OperationLimits.OperationType.CreateMonitoredItems:
                case OperationLimits.OperationType.ModifyMonitoredItems:
                case OperationLimits.OperationType.DeleteMonitoredItems:
                    return ClampToMaxArrayLength(ServerOperationLimits.MaxMonitoredItemsPerCall);
                case OperationLimits.OperationType.AddNodes:
                case OperationLimits.OperationType.AddReferences:
                case OperationLimits.OperationType.DeleteNodes:
                case OperationLimits.OperationType.DeleteReferences:
                    return ClampToMaxArrayLength(ServerOperationLimits.MaxNodesPerNodeManagement);
                case OperationLimits.OperationType.BrowseList:
                    return ClampToMaxArrayLength(ServerOperationLimits.MaxNodesPerBrowse);
                case OperationLimits.OperationType.TranslateBrowsePathsToNodeIds:
                    return ClampToMaxArrayLength(ServerOperationLimits.MaxNodesPerTranslateBrowsePathsToNodeIds);
                case OperationLimits.OperationType.RegisterNodes:
                case OperationLimits.OperationType.UnregisterNodes:
                    return ClampToMaxArrayLength(ServerOperationLimits.MaxNodesPerRegisterNodes);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Clamp the values to maximum allowed array length.
        /// </summary>
        /// <param name="operationLimit">The operation limit value.</param>
        /// <returns></returns>
        private uint ClampToMaxArrayLength(uint operationLimit)
        {
            // A limit equal to or above MaxArrayLength is replaced by MaxArrayLength; smaller
            // limits, including 0, pass through unchanged. Example: a limit of 5000 with a
            // MaxArrayLength of 1000 gives 1000.
            if (operationLimit >= ServerOperationLimits.MaxArrayLength)
            {
                return ServerOperationLimits.MaxArrayLength;
            }

            return operationLimit;
        }
    }
}
