/*
 * Completes activation of a client session and then runs two chained asynchronous reads against
 * the server. The first read gets MaxNodesPerRead and MaxArrayLength; the second gets the
 * namespace array, the server array and the remaining operation limits. After that the connection
 * status is set to Connected and a waiting connect request is released. The steps always run in
 * the order OnActivateSessionComplete, OnReadLimitsComplete, OnReadNamespaceArrayComplete, and
 * each passes the same request object along as AsyncState. They share m_state, m_connectCounter,
 * m_session, m_lock and ServerOperationLimits. On failure, ReconnectRequired and the status-code
 * stop list decide between faulting the request and starting a reconnect cycle, and
 * TransportChannel_Closed makes the same choice when a connected channel drops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    public partial class Session : IServiceClient, IDisposable, IMapperContext
    {
        #region Private Methods
        
        /// <summary>
        /// Callback for the asynchronous ActivateSession call. When the request carries a session
        /// id, it copies the negotiated session data into the Session under m_lock and switches to
        /// Connected. It then starts the limits read, which hands the same request on so the read
        /// chain can finish it later. Any exception, including the stale-attempt check below, ends
        /// in the catch, which faults the request, closes a half-opened session or restarts the
        /// connection.
        /// </summary>
        private void OnActivateSessionComplete(IAsyncResult result)
        {
            if (TraceClientModuleInfo.IncludeProgramFlow)
            {
                TraceClientModuleInfo.ProgramFlow("=> Session.OnActivateSessionComplete");
            }

            // The cast sits outside the try, so an AsyncState of any other type throws here and
            // never reaches the catch below.
            ConnectAsyncResult request = (ConnectAsyncResult)result.AsyncState;
            // Stays true until the staleness check passes. The catch uses it to decide whether the
            // server-side session from this attempt must be closed. It is still true when
            // EndActivateSession itself throws.
            bool firstConnect = true;

            try
            {
                // complete the process.
                byte[] serverNonce;
                StatusCodeCollection certificateResults;
                DiagnosticInfoCollection certificateDiagnosticInfos;
                // Throws when the service call failed; that exception is handled by the catch
                // below.
                ResponseHeader header = request.Session.EndActivateSession(
                    result,
                    out serverNonce,
                    out certificateResults,
                    out certificateDiagnosticInfos);
                
                // Three conditions reject the result: the session is no longer connecting or
                // reconnecting, the request is already completed, or a newer attempt exists.
                // Example: a request with ConnectCounter 3 that arrives while m_connectCounter is
                // 4 is abandoned. In that case the catch faults it at once and does not close or
                // reconnect anything.
                if ((m_state != State.Connecting && m_state != State.Reconnecting) ||
                    request.IsCompleted ||
                    request.ConnectCounter < m_connectCounter)
                {
                    // Connect() is not allowed in this state or the request was already completed 
                    // or the connection attempt is an old one (example: Reconnect while currently connecting)
                    throw new StatusException(StatusCodes.BadOperationAbandoned);
                }

                // From here on, failures no longer close the server session in the catch.
                firstConnect = false;

                // ReconnectRequired reads this to choose between AutomaticReconnect and the
                // request's RetryInitialConnect flag.
                m_connectedOnce = true;

                request.ServerNonce = serverNonce;
                
                // save session state.
                bool revisedSession = false;

                // All session fields are replaced under one lock so that readers never see values
                // from two different activations mixed.
                lock (m_lock)
                {
                    // A null SessionId leaves every session field and the state unchanged, but the
                    // limits read below still starts.
                    revisedSession = !NodeId.IsNull(request.SessionId);

                    if (revisedSession)
                    {
                        m_authenticationToken = request.AuthenticationToken;
                        m_sessionId = request.SessionId;
                        m_revisedSessionTimeout = request.RevisedSessionTimeout;
                        m_serverNonce = request.ServerNonce;
                        m_serverCertificate = request.ServerCertificate;
                        m_serverCertificateChain = request.ServerCertificateChain;
                        m_serverEndpoints = request.ServerEndpoints;
                        m_serverSoftwareCertificates = request.ServerSoftwareCertificates;
                        m_maxRequestMessageSize = request.MaxRequestMessageSize;
                        m_session = request.Session;

                        if (TraceClientModuleInfo.IncludeInfo)
                        {
                            TraceClientModuleInfo.Info($"Session activated (SessionId={request.SessionId})");
                        }

                        if (TraceClientModuleInfo.IncludeData)
                        {
                            TraceBlock block = TraceClientModuleInfo.StartDataBlock();
                            TraceClientModuleInfo.Data(block, "Session.Connected {");
                            TraceClientModuleInfo.Data(block, "   SessionId = {0}", m_sessionId);
                            // The token itself is never written to the trace, only whether it is
                            // set.
                            TraceClientModuleInfo.Data(block, "   AuthenticationToken = {0}", NodeId.IsNull(m_authenticationToken) ? "(null)" : "***");
                            TraceClientModuleInfo.Data(block, "   ServerNonce = {0}", (ByteString)m_serverNonce);
                            TraceClientModuleInfo.Data(block, "   ServerCertificate = {0}", m_serverCertificate);
                            TraceClientModuleInfo.Data(block, "}");
                            TraceClientModuleInfo.EndDataBlock(block);
                        }

                        if (m_session != null)
                        {
                            // A handler is attached for each activated session.
                            // TransportChannel_Closed therefore compares the sender with the
                            // current channel to ignore events from older channels.
                            m_session.TransportChannel.Closed += TransportChannel_Closed;
                        }
                    }
                }

                // The state change happens outside the lock, after all fields have been written.
                if (revisedSession)
                {
                    // update connection status
                    ChangeSessionState(State.Connected);
                }

                // read the servers operation limits.
                var nodesToRead = new ReadValueIdCollection
                {
                     new ReadValueId()
                     {
                        NodeId = VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerRead,
                        AttributeId = Attributes.Value
                     },
                     new ReadValueId()
                     {
                        NodeId = VariableIds.Server_ServerCapabilities_MaxArrayLength,
                        AttributeId = Attributes.Value
                     }
                };

                // The order of nodesToRead fixes the result indexes in OnReadLimitsComplete: index
                // 0 is MaxNodesPerRead and index 1 is MaxArrayLength. The request is passed as
                // AsyncState so the chain can check for staleness and complete it.
                ServiceClient.BeginRead(this, nodesToRead, 0, TimestampsToReturn.Neither, null, OnReadLimitsComplete, request);

                // a status is returned if the password must be changed.
                // the status gets reported but processing continues because the user may need to use the
                // the ChangePassword() function on the UserIdentity object to set a new password before
                // the server will allow them to do anything else.
                if (header.ServiceResult == StatusCodes.GoodPasswordChangeRequired)
                { 
                    // The delegate is copied to a local first, so a subscriber removed between the
                    // null check and the call cannot cause a null invocation.
                    PasswordChangeRequiredEventHandler handler = PasswordChangeRequired;

                    if (handler != null)
                    {
                        handler(this, new EventArgs());
                    }
                }
            }
            catch (Exception ex)
            {
                // check if a newer connect attempt is in progress
                if (request.ConnectCounter < m_connectCounter)
                {
                    // complete with the exception that failed it.
                    // no need to reconnect since new attempt is already running
                    request.Fault(ex);
                    // The newer attempt owns the connection, so this one only completes with its
                    // error and leaves the session and state alone.
                    return;
                }
                TraceClientModuleInfo.Error(ex, "Error during OnActivateSessionComplete.");

                // if the first connect attempt failed close the open session on the server.
                if (firstConnect)
                {
                    // Uses the token kept on the request, because the Session fields were never
                    // updated for this attempt. The token and nonce are then cleared on both the
                    // Session and the request so that neither keeps the values of the closed
                    // session.
                    CloseSessionOnFailedActivate(request.Session, request.AuthenticationToken);

                    m_authenticationToken = null;
                    m_serverNonce = null;
                    request.AuthenticationToken = null;
                    request.ServerNonce = null;
                }
                
                lock (m_lock)
                {
                    // Clears the current reconnect request only when it is this one, so a
                    // different pending reconnect is not dropped.
                    if (m_currentReconnectRequest == request)
                    {
                        m_currentReconnectRequest = null;
                    }
                }

                // The branch needs every condition at once. The flag set below makes the condition
                // false on a second identical failure, so this workaround runs at most once per
                // reconnect request.
                if (request is ReconnectAsyncResult reconnectRequest &&
                    ex is StatusException se &&
                    se.StatusCode.CodeBits == StatusCodes.BadIdentityTokenInvalid &&
                    UserIdentity != null &&
                    UserIdentity.IdentityType == UserIdentityType.UserName &&
                    reconnectRequest.Endpoint.SecurityMode == MessageSecurityMode.None && //Only trigger anonymous workaround when connecting without security, when using security the error code should not appear
                    !reconnectRequest.ServerCertificateUpdateRequired)
                {
                    // BadIdentityTokenInvalid could be a servers bug that requires no certificate in messages
                    // But username tokens require a certificate therefore a proper client would reconnect using a certificate
                    // But there are still some servers that fail on that

                    // workaround: reconnect using anonymous B, update UserIdentity with serverCert C
                    // so client reconnects using C 

                    reconnectRequest.ServerCertificateUpdateRequired = true;

                    // this finishes the current session without changing the connection status.
                    request.OperationCompleted();

                    // restart the reconnect cycle using an anonymous user token and GetEndpoints to read the servers certificate
                    BeginReconnectCycle(request, true, false);
                    // Returns before ReconnectRequired, so none of its channel disposal happens on
                    // this path.
                    return;
                }
                
                // When no reconnect is wanted, ReconnectRequired has already disposed the
                // request's channels, and the request ends with the error.
                if (!ReconnectRequired(ex, request))
                {
                    request.Fault(ex);
                    return;
                }

                // this finishes the current session without changing the connection status.
                request.OperationCompleted();

                // start the reconnect cycle with no delay
                BeginReconnectCycle(request, false, false);
            }
            finally
            {
                // Runs on every path, including the early returns in the catch.
                if (TraceClientModuleInfo.IncludeProgramFlow)
                {
                    TraceClientModuleInfo.ProgramFlow("<= Session.OnActivateSessionComplete");
                }
            }
        }
        
        /// <summary>
        /// Handles loss of a transport channel. When the session is not Connected, it only clears
        /// the reverse-connect group, if enabled, and raises no status event. For the current
        /// channel of a connected session, it either starts an automatic reconnect or moves to
        /// Disconnected and deletes subscriptions. The status event is always raised before any
        /// state change.
        /// </summary>
        private void TransportChannel_Closed(object sender, ConnectionStateChangeEventArgs e)
        {
            if (TraceStackModuleInfo.IncludeProgramFlow)
            {
                TraceStackModuleInfo.ProgramFlow("=> Session.TransportChannel_Closed");
            }

            try
            {
                // Closed events during connecting, reconnecting or disconnecting are left to the
                // code driving those states.
                if (m_state != State.Connected)
                {
                    if (IsReverseConnectEnabled)
                    {
                        ReverseConnectManager.GetConnectionGroup(ClientListeningUrl).Clear();
                    }
                    return;
                }

                // Handlers from earlier activations stay attached, so events from a channel that
                // is no longer m_session's are ignored.
                if (sender != m_session.TransportChannel)
                {
                    return;
                }

                // The same stop list used for failed connects applies here. For example, a channel
                // closed with BadCertificateRevoked goes to Disconnected even when
                // AutomaticReconnect is on.
                if (AutomaticReconnect && !StopReconnectOnStatusCode(e.Error))
                {
                    RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.ConnectionErrorClientReconnect, e.Error);

                    if (TraceClientModuleInfo.IncludeWarning)
                    {
                        TraceClientModuleInfo.Warning("TransportChannel closed for Session {0}. Start Reconnect.", m_sessionId);
                    }

                    // automatically reconnect.
                    BeginReconnectCycle(null, true, true);
                    return;
                }

                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, e.Error);

                if (TraceClientModuleInfo.IncludeWarning)
                {
                    TraceClientModuleInfo.Warning("TransportChannel closed for Session {0}. Disconnected.", m_sessionId);
                }

                // initiate a disconnect.
                ChangeSessionState(State.Disconnected);
                
                // subscriptions are deleted after the disconnect.
                ChangeSubscriptionStatusAfterDisconnect(SubscriptionCleanupPolicy.Delete);
            }
            finally
            {
                if (TraceStackModuleInfo.IncludeProgramFlow)
                {
                    TraceStackModuleInfo.ProgramFlow("<= Session.TransportChannel_Closed");
                }
            }
        }
        
        /// <summary>
        /// Best-effort close of a session that was created but whose activation failed. Every
        /// exception is swallowed, including the one thrown when session is null.
        /// </summary>
        private void CloseSessionOnFailedActivate(SessionClient session, NodeId authenticationToken)
        {
            try
            {
                TraceClientModuleInfo.Info("CLOSE SESSION ON FAIL [{0}]", (session != null && session.TransportChannel != null && session.TransportChannel.EndpointDescription != null) ? session.TransportChannel.EndpointDescription.EndpointUrl : "(unknown)");

                var requestHeader = GetRequestHeader(DefaultRequestSettings);
                // A fixed 5000 ms hint keeps the close from waiting for the normal request
                // timeout.
                requestHeader.TimeoutHint = 5000;
                // The token is passed explicitly because the Session fields do not hold it for a
                // failed activation.
                requestHeader.AuthenticationToken = authenticationToken;
                session.CloseSession(requestHeader, true);
                // The transport is closed after the CloseSession call, so that call still has a
                // channel to travel on.
                session.Close();
            }
            catch (Exception)
            {
                // ignore error since session probably never activated.
            }
        }
        
        /// <summary>
        /// Third and last step of the chain. It stores the namespace and server tables and the
        /// remaining operation limits. Its finally block always sets the status to Connected,
        /// completes a waiting connect request and raises the status event, even after the early
        /// returns and the catch.
        /// </summary>
        private void OnReadNamespaceArrayComplete(IAsyncResult result)
        {
            if (TraceClientModuleInfo.IncludeProgramFlow)
            {
                TraceClientModuleInfo.ProgramFlow(
                    "=> Session.OnReadNamespaceArrayComplete(SessionId={0})",
                    m_sessionId);
            }

            // The same AsyncState is tried as three types. The base type is used in the catch, and
            // the two derived types are used for the staleness checks and for completion.
            SessionAsyncResult request = result.AsyncState as SessionAsyncResult;
            ConnectAsyncResult connectRequest = result.AsyncState as ConnectAsyncResult;
            ReactivateAsyncResult reactivateRequest = result.AsyncState as ReactivateAsyncResult;

            try
            {
                List<DataValue> results = ServiceClient.EndRead(this, result);

                if (connectRequest != null)
                {
                    // A newer session has replaced this one; the return still runs the finally
                    // block below.
                    if (m_session != connectRequest.Session)
                    {
                        return;
                    }
                }
                else if (reactivateRequest != null)
                {
                    if (m_session != reactivateRequest.Session)
                    {
                        return;
                    }
                }

                // store the namespace table.
                string[] namespaceUris = results[0].GetValue(default(string[]));

                // When no string array can be read, the existing namespace table is kept.
                if (namespaceUris != null)
                {
                    m_session.MessageContext.NamespaceUris = new NamespaceTable(namespaceUris);
                }

                // Taken from the NamespaceUris property after the table has been replaced, so it
                // reflects the new table when one was read.
                m_currentNamespaceTable = NamespaceUris;

                if (TraceClientModuleInfo.IncludeData)
                {
                    TraceBlock block = TraceClientModuleInfo.StartDataBlock();
                    TraceClientModuleInfo.Data(block, "NamespaceUris {");

                    foreach (string namespaceUri in m_currentNamespaceTable)
                    {
                        TraceClientModuleInfo.Data(block, "   {0}", namespaceUri);
                    }

                    TraceClientModuleInfo.Data(block, "}");
                    TraceClientModuleInfo.EndDataBlock(block);
                }

                // store the server uris table.
                string[] serverUris = results[1].GetValue(default(string[]));

                // As with namespaces, a missing server array keeps the previous table.
                if (serverUris != null)
                {
                    m_session.MessageContext.ServerUris = new StringTable(serverUris);
                }
                
                if (TraceClientModuleInfo.IncludeData)
                {
                    TraceBlock block = TraceClientModuleInfo.StartDataBlock();
                    TraceClientModuleInfo.Data(block, "ServerUris {");
                    
                    foreach (string serverUri in m_session.MessageContext.ServerUris)
                    {
                        TraceClientModuleInfo.Data(block, "   {0}", serverUri);
                    }

                    TraceClientModuleInfo.Data(block, "}");
                    TraceClientModuleInfo.EndDataBlock(block);
                }

                // store operations limits
                var maxNodesPerHistoryReadData = results[2].GetValue<uint>(0);
                var maxNodesPerHistoryReadEvents = results[3].GetValue<uint>(0);
                var maxNodesPerWrite = results[4].GetValue<uint>(0);
                var maxNodesPerHistoryUpdateData = results[5].GetValue<uint>(0);
                var maxNodesPerHistoryUpdateEvents = results[6].GetValue<uint>(0);
                var maxNodesPerMethodCall = results[7].GetValue<uint>(0);
                var maxNodesPerBrowse = results[8].GetValue<uint>(0);
                var maxNodesPerRegisterNodes = results[9].GetValue<uint>(0);
                var maxNodesPerTranslateBrowsePathsToNodeIds = results[10].GetValue<uint>(0);
                var maxNodesPerNodeManagement = results[11].GetValue<uint>(0);
                var maxMonitoredItemsPerCall = results[12].GetValue<uint>(0);

                // These assignments use ServerOperationLimits without creating it, so they rely on
                // OnReadLimitsComplete having created it first.
                ServerOperationLimits.MaxNodesPerHistoryReadData = maxNodesPerHistoryReadData;
                ServerOperationLimits.MaxNodesPerHistoryReadEvents = maxNodesPerHistoryReadEvents;
                ServerOperationLimits.MaxNodesPerWrite = maxNodesPerWrite;
                ServerOperationLimits.MaxNodesPerHistoryUpdateData = maxNodesPerHistoryUpdateData;
                ServerOperationLimits.MaxNodesPerHistoryUpdateEvents = maxNodesPerHistoryUpdateEvents;
                ServerOperationLimits.MaxNodesPerMethodCall = maxNodesPerMethodCall;
                ServerOperationLimits.MaxNodesPerBrowse = maxNodesPerBrowse;
                ServerOperationLimits.MaxNodesPerRegisterNodes = maxNodesPerRegisterNodes;
                ServerOperationLimits.MaxNodesPerTranslateBrowsePathsToNodeIds = maxNodesPerTranslateBrowsePathsToNodeIds;
                ServerOperationLimits.MaxNodesPerNodeManagement = maxNodesPerNodeManagement;
                ServerOperationLimits.MaxMonitoredItemsPerCall = maxMonitoredItemsPerCall;

                if (TraceClientModuleInfo.IncludeData)
                {
                    TraceBlock block = TraceClientModuleInfo.StartDataBlock();
                    TraceClientModuleInfo.Data(block, "Server operation limits {");
                    // MaxArrayLength and MaxNodesPerRead come from the earlier read in
                    // OnReadLimitsComplete.
                    TraceClientModuleInfo.Data(block, "   MaxArrayLength = {0}", ServerOperationLimits.MaxArrayLength);
                    TraceClientModuleInfo.Data(block, "   MaxNodesPerRead = {0}", ServerOperationLimits.MaxNodesPerRead);
                    TraceClientModuleInfo.Data(block, "   MaxNodesPerHistoryReadData = {0}", ServerOperationLimits.MaxNodesPerHistoryReadData);
                    TraceClientModuleInfo.Data(block, "   MaxNodesPerHistoryReadEvents = {0}", ServerOperationLimits.MaxNodesPerHistoryReadEvents);
                    TraceClientModuleInfo.Data(block, "   MaxNodesPerWrite = {0}", ServerOperationLimits.MaxNodesPerWrite);
                    TraceClientModuleInfo.Data(block, "   MaxNodesPerHistoryUpdateData = {0}", ServerOperationLimits.MaxNodesPerHistoryUpdateData);
                    TraceClientModuleInfo.Data(block, "   MaxNodesPerHistoryUpdateEvents = {0}", ServerOperationLimits.MaxNodesPerHistoryUpdateEvents);
                    TraceClientModuleInfo.Data(block, "   MaxNodesPerMethodCall = {0}", ServerOperationLimits.MaxNodesPerMethodCall);
                    TraceClientModuleInfo.Data(block, "   MaxNodesPerBrowse = {0}", ServerOperationLimits.MaxNodesPerBrowse);
                    TraceClientModuleInfo.Data(block, "   MaxNodesPerRegisterNodes = {0}", ServerOperationLimits.MaxNodesPerRegisterNodes);
                    TraceClientModuleInfo.Data(block, "   MaxNodesPerTranslateBrowsePathsToNodeIds = {0}", ServerOperationLimits.MaxNodesPerTranslateBrowsePathsToNodeIds);
                    TraceClientModuleInfo.Data(block, "   MaxNodesPerNodeManagement = {0}", ServerOperationLimits.MaxNodesPerNodeManagement);
                    TraceClientModuleInfo.Data(block, "   MaxMonitoredItemsPerCall = {0}", ServerOperationLimits.MaxMonitoredItemsPerCall);
                    TraceClientModuleInfo.Data(block, "}");
                    TraceClientModuleInfo.EndDataBlock(block);
                }

            }
            catch (Exception e)
            {
                // ignore if this is not the current operation and just abort this request.
                if (request.Session != m_session)
                {
                    // A result from a replaced session only faults its own request. The finally
                    // block still runs after this return.
                    request.Fault(e);
                    return;
                }

                // For the current session, a failed read is only logged; the connection still
                // counts as established.
                TraceClientModuleInfo.Error(e, "Could not fetch namespace array or operation limits from the server.");
            }
            finally
            {
                // The previous status is captured before it is overwritten, so the event can
                // report the transition.
                ServerConnectionStatus previousStatus = ConnectionStatus;
                // Update the ConnectionStatus
                ConnectionStatus = ServerConnectionStatus.Connected;

                // release request blocking Connect().
                if (connectRequest != null)
                {
                    // Only connect requests are completed here; a reactivate request is not
                    // completed by this method.
                    connectRequest.OperationCompleted();
                }
                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Connected, previousStatus, StatusCodes.Good);

                if (TraceClientModuleInfo.IncludeProgramFlow)
                {
                    TraceClientModuleInfo.ProgramFlow("<= Session.OnReadNamespaceArrayComplete");
                }
            }
        }
        
        /// <summary>
        /// Second step of the chain. It stores MaxNodesPerRead and MaxArrayLength and then starts
        /// the read that OnReadNamespaceArrayComplete handles. If this step fails for the current
        /// session, the chain ends here and this method itself reports Connected and releases a
        /// waiting connect.
        /// </summary>
        private void OnReadLimitsComplete(IAsyncResult result)
        {
            if (TraceClientModuleInfo.IncludeProgramFlow)
            {
                TraceClientModuleInfo.ProgramFlow(
                    "=> Session.OnReadLimitsComplete(SessionId={0})",
                    m_sessionId);
            }

            SessionAsyncResult request = result.AsyncState as SessionAsyncResult;
            ConnectAsyncResult connectRequest = result.AsyncState as ConnectAsyncResult;
            ReactivateAsyncResult reactivateRequest = result.AsyncState as ReactivateAsyncResult;
            
            try
            {
                // Throws when the read failed; the stale-session checks below only run on success.
                List<DataValue> results = ServiceClient.EndRead(this, result);
                if (connectRequest != null)
                {
                    if (m_session != connectRequest.Session)
                    {
                        return;
                    }
                }
                else if (reactivateRequest != null)
                {
                    if (m_session != reactivateRequest.Session)
                    {
                        return;
                    }
                }
                // store operation limits and select nodesToRead based on them
                var opNodesPerRead = results[0].GetValue<uint>(0);
                var opMaxArrayLength = results[1].GetValue<uint>(0);

                // The limits object is created here when missing, which the next callback depends
                // on.
                if (ServerOperationLimits == null)
                {
                    ServerOperationLimits = new OperationLimits();
                }

                ServerOperationLimits.MaxNodesPerRead = opNodesPerRead;
                ServerOperationLimits.MaxArrayLength = opMaxArrayLength;

                // The position of each entry becomes its result index in
                // OnReadNamespaceArrayComplete. Adding or reordering entries needs the same change
                // to the indexes there.
                var nodesToRead = new ReadValueIdCollection
                {
                    new ReadValueId
                    {
                        NodeId = VariableIds.Server_NamespaceArray,
                        AttributeId = Attributes.Value
                    },
                    new ReadValueId
                    {
                        NodeId = VariableIds.Server_ServerArray,
                        AttributeId = Attributes.Value
                    },
                    new ReadValueId()
                    {
                        NodeId = VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerHistoryReadData,
                        AttributeId = Attributes.Value
                    },
                    new ReadValueId()
                    {
                        NodeId = VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerHistoryReadEvents,
                        AttributeId = Attributes.Value
                    },
                    new ReadValueId()
                    {
                        NodeId = VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerWrite,
                        AttributeId = Attributes.Value
                    },
                    new ReadValueId()
                    {
                        NodeId = VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerHistoryUpdateData,
                        AttributeId = Attributes.Value
                    },
                    new ReadValueId()
                    {
                        NodeId = VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerHistoryUpdateEvents,
                        AttributeId = Attributes.Value
                    },
                    new ReadValueId()
                    {
                        NodeId = VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerMethodCall,
                        AttributeId = Attributes.Value
                    },
                    new ReadValueId()
                    {
                        NodeId = VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerBrowse,
                        AttributeId = Attributes.Value
                    },
                    new ReadValueId()
                    {
                        NodeId = VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerRegisterNodes,
                        AttributeId = Attributes.Value
                    },
                    new ReadValueId()
                    {
                        NodeId = VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerTranslateBrowsePathsToNodeIds,
                        AttributeId = Attributes.Value
                    },
                    new ReadValueId()
                    {
                        NodeId = VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerNodeManagement,
                        AttributeId = Attributes.Value
                    },
                    new ReadValueId()
                    {
                        NodeId = VariableIds.Server_ServerCapabilities_OperationLimits_MaxMonitoredItemsPerCall,
                        AttributeId = Attributes.Value
                    },
                };

                // The request is passed on unchanged, so the last step can complete it.
                ServiceClient.BeginRead(this, nodesToRead, 0, TimestampsToReturn.Neither, null, OnReadNamespaceArrayComplete, request);
            }
            catch (Exception e)
            {
                // ignore if this is not the current operation and just abort this request.
                if (request.Session != m_session)
                {
                    // A replaced session only faults this request and reports no status change.
                    request.Fault(e);
                    return;
                }

                // Failing to read the limits is not fatal; the connection is still reported as
                // established.
                TraceClientModuleInfo.Error(e, "Could not fetch operation limits from server.");

                // The namespace read was never started, so this repeats the status update and
                // connect release that its finally block would have done.
                ServerConnectionStatus previousStatus = ConnectionStatus;
                // Update the ConnectionStatus
                ConnectionStatus = ServerConnectionStatus.Connected;

                // release request blocking Connect().
                if (connectRequest != null)
                {
                    connectRequest.OperationCompleted();
                }
                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Connected, previousStatus, StatusCodes.Good);
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeProgramFlow)
                {
                    TraceClientModuleInfo.ProgramFlow("<= Session.OnReadLimitsComplete");
                }
            }
        }
        
        /// <summary>
        /// Decides whether a failed connect or activate should start a reconnect cycle. License
        /// exceptions and the Disconnected, Disconnecting or Disposed states always give false.
        /// Otherwise the result starts from AutomaticReconnect after a first success, or from
        /// RetryInitialConnect before it (true when there is no request). The stop list can turn it
        /// off. Example: AutomaticReconnect is on, the session has connected once and the error is
        /// BadUserAccessDenied: the method returns false and disposes the request's channels.
        /// </summary>
        private bool ReconnectRequired(Exception e, ConnectAsyncResult result)
        {
            // Licensing does not work with AutoReconnect
            if (e is ApplicationLicenseException)
            {
                return false;
            }
            if (m_state == State.Disconnected ||
                m_state == State.Disconnecting ||
                m_state == State.Disposed)
            {
                return false;
            }

            // if Connect() hasn't succeeded to connect once the AutomaticReconnect flag has no meaning.
            bool automaticReconnect = false;

            if (m_connectedOnce)
            {
                automaticReconnect = AutomaticReconnect;
            }
            else
            {
                // With no request to ask, an initial connect is retried.
                automaticReconnect = (result != null) ? result.RetryInitialConnect : true;
            }

            // The stop list is checked only when the AutomaticReconnect property is on, not based
            // on the local value chosen above.
            if (this.AutomaticReconnect)
            {
                var se = e as StatusException;
                if (se == null)
                {
                    // Only the first inner exception of an AggregateException is checked for a
                    // StatusException.
                    if (e is AggregateException ae && ae.InnerException != null)
                    {
                        se = ae.InnerException as StatusException;
                    }
                }

                if (se != null && StopReconnectOnException(se))
                {
                    automaticReconnect = false;
                }
            }

            // When no reconnect follows, the request's channels are disposed and set to null so
            // nothing uses them afterwards.
            if (!automaticReconnect && result != null)
            {
                // make a last effort to close communication channels 
                if (result.Discovery != null)
                {
                    result.Discovery.Dispose();
                    result.Discovery = null;
                }
                
                if (result.Session != null)
                {
                    result.Session.Dispose();
                    result.Session = null;
                }
            }

            return automaticReconnect;
        }

        /// <summary>
        /// Derived classes can override this to change which status exceptions end reconnecting;
        /// the base version uses the fixed code list.
        /// </summary>
        protected virtual bool StopReconnectOnException(StatusException se)
        {
            return StopReconnectOnStatusCode(se.StatusCode);
        }
        /// <summary>
        /// Returns true for the listed security, certificate, user-identity and
        /// closed-secure-channel codes. Only CodeBits is compared, so the other bits of the status
        /// do not affect the match. TransportChannel_Closed also calls it with the close error.
        /// </summary>
        private bool StopReconnectOnStatusCode(StatusCode status)
        {
            switch (status.CodeBits)
            {
                case StatusCodes.BadSecurityChecksFailed:
                case StatusCodes.BadCertificateTimeInvalid:
                case StatusCodes.BadCertificateIssuerTimeInvalid:
                case StatusCodes.BadCertificateHostNameInvalid:
                case StatusCodes.BadCertificateUriInvalid:
                case StatusCodes.BadCertificateUseNotAllowed:
                case StatusCodes.BadCertificateIssuerUseNotAllowed:
                case StatusCodes.BadCertificateUntrusted:
                case StatusCodes.BadCertificateRevocationUnknown:
                case StatusCodes.BadCertificateIssuerRevocationUnknown:
                case StatusCodes.BadCertificateRevoked:
                case StatusCodes.BadCertificateIssuerRevoked:
                case StatusCodes.BadUserAccessDenied:
                case StatusCodes.BadIdentityTokenRejected:
                case StatusCodes.BadUserSignatureInvalid:
                case StatusCodes.BadSecureChannelClosed:
                case StatusCodes.BadIdentityChangeNotSupported:
                    return true;
            }

            // Any other code, including Good, allows reconnecting.
            return false;
        }
        #endregion
    }
}
