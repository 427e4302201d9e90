/*
 * Covers three flows of the session. The first changes the user's password: a Call to the server's
 * ChangePassword method, then a fresh ActivateSession with the new credentials. The second
 * registers and unregisters nodes in batches capped by MaxOperationsPerRequest, where each batch's
 * completion callback sends the next batch. The third reactivates a session on a newly created
 * session client. Each public synchronous method calls its Begin counterpart and then blocks in
 * End until a callback calls OperationCompleted or Fault. The callbacks share m_state, m_session,
 * m_serverNonce and UserIdentity, and update them under m_lock.
 */
using System;
using System.Collections.Generic;

using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// An object that represents a session.
    /// </summary>
    public partial class Session : IServiceClient, IDisposable, IMapperContext
    {
        #region Change Password
        /// <summary>
        /// Called when OnChangePassword completes.
        /// </summary>
        private void OnChangeUserComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnChangeUserComplete(SessionId={0})", m_sessionId);

            // AsyncState is the ChangeUserAsyncResult passed as state to BeginActivateSession. The
            // cast sits outside the try, so a wrong state type throws to the caller of this
            // callback instead of faulting the operation.
            var asyncResult = (ChangeUserAsyncResult)result.AsyncState;

            try
            {
                // complete the request.
                ResponseHeader responseHeader = asyncResult.Session.EndActivateSession(
                    result,
                    out byte[] serverNonce,
                    out StatusCodeCollection results,
                    out DiagnosticInfoCollection diagnosticInfos);

                // check for cancellation.
                if (m_state != State.Connected || asyncResult.IsCompleted)
                {
                    // Runs when the session left Connected or the result was already completed.
                    // The response is then discarded, UserIdentity and the server nonce keep their
                    // old values, and the operation ends with BadOperationAbandoned.
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                lock (m_lock)
                {
                    // Identity and nonce are set together under m_lock, so code that builds
                    // signatures under the same lock sees a matching pair. The new nonce is also
                    // kept on the async result.
                    UserIdentity = asyncResult.UserIdentity;
                    m_serverNonce = asyncResult.ServerNonce = serverNonce;
                }

                // GoodPasswordChangeRequired is a Good status: activation succeeded, but the
                // server asks for a new password. The event is raised and the operation still
                // completes successfully.
                if (responseHeader.ServiceResult == StatusCodes.GoodPasswordChangeRequired)
                {
                    // Copying the delegate to a local first means a handler removed on another
                    // thread after this read cannot leave a null to be invoked.
                    PasswordChangeRequiredEventHandler passwordChangeRequired = PasswordChangeRequired;
                    passwordChangeRequired?.Invoke(this, new EventArgs());
                }

                // Completion is signalled only after the event handlers return, so a slow handler
                // delays the caller waiting in End.
                asyncResult.OperationCompleted();
            }
            catch (Exception e)
            {
                // Any exception here, including one thrown by an event handler, faults the
                // operation rather than escaping the callback.
                asyncResult.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnChangeUserComplete");
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Changes the password used to recreate the session.
        /// </summary>
        /// <param name="oldUserPassword">The old password.</param>
        /// <param name="newUserPassword">The new password.</param>
        /// <exception cref="StatusException">Is thrown if the operation fails.</exception>
        public void ChangePassword(string oldUserPassword, string newUserPassword)
        {
            // Passes null request settings, which GetRequestHeader then receives as-is.
            ChangePassword(
                oldUserPassword,
                newUserPassword,
                null);
        }

        /// <summary>
        /// Changes the password used to recreate the session.
        /// </summary>
        /// <param name="oldUserPassword">The old password.</param>
        /// <param name="newUserPassword">The new password.</param>
        /// <param name="settings">The request settings.</param>
        /// <exception cref="StatusException">Is thrown if the operation fails.</exception>
        public void ChangePassword(string oldUserPassword, string newUserPassword, RequestSettings settings)
        {
            // No callback or user data is given, because this thread waits for the result directly
            // in EndChangePassword.
            IAsyncResult result = BeginChangePassword(
                oldUserPassword,
                newUserPassword,
                settings,
                null,
                null);
            // Blocks until both the Call and the follow-up ActivateSession have finished. Per its
            // contract, a failure surfaces as a StatusException.
            EndChangePassword(result);
        }

        /// <summary>
        /// Begins an asynchronous request to change the password used to recreate the session.
        /// </summary>
        /// <param name="oldUserPassword">The old password.</param>
        /// <param name="newUserPassword">The new password.</param>
        /// <param name="callback">The method to call when the operation completes.</param>
        /// <param name="userData">The callback data.</param>
        /// <returns>An object which must be passed to the <see cref="EndChangePassword"/> method.</returns>
        public IAsyncResult BeginChangePassword(
            string oldUserPassword,
            string newUserPassword,
            AsyncCallback callback,
            object userData)
        {
            // Forwards with null RequestSettings so the default header is used.
            return BeginChangePassword(
                oldUserPassword,
                newUserPassword,
                null,
                callback,
                userData);
        }

        /// <summary>
        /// Begins an asynchronous request to change the password used to recreate the session.
        /// </summary>
        /// <param name="oldUserPassword">The old password.</param>
        /// <param name="newUserPassword">The new password.</param>
        /// <param name="settings">The request settings.</param>
        /// <param name="callback">The method to call when the operation completes.</param>
        /// <param name="userData">The callback data.</param>
        /// <returns>An object which must be passed to the <see cref="EndChangePassword"/> method.</returns>
        public IAsyncResult BeginChangePassword(
            string oldUserPassword,
            string newUserPassword,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginChangePassword(SessionId={0})", m_sessionId);

            // The header is built first because its TimeoutHint is the timeout given to the async
            // result below.
            RequestHeader requestHeader = GetRequestHeader(settings);

            // This and the next two checks throw synchronously out of BeginChangePassword before
            // any request is sent. They do not fault a returned async result.
            CheckSessionState(State.Connected);

            // Both passwords travel as plain method arguments in the Call request, so only a
            // SignAndEncrypt channel is accepted. Sign-only and None endpoints are rejected.
            if (EndpointDescription.SecurityMode != MessageSecurityMode.SignAndEncrypt)
                throw new StatusException(StatusCodes.BadSecurityModeInsufficient);

            // Only a UserName identity carries a password to replace. A null, anonymous,
            // certificate or token identity is rejected with BadNotSupported.
            if (UserIdentity == null || UserIdentity.IdentityType != UserIdentityType.UserName)
                throw new StatusException(StatusCodes.BadNotSupported);

            try
            {
                // The result captures the current low-level session client and the new password.
                // OnChangePasswordComplete copies that password into UserIdentity only after the
                // server accepts the change.
                var asyncResult = new ChangePasswordAsyncResult(
                    callback,
                    userData,
                    (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    NewPassword = newUserPassword
                };

                // Sends a single method call on the UserManagement object, with the old password
                // and then the new password as input arguments in that order.
                // OnChangePasswordComplete relies on there being exactly one result.
                var methodsToCall = new CallMethodRequestCollection()
                {
                    new CallMethodRequest()
                    {
                        MethodId = MethodIds.UserManagementType_ChangePassword,
                        ObjectId = ObjectIds.UserManagement,
                        InputArguments = new VariantCollection
                        {
                            new Variant(oldUserPassword),
                            new Variant(newUserPassword)
                        },
                        UserData = userData
                    }
                };

                // When the Call completes, OnChangePasswordComplete runs with asyncResult as its
                // AsyncState. The try only wraps tracing, so an exception from BeginCall
                // propagates to the caller.
                asyncResult.Session.BeginCall(
                    requestHeader,
                    methodsToCall,
                    OnChangePasswordComplete,
                    asyncResult);

                // Returned before the server answers. The caller passes it to EndChangePassword to
                // wait for the whole Call-then-activate sequence.
                return asyncResult;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginChangePassword");
            }
        }

        /// <summary>
        /// Waits for the asynchronous request to change the password used to recreate the session to complete.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <exception cref="StatusException">Is thrown if the operation fails.</exception>
        public void EndChangePassword(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndChangePassword(SessionId={0})", m_sessionId);

            try
            {
                // Waits until one of the two callbacks calls OperationCompleted or Fault. A
                // failure in either the Call or the reactivation ends the wait.
                AsyncResultBase.WaitForComplete(result);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndChangePassword");
            }
        }
        #endregion

        #region OnChangePassword Support Functions
        /// <summary>
        /// Called when changePassword call completes.
        /// </summary>
        private void OnChangePasswordComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnChangePasswordComplete(SessionId={0})", m_sessionId);

            var asyncResult = (ChangePasswordAsyncResult)result.AsyncState;

            try
            {
                // complete the request.
                asyncResult.Session.EndCall(
                     result,
                     out CallMethodResultCollection results,
                     out _);

                // check for cancellation.
                if (m_state != State.Connected || asyncResult.IsCompleted)
                {
                    // The server's answer is ignored if the session left Connected or the result
                    // already completed. The password stored in UserIdentity then stays the old
                    // one.
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    if (TraceBase<TraceClientModuleInfo>.IncludeWarning)
                        TraceBase<TraceClientModuleInfo>.Warning("Change user password failed with StatusCode: BadOperationAbandoned.");
                    return;
                }

                // Index 0 is the only method that was called. If the server returns an empty
                // collection, the indexer throws and the catch below faults the operation.
                StatusCode resultStatus = results[0].StatusCode;

                // A Bad status faults with the server's own code. Good and Uncertain statuses both
                // count as success.
                if (resultStatus.IsBad())
                {
                    asyncResult.Fault(results[0].StatusCode);
                    if (TraceBase<TraceClientModuleInfo>.IncludeWarning)
                        TraceBase<TraceClientModuleInfo>.Warning($"Change user password failed with StatusCode: {results[0].StatusCode}.");
                    return;
                }

                // update user identity
                lock (m_lock)
                {
                    // The shared identity object is changed in place, so the ActivateSession below
                    // and any later reconnect present the new password.
                    UserIdentity.Password = asyncResult.NewPassword;
                }

                if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                    TraceBase<TraceClientModuleInfo>.Info("Change user password successful.");

                SignatureData clientSignature = null;
                UserIdentityToken userIdentityToken = null;
                SignatureData userTokenSignature = null;
                // Certificate, nonce and identity are read under one lock, so both signatures are
                // computed from a consistent set of values.
                lock (m_lock)
                {
                    // Signs with the endpoint's security policy over the server certificate and
                    // the last server nonce that was stored.
                    clientSignature = GetClientSignature(
                            EndpointDescription.SecurityPolicyUri,
                            m_serverCertificate,
                            m_serverNonce);

                    // Builds the token from the identity that now holds the new password, and
                    // returns its signature through userTokenSignature.
                    userIdentityToken = GetUserIdentityToken(
                        UserIdentity,
                        EndpointDescription,
                        m_serverCertificate,
                        m_serverNonce,
                        out userTokenSignature);
                }

                // Uses the settings stored on the async result. BeginChangePassword does not
                // assign them, so they are whatever ChangePasswordAsyncResult holds by default.
                RequestHeader requestHeader = GetRequestHeader(asyncResult.RequestSettings);

                // Activates the same session client again with the new credentials, and
                // OnActivateSessionAfterPasswordChangeComplete finishes the operation.
                // PreferredLocales is copied, or an empty collection is sent when it is null.
                asyncResult.Session.BeginActivateSession(
                           requestHeader,
                           clientSignature,
                           new SignedSoftwareCertificateCollection(),
                           (PreferredLocales != null) ? new StringCollection(PreferredLocales) : new StringCollection(),
                           new ExtensionObject(userIdentityToken),
                           userTokenSignature,
                           OnActivateSessionAfterPasswordChangeComplete,
                           asyncResult);

            }
            catch (Exception e)
            {
                // If the failure happens after the identity update, UserIdentity already holds the
                // new password even though the operation is faulted.
                asyncResult.Fault(e);
                if (TraceBase<TraceClientModuleInfo>.IncludeWarning)
                    TraceBase<TraceClientModuleInfo>.Warning(e, "Change user password failed!");
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnChangePasswordComplete");
            }
        }

        /// <summary>
        /// Called when ActivateSession after password change completes.
        /// </summary>
        private void OnActivateSessionAfterPasswordChangeComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnActivateSessionAfterPasswordChangeComplete", m_sessionId);

            var asyncResult = (ChangePasswordAsyncResult)result.AsyncState;

            try
            {
                // Only the new server nonce is kept; the results and diagnostics of the activation
                // are discarded.
                asyncResult.Session.EndActivateSession(
                    result,
                    out byte[] serverNonce,
                    out _,
                    out _);

                // check for cancellation.
                if (m_state != State.Connected || asyncResult.IsCompleted)
                {
                    // As in the other callbacks, a state change or an already-completed result
                    // abandons the operation. In that case the new nonce is not stored.
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                lock (m_lock)
                {
                    // The stored nonce is what the next client signature and user token are
                    // computed against.
                    m_serverNonce = serverNonce;
                }

                // Completes the operation that EndChangePassword is waiting on.
                asyncResult.OperationCompleted();
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
                if (TraceBase<TraceClientModuleInfo>.IncludeWarning)
                    TraceBase<TraceClientModuleInfo>.Warning(e, "Activate session after user password change failed!");
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnActivateSessionAfterPasswordChangeComplete");
            }
        }
        #endregion

        #region Register Nodes Async Support Functions
        /// <summary>
        /// Registers the nodes.
        /// </summary>
        /// <param name="nodesToRegister">The nodes to register.</param>
        /// <param name="settings">The settings.</param>
        /// <exception cref="StatusException">Is thrown if the operation fails.</exception>
        public List<NodeId> RegisterNodes(
            IList<NodeId> nodesToRegister,
            RequestSettings settings)
        {
            // The synchronous form passes no callback. The result then comes from
            // EndRegisterNodes.
            IAsyncResult result = BeginRegisterNodes(
                nodesToRegister,
                settings,
                null,
                null);

            // Returns one registered NodeId per input node, in the order the nodes were given.
            return EndRegisterNodes(result);
        }

        /// <summary>
        /// Begins an asynchronous request to register the nodes.
        /// </summary>
        /// <param name="nodesToRegister">The nodes to register.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The method to call when the operation completes.</param>
        /// <param name="userData">The callback data.</param>
        /// <returns>An object which must be passed to the <see cref="EndRegisterNodes"/> method.</returns>
        public IAsyncResult BeginRegisterNodes(
            IList<NodeId> nodesToRegister,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginRegisterNodes(Count={0}, SessionId={1})", nodesToRegister != null ? nodesToRegister.Count : 0, m_sessionId);

            try
            {
                // The checks run inside the try, so the exit trace is still written when they
                // throw. The exception itself still propagates to the caller.
                CheckSessionState(State.Connected);

                // A null list throws. An empty list is allowed: the batch loop adds nothing and
                // one request with zero nodes is sent. With a count of 0 >= 0, that request's
                // completion ends the operation.
                if (nodesToRegister == null) { throw new ArgumentNullException(nameof(nodesToRegister)); }

                RequestHeader requestHeader = GetRequestHeader(settings);

                // The settings are revised for the RegisterNodes operation type, and their
                // MaxOperationsPerRequest sets the batch size. Results is sized to the input count
                // because it accumulates every batch.
                var asyncResult = new RegisterNodesAsyncResult(
                    callback,
                    userData,
                    (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = ReviseRequestSettings(settings, OperationLimits.OperationType.RegisterNodes),
                    NodesToRegister = nodesToRegister,
                    CurrentNodesToAdd = new NodeIdCollection(),
                    Results = new List<NodeId>(nodesToRegister.Count)
                };

                // Sends only the first batch; each later batch is started from
                // OnRegisterNodesComplete.
                BeginRegisterNodes(asyncResult);

                return asyncResult;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginRegisterNodes");
            }
        }

        /// <summary>
        /// Waits for the asynchronous request to register the nodes to complete.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <exception cref="StatusException">Is thrown if the operation fails.</exception>
        public List<NodeId> EndRegisterNodes(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndRegisterNodes(SessionId={0})", m_sessionId);

            try
            {
                // After the wait, the same Results list that the callbacks filled is returned. The
                // cast requires a result created by BeginRegisterNodes.
                AsyncResultBase.WaitForComplete(result);

                var async = (RegisterNodesAsyncResult)result;
                return async.Results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndRegisterNodes");
            }
        }

        /// <summary>
        /// Sends a request to register the next batch of nodes with the server.
        /// </summary>
        /// <param name="ar">The pending operation information.</param>
        private void BeginRegisterNodes(RegisterNodesAsyncResult ar)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginRegisterNodes(SessionId={0})", m_sessionId);

            try
            {
                // prepare next call.
                ar.CurrentNodesToAdd.Clear();

                // Starts at CurrentIndex, which persists across batches. Example: with 250 nodes
                // and MaxOperationsPerRequest 100, the batches cover indexes 0–99, 100–199 and
                // 200–249.
                for (int ii = ar.CurrentIndex; ii < ar.NodesToRegister.Count; ++ii)
                {
                    // The check runs before each add, so a full batch holds exactly
                    // MaxOperationsPerRequest nodes. A limit of 0 means no cap, and all remaining
                    // nodes go into one request.
                    if (ar.RequestSettings.MaxOperationsPerRequest != 0 && ar.RequestSettings.MaxOperationsPerRequest <= (uint)ar.CurrentNodesToAdd.Count)
                    {
                        break;
                    }

                    ar.CurrentNodesToAdd.Add(ar.NodesToRegister[ii]);
                    ar.CurrentIndex++;
                }

                // send request.
                RequestHeader requestHeader = GetRequestHeader(ar.RequestSettings);

                // Logs the batch as inclusive input indexes. For the last batch above, that is 50
                // nodes [200 - 249].
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                    TraceBase<TraceClientModuleInfo>.Data("-- Register {0} nodes [{1} - {2}]", ar.CurrentNodesToAdd.Count, ar.CurrentIndex - ar.CurrentNodesToAdd.Count, ar.CurrentIndex - 1);

                // OnRegisterNodesComplete receives ar as AsyncState and either sends the next
                // batch or finishes.
                ar.Session.BeginRegisterNodes(requestHeader, ar.CurrentNodesToAdd, OnRegisterNodesComplete, ar);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginRegisterNodes");
            }
        }

        /// <summary>
        /// Called when a register nodes request completes.
        /// </summary>
        /// <param name="result">The pending operation information.</param>
        private void OnRegisterNodesComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnRegisterNodesComplete(SessionId={0})", m_sessionId);

            var asyncResult = (RegisterNodesAsyncResult)result.AsyncState;

            try
            {
                NodeIdCollection registeredNodeIds = null;
                // An exception from the service call goes to the catch and faults the whole
                // operation, even when earlier batches succeeded.
                asyncResult.Session.EndRegisterNodes(
                    result,
                    out registeredNodeIds);

                // check for cancellation.
                if (!ReferenceEquals(asyncResult.Session, m_session))
                {
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // Validation is given the batch that was just sent, which is why that batch is
                // still intact at this point.
                ClientBase.ValidateResponse(registeredNodeIds, asyncResult.CurrentNodesToAdd);

                // Batches are contiguous and sent in order, so appending keeps each position in
                // Results aligned with its position in NodesToRegister.
                for (int ii = 0; ii < registeredNodeIds.Count; ii++)
                {
                    asyncResult.Results.Add(registeredNodeIds[ii]);
                }

                // check if more nodes need to be processed.
                if (asyncResult.Results.Count >= asyncResult.NodesToRegister.Count)
                {
                    asyncResult.OperationCompleted();
                    return;
                }

                // Sends the next batch from this callback. An exception while preparing it faults
                // the operation through the catch.
                BeginRegisterNodes(asyncResult);
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnRegisterNodesComplete");
            }
        }
        #endregion

        #region Unregister Nodes Async Support Functions
        /// <summary>
        /// Unregisters the nodes.
        /// </summary>
        /// <param name="nodesToUnregister">The nodes to unregister.</param>
        /// <param name="settings">The settings.</param>
        /// <exception cref="StatusException">Is thrown if the operation fails.</exception>
        public void UnregisterNodes(
            IList<NodeId> nodesToUnregister,
            RequestSettings settings)
        {
            // The synchronous form; failures surface from EndUnregisterNodes.
            IAsyncResult result = BeginUnregisterNodes(
                nodesToUnregister,
                settings,
                null,
                null);

            EndUnregisterNodes(result);
        }

        /// <summary>
        /// Begins an asynchronous request to unregister the nodes.
        /// </summary>
        /// <param name="nodesToUnregister">The nodes to unregister.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The method to call when the operation completes.</param>
        /// <param name="userData">The callback data.</param>
        /// <returns>An object which must be passed to the <see cref="EndUnregisterNodes"/> method.</returns>
        public IAsyncResult BeginUnregisterNodes(
            IList<NodeId> nodesToUnregister,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginUnregisterNodes(Count={0}, SessionId={1})", nodesToUnregister != null ? nodesToUnregister.Count : 0, m_sessionId);

            try
            {
                CheckSessionState(State.Connected);

                // As with registration, an empty list still sends one empty request, which then
                // completes the operation.
                if (nodesToUnregister == null) { throw new ArgumentNullException(nameof(nodesToUnregister)); }

                RequestHeader requestHeader = GetRequestHeader(settings);

                // The batch size comes from settings revised with the RegisterNodes operation
                // type. Results here holds one StatusCode per node.
                var asyncResult = new UnregisterNodesAsyncResult(
                    callback,
                    userData,
                    (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = ReviseRequestSettings(settings, OperationLimits.OperationType.RegisterNodes),
                    NodesToUnregister = nodesToUnregister,
                    CurrentNodesToUnregister = new NodeIdCollection(),
                    Results = new List<StatusCode>(nodesToUnregister.Count)
                };

                // Sends the first batch; OnUnregisterNodesComplete chains the later ones.
                BeginUnregisterNodes(asyncResult);

                return asyncResult;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginUnregisterNodes");
            }
        }

        /// <summary>
        /// Waits for the asynchronous request to unregister the nodes to complete.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <exception cref="StatusException">Is thrown if the operation fails.</exception>
        public void EndUnregisterNodes(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndUnregisterNodes(SessionId={0})", m_sessionId);

            try
            {
                // Only waits. The per-node status list is not returned to the caller.
                AsyncResultBase.WaitForComplete(result);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndUnregisterNodes");
            }
        }

        /// <summary>
        /// Sends a request to unregister the nodes.
        /// </summary>
        /// <param name="ar">The pending operation information.</param>
        private void BeginUnregisterNodes(UnregisterNodesAsyncResult ar)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginUnregisterNodes(SessionId={0})", m_sessionId);

            try
            {
                // prepare next call.
                ar.CurrentNodesToUnregister.Clear();

                // The same batching as for registration: continue from CurrentIndex, and a
                // MaxOperationsPerRequest of 0 means one request for everything left.
                for (int ii = ar.CurrentIndex; ii < ar.NodesToUnregister.Count; ++ii)
                {
                    if (ar.RequestSettings.MaxOperationsPerRequest != 0 && ar.RequestSettings.MaxOperationsPerRequest <= (uint)ar.CurrentNodesToUnregister.Count)
                    {
                        break;
                    }

                    ar.CurrentNodesToUnregister.Add(ar.NodesToUnregister[ii]);
                    ar.CurrentIndex++;
                }

                // send request.
                RequestHeader requestHeader = GetRequestHeader(ar.RequestSettings);

                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                    TraceBase<TraceClientModuleInfo>.Data("-- Unregister {0} nodes [{1} - {2}]", ar.CurrentNodesToUnregister.Count, ar.CurrentIndex - ar.CurrentNodesToUnregister.Count, ar.CurrentIndex - 1);

                // OnUnregisterNodesComplete receives ar as AsyncState.
                ar.Session.BeginUnregisterNodes(requestHeader, ar.CurrentNodesToUnregister, OnUnregisterNodesComplete, ar);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginUnregisterNodes");
            }
        }

        /// <summary>
        /// Called when an unregister nodes request completes.
        /// </summary>
        /// <param name="result">The pending operation information.</param>
        private void OnUnregisterNodesComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnUnregisterNodesComplete(SessionId={0})", m_sessionId);

            var asyncResult = (UnregisterNodesAsyncResult)result.AsyncState;

            try
            {
                // The service returns no per-node results. A failure of the request throws and
                // faults the whole operation.
                asyncResult.Session.EndUnregisterNodes(result);

                // check for cancellation.
                if (!ReferenceEquals(asyncResult.Session, m_session))
                {
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // Each node of a successful batch is recorded as Good, because there is no
                // individual status to copy.
                for (int ii = 0; ii < asyncResult.CurrentNodesToUnregister.Count; ii++)
                {
                    asyncResult.Results.Add(StatusCodes.Good);
                }

                // check if more nodes need to be processed.
                if (asyncResult.Results.Count >= asyncResult.NodesToUnregister.Count)
                {
                    asyncResult.OperationCompleted();
                    return;
                }

                BeginUnregisterNodes(asyncResult);
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnUnregisterNodesComplete");
            }
        }
        #endregion

        #region Reactivate Subscriptions Functions

        /// <summary>
        /// Begins the reactivate session on the server.
        /// </summary>
        private void BeginReactivate(ReactivateAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginReactivate(ConnectCounter={1}, SessionId={0})", m_sessionId, result.ConnectCounter);

            try
            {
                // clear any existing client.
                lock (m_lock)
                {
                    if (m_session != null)
                    {
                        m_session.Dispose();
                        m_session = null;
                    }

                    m_publishRequests.Clear();
                    m_publishQueue.Clear();

                    // keep track fo the async request.
                    m_currentReconnectRequest = result;
                }

                // never reactivate after a disconnect
                if (m_state == State.Disposed || m_state == State.Disconnected || m_state == State.Disconnecting)
                {
                    // The old client is already disposed at this point, and no new client is
                    // created.
                    return;
                }

                // create the request.
                RequestHeader requestHeader = GetRequestHeader(result.RequestSettings);

                // create new client
                result.Session = SessionClient.Create(this.Application, result.Endpoint, GetEndpointConfiguration(result.RequestSettings), m_threadPool, m_connectionGroup, (int)requestHeader.TimeoutHint);

                // set the namespace table to the namespace table of the current session client to use consistent indexes
                result.Session.MessageContext.NamespaceUris = m_currentNamespaceTable;

                // setup the signature.
                SignatureData clientSignature = null;
                UserIdentityToken userIdentityToken = null;
                SignatureData userTokenSignature = null;

                // A client signature is produced only on a secured endpoint; with None it stays
                // null.
                if (result.Endpoint.SecurityMode != MessageSecurityMode.None)
                {
                    clientSignature = GetClientSignature(
                        result.Endpoint.SecurityPolicyUri,
                        result.ServerCertificate,
                        result.ServerNonce);
                }

                // encrypt token.
                userIdentityToken = GetUserIdentityToken(
                    UserIdentity,
                    result.Endpoint,
                    result.ServerCertificate,
                    result.ServerNonce,
                    out userTokenSignature);

                // send request.
                result.Session.BeginActivateSession(
                    requestHeader,
                    clientSignature,
                    new SignedSoftwareCertificateCollection(),
                    (PreferredLocales != null) ? new StringCollection(PreferredLocales) : new StringCollection(),
                    new ExtensionObject(userIdentityToken),
                    userTokenSignature,
                    OnReactivateSessionComplete,
                    result);
            }
            catch (Exception e)
            {
                // a newer connect attempt supersedes this request.
                if (result.ConnectCounter < m_connectCounter)
                {
                    result.Fault(e);
                    return;
                }

                TraceBase<TraceClientModuleInfo>.Error(e, "Error during BeginReactivate (SessionName {0}).", SessionName);

                lock (m_lock)
                {
                    // Clears the field only if it still refers to this request, so a newer request
                    // stored in the meantime is kept.
                    if (ReferenceEquals(m_currentReconnectRequest, result))
                    {
                        m_currentReconnectRequest = null;
                    }
                }

                // start reconnect if permitted
                if (ReconnectRequired(e, null))
                {
                    return;
                }

                // no further recovery possible. Fail this request.
                result.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginReactivate");
            }
        }
        #endregion
    }
}
