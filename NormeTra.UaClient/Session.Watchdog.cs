/*
 * Sends a periodic read of four server status variables to check that the session is still alive.
 * It then turns the outcome into connection status events, a reconnect or a disconnect.
 * OnWatchdogCycle runs on the watchdog timer and starts the read with BeginRead.
 * OnWatchdogReadComplete counts failures and inspects the reported server state. When the server
 * announces a shutdown, it may start a one-shot timer whose callback, OnServerShutDownTimer, stops
 * the watchdog and reconnects. m_lock guards the shared fields: the pending flag, the failure
 * count, the session state and the timers. Helper methods build the application description and
 * endpoint configuration, sign the server nonce, and decide whether user credentials may travel
 * over an insecure channel.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading;
using NormeTra.UaBase;
using TraceBase = NormeTra.UaBase.TraceBase<NormeTra.UaClient.TraceClientModuleInfo>;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Implements a client side session.
    /// </summary>
    public partial class Session : IServiceClient, IDisposable, IMapperContext
    {
        #region Watchdog & Reconnect Logic
        /// <summary>
        /// Timer callback. The timer's state object is the connect counter that was current when
        /// the timer was created, so a timer left over from an earlier connection no longer matches
        /// m_connectCounter and does nothing.
        /// </summary>
        private void OnWatchdogCycle(object data)
        {
            if (TraceBase.IncludeProgramFlow)
            {
                TraceBase.ProgramFlow("=> Session.OnWatchdogCycle(SessionId={0})", m_sessionId);
            }

            try
            {
                bool reconnect = false;
                bool watchdogReadPending;

                var watchdogsFailedCount = 0;
                var sessionState = State.Disconnected;
                // Copies the pending flag, failure count and state under the lock, so the
                // decisions below run without holding it.
                lock (m_lock)
                {
                    // ignore timer updates on old connections
                    if (!m_connectCounter.Equals(data))
                    {
                        return;
                    }
                    if (m_watchdogTimer == null)
                    {
                        if (TraceBase.IncludeInfo)
                        {
                            TraceBase.Info("WatchdogTimer disposed.");
                        }

                        return;
                    }
                    watchdogReadPending = m_watchdogReadPending;
                    watchdogsFailedCount = m_watchdogsFailedCount;
                    sessionState = m_state;
                }
                // Only Connected sends a read. Any other state that is not Disconnected falls
                // through with reconnect still false, so the cycle ends without action.
                if (sessionState == State.Disconnected)
                {
                    return;
                }

                // send the read during normal operation.
                if (sessionState == State.Connected)
                {
                    // check for run away requests.
                    if (watchdogReadPending)
                    {
                        if (TraceBase.IncludeInfo)
                        {
                            TraceBase.Info("WatchdogRead pending.");
                        }

                        // Only one watchdog read may be outstanding at a time. Cycles are skipped
                        // until the completion handler clears the flag, so a hung read is detected
                        // only through its OperationTimeout.
                        return;
                    }

                    // The order of these four entries matters. The completion handler reads
                    // results by index: 1 is State, 2 is SecondsTillShutdown and 3 is
                    // ShutdownReason, while CurrentTime at index 0 is not examined there.
                    var nodesToRead = new ReadValueIdCollection();

                    nodesToRead.Add(new ReadValueId {
                        NodeId = VariableIds.Server_ServerStatus_CurrentTime,
                        AttributeId = Attributes.Value
                    });

                    nodesToRead.Add(new ReadValueId {
                        NodeId = VariableIds.Server_ServerStatus_State,
                        AttributeId = Attributes.Value
                    });

                    nodesToRead.Add(new ReadValueId {
                        NodeId = VariableIds.Server_ServerStatus_SecondsTillShutdown,
                        AttributeId = Attributes.Value
                    });

                    nodesToRead.Add(new ReadValueId {
                        NodeId = VariableIds.Server_ServerStatus_ShutdownReason,
                        AttributeId = Attributes.Value
                    });

                    // read the server status.
                    try
                    {
                        var settings = ReviseRequestSettings(null, OperationLimits.OperationType.Read);

                        // The read is given the watchdog timeout, so an unresponsive server shows
                        // up as a failed EndRead in the completion handler. The cast to int drops
                        // any fractional part.
                        settings.OperationTimeout = (int)WatchdogTimeout;
                        // A mask of 0 asks the server for no diagnostic information with the
                        // response.
                        settings.DiagnosticsMasks = 0;

                        // The flag is set before BeginRead, because the completion may run on
                        // another thread as soon as the request is issued, and it clears the flag.
                        lock (m_lock)
                        {
                            m_watchdogReadPending = true;
                        }

                        // m_session is passed as the async state. The completion handler compares
                        // it with the current m_session to ignore results from a session object
                        // that has since been replaced.
                        ServiceClient.BeginRead(
                            this,
                            nodesToRead,
                            0,
                            TimestampsToReturn.Neither,
                            settings,
                            OnWatchdogReadComplete,
                            m_session);
                    }
                    catch (ApplicationLicenseException ale)
                    {
                        // A license failure always ends in Disconnected, whatever
                        // AutomaticReconnect says.
                        RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.LicenseExpired, new StatusCode(StatusCodes.BadSessionClosed, ale.Message));

                        TraceBase.Info("CONNECTION STATUS CHANGED: LicenseExpired (OnWatchdogCycle)");
                        ChangeSessionState(State.Disconnected);
                        return;
                    }
                    catch (Exception e)
                    {
                        if (AutomaticReconnect)
                        {
                            RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.ConnectionErrorClientReconnect, new StatusCode(e));

                            TraceBase.Info("CONNECTION STATUS CHANGED: ConnectionErrorClientReconnect (OnWatchdogCycle) " + e.Message);
                            // The reconnect is only flagged here and started after the try block.
                            reconnect = true;
                        }
                        else
                        {
                            RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, new StatusCode(StatusCodes.BadSessionClosed, e.Message));

                            TraceBase.Info("CONNECTION STATUS CHANGED: Disconnected (OnWatchdogCycle), WatchdogRead failed");

                            ChangeSessionState(State.Disconnected);
                            // Without automatic reconnect, the subscriptions are deleted along
                            // with the session state change.
                            ChangeSubscriptionStatusAfterDisconnect(SubscriptionCleanupPolicy.Delete);
                        }
                    }
                }

                // do the reconnect outside of the lock.
                if (reconnect && m_state != State.Disconnected)
                {
                    // The state is checked again because it may have become Disconnected since the
                    // snapshot was taken.
                    BeginReconnectCycle(null, true, true);
                }
            }
            catch (Exception e)
            {
                // do not propogate exceptions back to the timer thread.
                TraceBase.Error(e, "Unexpected error during watchdog cycle.");
            }
            finally
            {
                if (TraceBase.IncludeProgramFlow)
                {
                    TraceBase.ProgramFlow("<= Session.OnWatchdogCycle");
                }
            }
        }

        /// <summary>
        /// Completion of the watchdog read. A StatusException or TimeoutException warns only on the
        /// first consecutive failure; the next one reconnects or disconnects. Other exceptions act
        /// at once. On success it resets the failure count and checks the reported server state.
        /// </summary>
        private void OnWatchdogReadComplete(IAsyncResult result)
        {
            if (TraceBase.IncludeProgramFlow)
            {
                TraceBase.ProgramFlow("=> Session.OnWatchdogReadComplete(SessionId={0})", m_sessionId);
            }

            try
            {
                var reconnect = false;
                var watchdogFailedCount = 0;
                List<DataValue> value = null;

                lock (m_lock)
                {
                    // Cleared before the stale-session check, so even a discarded result lets the
                    // next cycle send a new read.
                    m_watchdogReadPending = false;
                    // Snapshot taken before this result is counted. A value of 0 means this is the
                    // first failure in a row.
                    watchdogFailedCount = m_watchdogsFailedCount;
                }

                // Results for an earlier session object are dropped without calling EndRead.
                if (m_session != result.AsyncState)
                {
                    return;
                }

                try
                {
                    // complete the async operation and check result.
                    value = ServiceClient.EndRead(this, result);

                    // reset watchdog failure count
                    if (watchdogFailedCount > 0)
                    {
                        lock (m_lock)
                        {
                            // Reaching here after at least one failure means the connection
                            // recovered, so Connected is raised again.
                            m_watchdogsFailedCount = 0;
                        }
                        RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Connected, StatusCodes.Good);

                        TraceBase.Info("CONNECTION STATUS CHANGED: Connected (OnWatchdogReadComplete)");
                    }
                }
                catch (StatusException e1)
                {
                    // ignore any errors if still disconnecting.
                    lock (m_lock)
                    {
                        // Errors during teardown are neither counted nor reported.
                        if ((m_state == State.Disposed) ||
                            (m_state == State.Disconnected) ||
                            (m_state == State.Disconnecting))
                        {
                            return;
                        }
                    }

                    if (m_session == result.AsyncState || m_session == null)
                    {
                        lock (m_lock)
                        {
                            m_watchdogsFailedCount++;
                        }

                        // always warn if a read fails.
                        if (watchdogFailedCount == 0)
                        {
                            // While the server is known to be shutting down, the warning is
                            // suppressed because the shutdown was already reported.
                            if (m_lastServerState != ServerState.Shutdown)
                            {
                                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.ConnectionWarningWatchdogTimeout, e1.StatusCode);

                                TraceBase.Info("CONNECTION STATUS CHANGED: ConnectionWarningWatchdogTimeout (StatusCode {0}) (OnWatchdogReadComplete)", e1.StatusCode);
                            }

                            // The first failure only warns. The count is now 1, so the next failed
                            // read takes the reconnect or disconnect branch below.
                            return;
                        }

                        if (AutomaticReconnect)
                        {
                            if (m_lastServerState != ServerState.Shutdown)
                            {
                                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.ConnectionErrorClientReconnect, e1.StatusCode);

                                TraceBase.Info("CONNECTION STATUS CHANGED: ConnectionErrorClientReconnect (StatusCode {0}) (OnWatchdogReadComplete)", e1.StatusCode);
                            }

                            reconnect = true;
                        }
                        else
                        {
                            RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, e1.StatusCode);

                            TraceBase.Info("CONNECTION STATUS CHANGED: Disconnected (OnWatchdogCycle), WatchdogRead failed with StatusCode {0}", e1.StatusCode);

                            ChangeSessionState(State.Disconnected);
                            ChangeSubscriptionStatusAfterDisconnect(SubscriptionCleanupPolicy.Delete);
                            return;
                        }
                    }
                }
                // must handle timeout exceptions separately to handle long connect times.
                catch (Exception e2)
                {
                    // Any other exception from EndRead, including timeouts, is handled here.
                    if (m_session == result.AsyncState || m_session == null)
                    {
                        lock (m_lock)
                        {
                            m_watchdogsFailedCount++;
                        }

                        if (e2 is TimeoutException)
                        {
                            // Check last received message time in case of temporarily high client load
                            if (m_session.LastResponseTicks + (long)WatchdogTimeout > Utils.GetTickCount())
                            {
                                // Recent traffic counts as proof of life. Example: with
                                // WatchdogTimeout 5000, a last response at tick 100000 and now
                                // 103000, 105000 > 103000, so the failure count is reset and no
                                // event is raised.
                                TraceBase.Warning("Watchdog timeout detected. Connection remains active based on incoming responses.");
                                m_watchdogsFailedCount = 0;
                                return;
                            }

                            // always warn if a read fails.
                            if (watchdogFailedCount == 0)
                            {
                                if (m_lastServerState != ServerState.Shutdown)
                                {
                                    RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.ConnectionWarningWatchdogTimeout, StatusCodes.Good);

                                    TraceBase.Info("CONNECTION STATUS CHANGED: ConnectionWarningWatchdogTimeout (OnWatchdogReadComplete)");
                                }

                                // As with status errors, the first timeout only warns.
                                return;
                            }

                            if (AutomaticReconnect)
                            {
                                if (m_lastServerState != ServerState.Shutdown)
                                {
                                    RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.ConnectionErrorClientReconnect, StatusCodes.Good);

                                    TraceBase.Info("CONNECTION STATUS CHANGED: ConnectionErrorClientReconnect (OnWatchdogReadComplete)");
                                }

                                reconnect = true;
                            }
                            else
                            {
                                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, StatusCodes.BadTimeout);

                                TraceBase.Info("CONNECTION STATUS CHANGED: Disconnected (OnWatchdogCycle), WatchdogRead timed out");

                                ChangeSessionState(State.Disconnected);
                                ChangeSubscriptionStatusAfterDisconnect(SubscriptionCleanupPolicy.Delete);
                                return;
                            }
                        }
                        else
                        {
                            // Non-timeout errors skip the warning step and reconnect or disconnect
                            // even on the first failure.
                            if (AutomaticReconnect)
                            {
                                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.ConnectionErrorClientReconnect, StatusCodes.Good);

                                TraceBase.Info("CONNECTION STATUS CHANGED: ConnectionErrorClientReconnect (OnWatchdogCycle)");
                                reconnect = true;
                            }
                            else
                            {
                                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, StatusCodes.BadTimeout);

                                TraceBase.Info("CONNECTION STATUS CHANGED: Disconnected (OnWatchdogCycle), WatchdogRead failed with message " + e2.Message);

                                ChangeSessionState(State.Disconnected);
                                ChangeSubscriptionStatusAfterDisconnect(SubscriptionCleanupPolicy.Delete);
                                return;
                            }
                        }
                    }
                }
                // do the reconnect outside of the lock.
                if (reconnect)
                {
                    // No second reconnect is started while one is already scheduled through
                    // m_reconnectTimer, or after the session was closed.
                    if (m_state != State.Disconnected && m_state != State.Disposed && m_reconnectTimer == null)
                    {
                        BeginReconnectCycle(null, true, true);
                    }
                    // Returning here also skips the server state check below, which needs a
                    // successful read result.
                    return;
                }

                // check the server state.
                lock (m_lock)
                {
                    // Indexes match the order of nodesToRead. The second argument to each GetValue
                    // call is its default: -1, 0 or null.
                    var serverState = (ServerState)value[1].GetValue<int>(-1);
                    var secondsTillShutdown = value[2].GetValue<uint>(0);
                    var shutdownReason = value[3].GetValue<LocalizedText>(null);

                    // notify the application of a change the server status.
                    if (m_lastServerState != serverState)
                    {
                        // Events are raised only on a change of state. Once m_lastServerState is
                        // Shutdown, later reads reporting Shutdown raise nothing more.
                        if (serverState == ServerState.Shutdown)
                        {
                            if (secondsTillShutdown != 0)
                            {
                                // A nonzero countdown reports shutdown in progress, with the
                                // reason and seconds in the message, for example "(30s)". Zero
                                // seconds reports the server as halted.
                                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.ServerShutdownInProgress, new StatusCode(StatusCodes.BadShutdown, "{0} ({1}s)", shutdownReason, secondsTillShutdown));

                                TraceBase.Info("CONNECTION STATUS CHANGED: ServerShutdownInProgress (OnWatchdogReadComplete)");
                            }
                            else
                            {
                                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.ServerShutdown, new StatusCode(StatusCodes.BadServerHalted, "{0}", shutdownReason));

                                TraceBase.Info("CONNECTION STATUS CHANGED: ServerShutdown (OnWatchdogReadComplete)");
                            }
                        }

                        m_lastServerState = serverState;
                    }

                    // force a reconnect shortly before the server is due to shutdown.
                    if (serverState == ServerState.Shutdown)
                    {
                        if (AutomaticReconnect)
                        {
                            // If the shutdown comes before the next cycle, the watchdog stops so
                            // it does not report the dying server. Example: 3 s gives 3000, which
                            // is less than a cycle time of 5000, so the timer is disposed.
                            if (secondsTillShutdown * 1000 < this.WatchdogCycleTime)
                            {
                                if (TraceBase.IncludeInfo)
                                {
                                    TraceBase.Info("Stopping WatchDog timer (secondsTilShutdown {0} * 1000 < WatchdogCycleTime {1})", secondsTillShutdown, this.WatchdogCycleTime);
                                }

                                // After this, OnWatchdogCycle finds m_watchdogTimer null and
                                // returns, and OnServerShutDownTimer skips its own dispose.
                                m_watchdogTimer.Dispose();
                                m_watchdogTimer = null;
                            }

                            if (m_serverShutDownTimer == null)
                            {
                                if (TraceBase.IncludeInfo)
                                {
                                    TraceBase.Info("Reconnecting in {0} seconds (SecondsTillShutdown {1})", secondsTillShutdown + 2, secondsTillShutdown);
                                }

                                // A period of -1 makes the timer fire once. It is due two seconds
                                // after the announced shutdown, for example 30 s gives 32000 ms.
                                // The null check above keeps repeated Shutdown reads from creating
                                // more timers.
                                m_serverShutDownTimer = new Timer(OnServerShutDownTimer, null, secondsTillShutdown * 1000 + 2000, -1);
                            }
                        }
                    }
                }
            }
            // do not propogate exceptions back to the timer thread.
            catch (Exception e)
            {
                // Unexpected errors are logged only for the current session. Errors from replaced
                // sessions are swallowed silently.
                if (m_session == result.AsyncState)
                {
                    TraceBase.Error(e, "Unexpected error during Session.WatchdogRead.");
                }
            }
            finally
            {
                if (TraceBase.IncludeProgramFlow)
                {
                    TraceBase.ProgramFlow("<= Session.OnWatchdogReadComplete");
                }
            }
        }

        /// <summary>
        /// Runs once after the announced shutdown time. It stops the watchdog, releases its own
        /// timer, and starts a reconnect if the session is still Connected. All of this happens
        /// while holding m_lock.
        /// </summary>
        private void OnServerShutDownTimer(object state)
        {
            if (TraceBase.IncludeProgramFlow)
            {
                TraceBase.ProgramFlow("=> Session.OnServerShutDownTimer");
            }

            try
            {
                lock (m_lock)
                {
                    // terminate the watchdog.
                    if (m_watchdogTimer != null)
                    {
                        if (TraceBase.IncludeInfo)
                        {
                            TraceBase.Info("Disposing WatchdogTimer (OnServerShutDownTimer)");
                        }

                        m_watchdogTimer.Dispose();
                        m_watchdogTimer = null;
                    }

                    // Clearing the field lets a later shutdown announcement schedule a new timer.
                    m_serverShutDownTimer.Dispose();
                    m_serverShutDownTimer = null;

                    if (m_state == State.Connected)
                    {
                        BeginReconnectCycle(null, true, true);
                    }
                }
            }
            finally
            {
                if (TraceBase.IncludeProgramFlow)
                {
                    TraceBase.ProgramFlow("<= Session.OnServerShutDownTimer");
                }
            }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Builds the client's application description from four identity fields of Application.
        /// </summary>
        private ApplicationDescription GetApplicationDescription()
        {
            return new ApplicationDescription() {
                ApplicationName = Application.ApplicationName,
                ApplicationUri = Application.ApplicationUri,
                ApplicationType = Application.ApplicationType,
                ProductUri = Application.ProductUri
            };
        }

        /// <summary>
        /// Starts from Application.DefaultEndpointConfiguration and overrides the channel lifetime
        /// and operation timeout with the session's secure channel settings.
        /// </summary>
        private EndpointConfiguration GetEndpointConfiguration(RequestSettings settings)
        {
            // initialize the default configuration for the application.
            var endpointConfiguration = new EndpointConfiguration(Application.DefaultEndpointConfiguration);

            // set the operation timeout to the secure channel timeout.
            endpointConfiguration.ChannelLifetime = SecureChannelLifetime;
            // Every operation on the channel uses SecureChannelTimeout as its timeout.
            endpointConfiguration.OperationTimeout = SecureChannelTimeout;

            return endpointConfiguration;
        }

        /// <summary>
        /// Signs the server's nonce using the client certificate.
        /// </summary>
        /// <param name="securityPolicyUri">The security policy URI selected.</param>
        /// <param name="serverCertificate">The server certificate to be used.</param>
        /// <param name="serverNonce">The server nonce to be used.</param>
        /// <returns>The signature</returns>
        private SignatureData GetClientSignature(string securityPolicyUri, ICertificate serverCertificate, byte[] serverNonce)
        {
            // The data signed is the server certificate's raw bytes followed by the server nonce.
            // If either certificate is missing, an empty SignatureData is returned and nothing is
            // signed.
            if (Application.ApplicationCertificate != null && serverCertificate != null)
            {
                // create the hash.
                var buffer = SecurityUtils.Concat(
                    serverCertificate.GetRawData(false), serverNonce);

                // sign the hash.
                return SecurityUtils.Sign(Application.SecurityProvider, securityPolicyUri, Application.ApplicationCertificate, buffer);
            }

            return new SignatureData();
        }

        /// <summary>
        /// Returns normally when insecure credentials are allowed; otherwise it throws a
        /// StatusException with the given code and reason. The InsecureCredentials event is raised
        /// only when a handler is attached and AllowInsecureCredentials is false, and the handler's
        /// answer replaces that setting.
        /// </summary>
        private void CheckAllowInsecureCredentials(string reason, string encryptionAlgorithm, byte[] serverNonce, StatusCode statusCode)
        {
            // Both values are read into locals, so a handler removed by another thread after the
            // null check cannot cause a null call.
            var callback = InsecureCredentials;
            var allow = AllowInsecureCredentials;

            if (callback != null && !allow)
            {
                // allow application to override using an event handler.
                var arguments = new InsecureCredentialsEventArgs();

                arguments.EncryptionAlgorithm = encryptionAlgorithm;
                arguments.ServerNonce = serverNonce;
                arguments.StatusCode = statusCode;

                try
                {
                    TraceBase.ProgramFlow("Calling InsecureCredentials EventHandler");
                    callback(this, arguments);
                }
                catch (Exception e)
                {
                    TraceBase.Error(e, "Unexpected error raising InsecureCredentials event.");
                }
                finally
                {
                    TraceBase.ProgramFlow("Done InsecureCredentials EventHandler");
                }

                // Read even if the handler threw, so whatever the handler had set before failing
                // still decides the outcome.
                allow = arguments.AllowInsecureCredentials;
            }

            if (!allow)
            {
                throw new StatusException(statusCode.Code, "Cannot send user credentials over an insecure connection [{0}].", reason);
            }
        }

        /// <summary>
        /// Determines if the endpoint has a combination of UserName Token and Policy == none.
        /// </summary>
        /// <param name="endpoint">The endpoint to check.</param>
        /// <returns>True if such a user token policy exists.</returns>
        private bool HasUserTokenWithUsernameAndPolicyNone(EndpointDescription endpoint)
        {
            // Returns true at the first UserName policy whose security policy URI is None, null or
            // empty. An endpoint with no such policy, or with no token policies at all, gives
            // false.
            foreach (UserTokenPolicy policy in endpoint.UserIdentityTokens)
            {
                if (policy.TokenType == UserTokenType.UserName)
                {
                    if (policy.SecurityPolicyUri == SecurityPolicies.None || String.IsNullOrEmpty(policy.SecurityPolicyUri))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion
    }
}
