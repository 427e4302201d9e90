using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using System.Threading;
using NormeTra.UaBase;
using NormeTra.UaClient;
using NormeTra.UaGds;

namespace NormeTra.UaClient
{
    /// <summary>
    /// A component that wraps a session and exposes GDS service.
    /// </summary>
    public class CertificateDirectoryClient : SessionMethodHelper
    {
        #region Constructors

        /// <summary>
        /// Initializes the object with a default application configuration.
        /// </summary>
        public CertificateDirectoryClient(ApplicationInstanceBase application)
        :
            base(application)
        {
        }

        /// <summary>
        /// Initializes the object with a session.
        /// </summary>
        /// <param name="session">The session.</param>
        public CertificateDirectoryClient(Session session)
        :
            base(session)
        {
        }

        #endregion

        #region FindApplications

        /// <summary>
        /// Finds the applications that match the specified URL..
        /// </summary>
        /// <param name="applicationUri">The application URI.</param>
        /// <returns>The application record.</returns>
        public ApplicationRecordDataType[] FindApplications(string applicationUri)
        {
            // The synchronous form blocks the calling thread until the call completes or faults.
            IAsyncResult result = BeginFindApplications(applicationUri, null, null);
            return EndFindApplications(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to find the applications that match the specified URL.
        /// </summary>
        /// <param name="applicationUri">The application URI.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>The result which can be used to wait for the outcome.</returns>
        public IAsyncResult BeginFindApplications(string applicationUri, AsyncCallback callback, object callbackData)
        {
            // An empty URI is rejected too, with the same ArgumentNullException as null.
            if (String.IsNullOrEmpty(applicationUri))
            {
                throw new ArgumentNullException(nameof(applicationUri));
            }

            // Each operation gets its own state, which carries the caller's callback and data and
            // DefaultTimeout. This state is what Begin returns and what End casts back.
            FindApplicationsAsyncState state = new FindApplicationsAsyncState(callback, callbackData, DefaultTimeout);
            state.Session = Session;
            state.ApplicationUri = applicationUri;

            if (!IsConnected)
            {
                BeginConnect(OnFindApplicationsConnectComplete, state);
                // Session is read again after BeginConnect so the state names the session the
                // connect was begun on. The connect callback calls EndConnect on this object and
                // compares it with Session.
                state.Session = Session;
                return state;
            }

            try
            {
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(state.ApplicationUri);

                ServiceClient.BeginCall(
                    state.Session,
                    ObjectIds.Directory.ToNodeId(state.Session.NamespaceUris),
                    MethodIds.Directory_FindApplications.ToNodeId(state.Session.NamespaceUris),
                    inputArguments,
                    null,
                    OnFindApplicationsCallComplete,
                    state);
            }
            catch (Exception e)
            {
                // A failure while issuing the call faults the state, so the caller sees it through
                // End rather than as an exception from Begin.
                state.Fault(e);
            }

            return state;
        }

        /// <summary>
        /// Waits for the outcome of an asynchronous operation to find the applications that match the specified URL.
        /// </summary>
        /// <param name="result">The result object.</param>
        /// <returns>The resulting array of application records.</returns>
        public ApplicationRecordDataType[] EndFindApplications(IAsyncResult result)
        {
            // A null result, or one returned by a different Begin method, fails this cast. Both
            // cases are reported as ArgumentNullException.
            FindApplicationsAsyncState state = result as FindApplicationsAsyncState;

            if (state == null)
            {
                throw new ArgumentNullException(nameof(result));
            }

            // Records is set on the callback thread, so it is read only after the wait returns.
            AsyncResultBase.WaitForComplete(state);

            return state.Records;
        }

        /// <summary>
        /// Called when the Connect operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnFindApplicationsConnectComplete(IAsyncResult result)
        {
            // Connect completion for FindApplications. It runs on a callback with no caller to
            // throw to, so a failure from EndConnect or BeginCall is caught below and faults the
            // state.
            FindApplicationsAsyncState state = (FindApplicationsAsyncState)result.AsyncState;

            try
            {
                // Any failure from EndConnect or from issuing the call is caught below and faults
                // the state, since this runs on a callback.
                state.Session.EndConnect(result);

                // If Session no longer refers to the session this operation started with, the
                // connect belongs to a replaced or closed session. The operation is abandoned
                // instead of going on with it.
                if (!Object.ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(state.ApplicationUri);

                ServiceClient.BeginCall(
                    state.Session,
                    ObjectIds.Directory.ToNodeId(state.Session.NamespaceUris),
                    MethodIds.Directory_FindApplications.ToNodeId(state.Session.NamespaceUris),
                    inputArguments,
                    null,
                    OnFindApplicationsCallComplete,
                    state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }

        /// <summary>
		/// Called when the Call operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnFindApplicationsCallComplete(IAsyncResult result)
        {
            // Call completion for FindApplications. A result is stored only when the session is
            // unchanged, the status is good and at least one output is present.
            FindApplicationsAsyncState state = (FindApplicationsAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> outputErrors = null;
                List<Variant> outputArguments = null;

                // EndCall runs before the session check so the pending call is always completed on
                // the session that issued it, even when its result is then discarded.
                StatusCode statusCode = ServiceClient.EndCall(state.Session, result, out outputErrors, out outputArguments);

                // check if the session has been closed.
                if (!Object.ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                if (statusCode.IsBad())
                {
                    state.Fault(statusCode);
                    return;
                }

                // A good status with no outputs is reported as BadUnknownResponse instead of
                // failing on the index below.
                if (outputArguments == null || outputArguments.Count < 1)
                {
                    state.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }

                state.Records = outputArguments[0].GetValue<ApplicationRecordDataType[]>(null);
                state.OperationCompleted();
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }
        #endregion

        #region GetApplication

        /// <summary>
        /// Gets the application record.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <returns>The application record.</returns>
        public ApplicationRecordDataType GetApplication(NodeId applicationId)
        {
            IAsyncResult result = BeginGetApplication(applicationId, null, null);
            return EndGetApplication(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to get the application record.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>The result which can be used to wait for the outcome.</returns>
        public IAsyncResult BeginGetApplication(NodeId applicationId, AsyncCallback callback, object callbackData)
        {
            // Only a null reference is rejected here. A null-valued NodeId is still sent to the
            // server.
            if (applicationId == null)
            {
                throw new ArgumentNullException(nameof(applicationId));
            }
            
            GetApplicationAsyncState state = new GetApplicationAsyncState(callback, callbackData, DefaultTimeout);
            state.Session = Session;
            state.ApplicationId = applicationId;
            
            if (!IsConnected)
            {
                BeginConnect(OnGetApplicationConnectComplete, state);
                state.Session = Session;
                return state;
            }
            
            try
            {
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(state.ApplicationId);
            
                ServiceClient.BeginCall(
                    state.Session,
                    ObjectIds.Directory.ToNodeId(state.Session.NamespaceUris),
                    MethodIds.Directory_GetApplication.ToNodeId(state.Session.NamespaceUris),
                    inputArguments,
                    null,
                    OnGetApplicationCallComplete,
                    state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }

            return state;
        }

        /// <summary>
        /// Waits for the outcome of an asynchronous operation to get the application record.
        /// </summary>
        /// <param name="result">The result object.</param>
        /// <returns>The resulting application record.</returns>
        public ApplicationRecordDataType EndGetApplication(IAsyncResult result)
        {
            GetApplicationAsyncState state = result as GetApplicationAsyncState;

            if (state == null)
            {
                throw new ArgumentNullException(nameof(result));
            }

            // Application is set on the callback thread and is read only after the wait.
            AsyncResultBase.WaitForComplete(state);

            return state.Application;
        }

        /// <summary>
        /// Called when the Connect operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnGetApplicationConnectComplete(IAsyncResult result)
        {
            // Connect completion for GetApplication. It follows the same session check and call as
            // the direct path.
            GetApplicationAsyncState state = (GetApplicationAsyncState)result.AsyncState;
            
            try
            {
                state.Session.EndConnect(result);

                if (!Object.ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }
            
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(state.ApplicationId);
            
                ServiceClient.BeginCall(
                    state.Session,
                    ObjectIds.Directory.ToNodeId(state.Session.NamespaceUris),
                    MethodIds.Directory_GetApplication.ToNodeId(state.Session.NamespaceUris),
                    inputArguments,
                    null,
                    OnGetApplicationCallComplete,
                    state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }

        /// <summary>
		/// Called when the Call operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnGetApplicationCallComplete(IAsyncResult result)
        {
            // Call completion for GetApplication. The first output is the record.
            GetApplicationAsyncState state = (GetApplicationAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> outputErrors = null;
                List<Variant> outputArguments = null;

                StatusCode statusCode = ServiceClient.EndCall(state.Session, result, out outputErrors, out outputArguments);

                // check if the session has been closed.
                if (!Object.ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                if (statusCode.IsBad())
                {
                    state.Fault(statusCode);
                    return;
                }

                if (outputArguments == null || outputArguments.Count < 1)
                {
                    state.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }

                state.Application = outputArguments[0].GetValue<ApplicationRecordDataType>(null);
                state.OperationCompleted();
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }
        #endregion

        #region RegisterApplication

        /// <summary>
        /// Registers the application.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <returns>The new application id.</returns>
        public NodeId RegisterApplication(ApplicationRecordDataType application)
        {
            IAsyncResult result = BeginRegisterApplication(application, null, null);
            return EndRegisterApplication(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to register an application.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>The result which can be used to wait for the outcome.</returns>
        public IAsyncResult BeginRegisterApplication(ApplicationRecordDataType application, AsyncCallback callback, object callbackData)
        {
            // The record is required; it is sent whole to the server.
            if (application == null)
            {
                throw new ArgumentNullException(nameof(application));
            }
            
            RegisterApplicationAsyncState state = new RegisterApplicationAsyncState(callback, callbackData, DefaultTimeout);
            state.Session = Session;
            state.Application = application;
            
            if (!IsConnected)
            {
                BeginConnect(OnRegisterApplicationConnectComplete, state);
                state.Session = Session;
                return state;
            }
            
            try
            {
                List<Variant> inputArguments = new List<Variant>();
                // The record is a structured type, so it is wrapped in an ExtensionObject before
                // it goes into the argument list.
                inputArguments.Add(new ExtensionObject(state.Application));
            
                ServiceClient.BeginCall(
                    state.Session,
                    ObjectIds.Directory.ToNodeId(state.Session.NamespaceUris),
                    MethodIds.Directory_RegisterApplication.ToNodeId(state.Session.NamespaceUris),
                    inputArguments,
                    null,
                    OnRegisterApplicationCallComplete,
                    state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }

            return state;
        }

        /// <summary>
        /// Waits for the outcome of an asynchronous operation to register an application.
        /// </summary>
        /// <param name="result">The result object.</param>
        /// <returns>The new application id.</returns>
        public NodeId EndRegisterApplication(IAsyncResult result)
        {
            RegisterApplicationAsyncState state = result as RegisterApplicationAsyncState;

            if (state == null)
            {
                throw new ArgumentNullException(nameof(result));
            }

            AsyncResultBase.WaitForComplete(state);

            // The new id exists only after a successful call; it is read after the wait.
            return state.ApplicationId;
        }

        /// <summary>
        /// Called when the Connect operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnRegisterApplicationConnectComplete(IAsyncResult result)
        {
            // Connect completion for RegisterApplication. The record is wrapped again because the
            // Begin path returned before building any arguments.
            RegisterApplicationAsyncState state = (RegisterApplicationAsyncState)result.AsyncState;
            
            try
            {
                state.Session.EndConnect(result);

                if (!Object.ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(new ExtensionObject(state.Application));

                ServiceClient.BeginCall(
                    state.Session,
                    ObjectIds.Directory.ToNodeId(state.Session.NamespaceUris),
                    MethodIds.Directory_RegisterApplication.ToNodeId(state.Session.NamespaceUris),
                    inputArguments,
                    null,
                    OnRegisterApplicationCallComplete,
                    state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }

        /// <summary>
		/// Called when the Call operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnRegisterApplicationCallComplete(IAsyncResult result)
        {
            // Call completion for RegisterApplication. The first output is the id the server
            // assigned to the record.
            RegisterApplicationAsyncState state = (RegisterApplicationAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> outputErrors = null;
                List<Variant> outputArguments = null;

                StatusCode statusCode = ServiceClient.EndCall(state.Session, result, out outputErrors, out outputArguments);

                // check if the session has been closed.
                if (!Object.ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                if (statusCode.IsBad())
                {
                    state.Fault(statusCode);
                    return;
                }

                if (outputArguments == null || outputArguments.Count < 1)
                {
                    state.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }

                state.ApplicationId = outputArguments[0].GetValue<NodeId>(null);
                state.OperationCompleted();
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }
        #endregion

        #region UpdateApplication

        /// <summary>
        /// Updates the application record.
        /// </summary>
        /// <param name="application">The application record.</param>
        public void UpdateApplication(ApplicationRecordDataType application)
        {
            IAsyncResult result = BeginUpdateApplication(application, null, null);
            EndUpdateApplication(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to update an application record.
        /// </summary>
        /// <param name="application">The application record.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>The result which can be used to wait for the outcome.</returns>
        public IAsyncResult BeginUpdateApplication(ApplicationRecordDataType application, AsyncCallback callback, object callbackData)
        {
            if (application == null)
            {
                throw new ArgumentNullException(nameof(application));
            }
            
            // Update sends the full record, wrapped in the same way as for registration.
            UpdateApplicationAsyncState state = new UpdateApplicationAsyncState(callback, callbackData, DefaultTimeout);
            state.Session = Session;
            state.Application = application;
            
            if (!IsConnected)
            {
                BeginConnect(OnUpdateApplicationConnectComplete, state);
                state.Session = Session;
                return state;
            }
            
            try
            {
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(new ExtensionObject(state.Application));
            
                ServiceClient.BeginCall(
                    state.Session,
                    ObjectIds.Directory.ToNodeId(state.Session.NamespaceUris),
                    MethodIds.Directory_UpdateApplication.ToNodeId(state.Session.NamespaceUris),
                    inputArguments,
                    null,
                    OnUpdateApplicationCallComplete,
                    state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }

            return state;
        }

        /// <summary>
        /// Waits for the outcome of an asynchronous operation to update an application record.
        /// </summary>
        /// <param name="result">The result object.</param>
        public void EndUpdateApplication(IAsyncResult result)
        {
            UpdateApplicationAsyncState state = result as UpdateApplicationAsyncState;

            if (state == null)
            {
                throw new ArgumentNullException(nameof(result));
            }

            // Update has no result value, so End only waits, and any fault is surfaced through the
            // wait.
            AsyncResultBase.WaitForComplete(state);
        }

        /// <summary>
        /// Called when the Connect operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnUpdateApplicationConnectComplete(IAsyncResult result)
        {
            // Connect completion for UpdateApplication.
            UpdateApplicationAsyncState state = (UpdateApplicationAsyncState)result.AsyncState;
            
            try
            {
                state.Session.EndConnect(result);

                if (!Object.ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(new ExtensionObject(state.Application));
            
                ServiceClient.BeginCall(
                    state.Session,
                    ObjectIds.Directory.ToNodeId(state.Session.NamespaceUris),
                    MethodIds.Directory_UpdateApplication.ToNodeId(state.Session.NamespaceUris),
                    inputArguments,
                    null,
                    OnUpdateApplicationCallComplete,
                    state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }

        /// <summary>
		/// Called when the Call operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnUpdateApplicationCallComplete(IAsyncResult result)
        {
            UpdateApplicationAsyncState state = (UpdateApplicationAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> outputErrors = null;
                List<Variant> outputArguments = null;

                StatusCode statusCode = ServiceClient.EndCall(state.Session, result, out outputErrors, out outputArguments);

                // check if the session has been closed.
                if (!Object.ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                if (statusCode.IsBad())
                {
                    state.Fault(statusCode);
                    return;
                }

                // Update returns no outputs, so success depends on the status alone and no output
                // count is checked.
                state.OperationCompleted();
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }
        #endregion

        #region UnregisterApplication

        /// <summary>
        /// Unregisters the application.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        public void UnregisterApplication(NodeId applicationId)
        {
            IAsyncResult result = BeginUnregisterApplication(applicationId, null, null);
            EndUnregisterApplication(result);
        }

        /// <summary>
        /// Begins the an asynchronous operation to unregister an application.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>The result which can be used to wait for the outcome.</returns>
        public IAsyncResult BeginUnregisterApplication(NodeId applicationId, AsyncCallback callback, object callbackData)
        {
            if (applicationId == null)
            {
                throw new ArgumentNullException(nameof(applicationId));
            }
            
            // Unregister sends only the id. Like GetApplication, it rejects a null reference but
            // not a null-valued id.
            UnregisterApplicationAsyncState state = new UnregisterApplicationAsyncState(callback, callbackData, DefaultTimeout);
            state.Session = Session;
            state.ApplicationId = applicationId;
            
            if (!IsConnected)
            {
                BeginConnect(OnUnregisterApplicationConnectComplete, state);
                state.Session = Session;
                return state;
            }
            
            try
            {
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(state.ApplicationId);
            
                ServiceClient.BeginCall(
                    state.Session,
                    ObjectIds.Directory.ToNodeId(state.Session.NamespaceUris),
                    MethodIds.Directory_UnregisterApplication.ToNodeId(state.Session.NamespaceUris),
                    inputArguments,
                    null,
                    OnUnregisterApplicationCallComplete,
                    state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }

            return state;
        }

        /// <summary>
        /// Waits for the outcome of an asynchronous operation to unregister an application.
        /// </summary>
        /// <param name="result">The result object.</param>
        public void EndUnregisterApplication(IAsyncResult result)
        {
            UnregisterApplicationAsyncState state = result as UnregisterApplicationAsyncState;

            if (state == null)
            {
                throw new ArgumentNullException(nameof(result));
            }

            AsyncResultBase.WaitForComplete(state);
        }

        /// <summary>
        /// Called when the Connect operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnUnregisterApplicationConnectComplete(IAsyncResult result)
        {
            // Connect completion for UnregisterApplication.
            UnregisterApplicationAsyncState state = (UnregisterApplicationAsyncState)result.AsyncState;
            
            try
            {
                state.Session.EndConnect(result);

                if (!Object.ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(state.ApplicationId);
            
                ServiceClient.BeginCall(
                    state.Session,
                    ObjectIds.Directory.ToNodeId(state.Session.NamespaceUris),
                    MethodIds.Directory_UnregisterApplication.ToNodeId(state.Session.NamespaceUris),
                    inputArguments,
                    null,
                    OnUnregisterApplicationCallComplete,
                    state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }

        /// <summary>
        /// Called when the Call operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnUnregisterApplicationCallComplete(IAsyncResult result)
        {
            UnregisterApplicationAsyncState state = (UnregisterApplicationAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> outputErrors = null;
                List<Variant> outputArguments = null;

                StatusCode statusCode = ServiceClient.EndCall(state.Session, result, out outputErrors, out outputArguments);

                // check if the session has been closed.
                if (!Object.ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                if (statusCode.IsBad())
                {
                    state.Fault(statusCode);
                    return;
                }

                // Unregister has no outputs to read, so a good status completes the operation.
                state.OperationCompleted();
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }
        #endregion

        #region StartSigningRequest

        /// <summary>
        /// Starts a signing operation that returns the signed certificate.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="certificateGroupId">The certificate group id.</param>
        /// <param name="certificateTypeId">The certificate type id.</param>
        /// <param name="certificateRequest">The DER encoded PKCS#10 certificate request.</param>
        /// <returns>The request id.</returns>
        public NodeId StartSigningRequest(
            NodeId applicationId,
            NodeId certificateGroupId,
            NodeId certificateTypeId,
            byte[] certificateRequest
            )
        {
            IAsyncResult result = BeginStartSigningRequest(
                  applicationId,
                  certificateGroupId,
                  certificateTypeId,
                  certificateRequest,
                null,
                null);

            return EndStartSigningRequest(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to start a signing request.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="certificateGroupId">The certificate group id.</param>
        /// <param name="certificateTypeId">The certificate type id.</param>
        /// <param name="certificateRequest">The DER encoded PKCS#10 certificate request.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>The result which can be used to wait for the outcome.</returns>
        public IAsyncResult BeginStartSigningRequest(
            NodeId applicationId,
            NodeId certificateGroupId,
            NodeId certificateTypeId,
            byte[] certificateRequest,
            AsyncCallback callback,
            object callbackData)
        {
            // Both a null reference and a null-valued NodeId are rejected. The group and type ids
            // are passed through as given.
            if (applicationId == null || NodeId.IsNull(applicationId))
            {
                throw new ArgumentNullException(nameof(applicationId));
            }
            
            // Only null is rejected; an empty request is sent as is.
            if (certificateRequest == null)
            {
                throw new ArgumentNullException(nameof(certificateRequest));
            }
            
            FinishRequestAsyncState state = new FinishRequestAsyncState(callback, callbackData, DefaultTimeout);
            state.Session = Session;
            state.ApplicationId = applicationId;
            state.CertificateGroup = certificateGroupId;
            state.CertificateType = certificateTypeId;
            state.CertificateRequest = certificateRequest;
            
            if (!IsConnected)
            {
                BeginConnect(OnStartSigningRequestConnectComplete, state);
                state.Session = Session;
                return state;
            }
            
            // This direct path has no try block, so an exception from BeginCall reaches the caller
            // of BeginStartSigningRequest instead of faulting the state.
            List<Variant> inputArguments = new List<Variant>();
            inputArguments.Add(state.ApplicationId);
            inputArguments.Add(state.CertificateGroup);
            inputArguments.Add(state.CertificateType);
            inputArguments.Add(state.CertificateRequest);
            
            ServiceClient.BeginCall(
                Session,
                ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
                MethodIds.Directory_StartSigningRequest.ToNodeId(Session.NamespaceUris),
                inputArguments,
                null,
                OnStartSigningRequestCallComplete,
                state);

            return state;
        }

        /// <summary>
        /// Waits for the outcome of an asynchronous operation to start a singing operation.
        /// </summary>
        /// <param name="result">The result object.</param>
        /// <returns>The request id.</returns>
        public NodeId EndStartSigningRequest(IAsyncResult result)
        {
            FinishRequestAsyncState state = result as FinishRequestAsyncState;

            if (state == null)
            {
                throw new ArgumentNullException(nameof(result));
            }

            AsyncResultBase.WaitForComplete(state);

            return state.RequestId;
        }

        /// <summary>
        /// Called when the Connect operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnStartSigningRequestConnectComplete(IAsyncResult result)
        {
            // Connect completion for StartSigningRequest. It sends the same four arguments, in the
            // same order, as the direct path.
            FinishRequestAsyncState state = (FinishRequestAsyncState)result.AsyncState;

            try
            {
                state.Session.EndConnect(result);

                if (!Object.ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(state.ApplicationId);
                inputArguments.Add(state.CertificateGroup);
                inputArguments.Add(state.CertificateType);
                inputArguments.Add(state.CertificateRequest);

                ServiceClient.BeginCall(
                    state.Session,
                    ObjectIds.Directory.ToNodeId(state.Session.NamespaceUris),
                    MethodIds.Directory_StartSigningRequest.ToNodeId(state.Session.NamespaceUris),
                    inputArguments,
                    null,
                    OnStartSigningRequestCallComplete,
                    state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }

        /// <summary>
        /// Called when the Call operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnStartSigningRequestCallComplete(IAsyncResult result)
        {
            // The single output is the request id, which is kept for a later FinishRequest.
            FinishRequestAsyncState state = (FinishRequestAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> outputErrors = null;
                List<Variant> outputArguments = null;

                StatusCode statusCode = ServiceClient.EndCall(state.Session, result, out outputErrors, out outputArguments);

                // check if the session has been closed.
                if (!Object.ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                if (statusCode.IsBad())
                {
                    state.Fault(statusCode);
                    return;
                }

                if (outputArguments == null || outputArguments.Count < 1)
                {
                    state.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }

                state.RequestId = outputArguments[0].GetValue<NodeId>(null);
                state.OperationCompleted();
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }

        #endregion

        #region StartNewKeyPairRequest

        /// <summary>
        /// Starts a new key pair operation that returns the new certificate.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="certificateGroupId">The certificate group id.</param>
        /// <param name="certificateTypeId">The certificate type id.</param>
        /// <returns>The request id.</returns>
        public NodeId StartNewKeyPairRequest(
            NodeId applicationId,
            NodeId certificateGroupId,
            NodeId certificateTypeId)
        {
            // The short overload requests a key pair with no subject name, no domain names, key
            // format "PFX" and no password.
            IAsyncResult result = BeginStartNewKeyPairRequest(
                applicationId,
                certificateGroupId,
                certificateTypeId,
                null,
                null,
                "PFX",
                null,
                null,
                null);

            return EndStartNewKeyPairRequest(result);
        }

        /// <summary>
        /// Starts a new key pair operation that returns the new certificate.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="certificateGroupId">The certificate group id.</param>
        /// <param name="certificateTypeId">The certificate type id.</param>
        /// <param name="subjectName">The certificate subject name.</param>
        /// <param name="domainNames">The certificate domain names.</param>
        /// <param name="privateKeyFormat">The format for the private key.</param>
        /// <param name="privateKeyPassword">The password to use when encrypting the private key.</param>
        /// <returns>The request id.</returns>
        public NodeId StartNewKeyPairRequest(
            NodeId applicationId,
            NodeId certificateGroupId,
            NodeId certificateTypeId,
            string subjectName,
            IList<string> domainNames,
            string privateKeyFormat,
            string privateKeyPassword)
        {
            IAsyncResult result = BeginStartNewKeyPairRequest(
                applicationId,
                certificateGroupId,
                certificateTypeId,
                subjectName,
                domainNames,
                privateKeyFormat,
                privateKeyPassword,
                null,
                null);

            return EndStartNewKeyPairRequest(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to start a new key pair request.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="certificateGroupId">The certificate group id.</param>
        /// <param name="certificateTypeId">The certificate type id.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>The result which can be used to wait for the outcome.</returns>
        public IAsyncResult BeginStartNewKeyPairRequest(
            NodeId applicationId,
            NodeId certificateGroupId,
            NodeId certificateTypeId,
            AsyncCallback callback,
            object callbackData)
        {
            // Uses the same defaults as the synchronous short overload: no subject, no domain
            // names, "PFX" and no password.
            return BeginStartNewKeyPairRequest(
                applicationId,
                certificateGroupId,
                certificateTypeId,
                null,
                null,
                "PFX",
                null,
                callback,
                callbackData);
        }

        /// <summary>
        /// Begins an asynchronous operation to start a new key pair request.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="certificateGroupId">The certificate group id.</param>
        /// <param name="certificateTypeId">The certificate type id.</param>
        /// <param name="subjectName">The certificate subject name.</param>
        /// <param name="domainNames">The certificate domain names.</param>
        /// <param name="privateKeyFormat">The format for the private key.</param>
        /// <param name="privateKeyPassword">The password to use when encrypting the private key.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>The result which can be used to wait for the outcome.</returns>
        public IAsyncResult BeginStartNewKeyPairRequest(
            NodeId applicationId,
            NodeId certificateGroupId,
            NodeId certificateTypeId,
            string subjectName,
            IList<string> domainNames,
            string privateKeyFormat,
            string privateKeyPassword,
            AsyncCallback callback,
            object callbackData)
        {
            // Both a null reference and a null-valued NodeId are rejected for the application id.
            if (applicationId == null || NodeId.IsNull(applicationId))
            {
                throw new ArgumentNullException(nameof(applicationId));
            }
            
            // Optional ids become NodeId.Null so the server receives a null node id argument,
            // never a null reference.
            if (certificateGroupId == null)
            {
                certificateGroupId = NodeId.Null;
            }

            if (certificateTypeId == null)
            {
                certificateTypeId = NodeId.Null;
            }

            // An empty list stands for "no domain names", so the Variant built from it below is
            // never built from null.
            if (domainNames == null)
            {
                domainNames = new List<string>();
            }

            FinishRequestAsyncState state = new FinishRequestAsyncState(callback, callbackData, DefaultTimeout);
            state.Session = Session;
            state.ApplicationId = applicationId;
            state.CertificateGroup = certificateGroupId;
            state.CertificateType = certificateTypeId;
            state.SubjectName = subjectName;
            state.DomainNames = domainNames;
            state.PrivateKeyFormat = privateKeyFormat;
            state.PrivateKeyPassword = privateKeyPassword;

            if (!IsConnected)
            {
                BeginConnect(OnStartNewKeyPairRequestConnectComplete, state);
                state.Session = Session;
                return state;
            }

            // This direct path has no try block, so an exception from BeginCall reaches the caller
            // of Begin instead of faulting the state.
            List<Variant> inputArguments = new List<Variant>();
            // The order is the method's input order: application, group, type, subject, domain
            // names, key format, key password. Reordering changes which parameter the server reads
            // each value as.
            inputArguments.Add(state.ApplicationId);
            inputArguments.Add(state.CertificateGroup);
            inputArguments.Add(state.CertificateType);
            inputArguments.Add(state.SubjectName);
            // The domain name list is wrapped in a Variant explicitly; the other arguments are
            // scalars that are added directly.
            inputArguments.Add(new Variant(state.DomainNames));
            inputArguments.Add(state.PrivateKeyFormat);
            inputArguments.Add(state.PrivateKeyPassword);

            ServiceClient.BeginCall(
                Session,
                ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
                MethodIds.Directory_StartNewKeyPairRequest.ToNodeId(Session.NamespaceUris),
                inputArguments,
                null,
                OnStartNewKeyPairRequestCallComplete,
                state);

            return state;
        }

        /// <summary>
        /// Waits for the outcome of an asynchronous operation to start a new key pair request.
        /// </summary>
        /// <param name="result">The result object.</param>
        /// <returns>The request id.</returns>
        public NodeId EndStartNewKeyPairRequest(IAsyncResult result)
        {
            FinishRequestAsyncState state = result as FinishRequestAsyncState;

            if (state == null)
            {
                throw new ArgumentNullException(nameof(result));
            }

            AsyncResultBase.WaitForComplete(state);

            return state.RequestId;
        }

        /// <summary>
        /// Called when the Connect operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnStartNewKeyPairRequestConnectComplete(IAsyncResult result)
        {
            // Connect completion for StartNewKeyPairRequest. It rebuilds all seven arguments from
            // the state, because the Begin method returned before building them.
            FinishRequestAsyncState state = (FinishRequestAsyncState)result.AsyncState;

            try
            {
                state.Session.EndConnect(result);

                if (!Object.ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(state.ApplicationId);
                inputArguments.Add(state.CertificateGroup);
                inputArguments.Add(state.CertificateType);
                inputArguments.Add(state.SubjectName);
                inputArguments.Add(new Variant(state.DomainNames));
                inputArguments.Add(state.PrivateKeyFormat);
                inputArguments.Add(state.PrivateKeyPassword);

                ServiceClient.BeginCall(
                    state.Session,
                    ObjectIds.Directory.ToNodeId(state.Session.NamespaceUris),
                    MethodIds.Directory_StartNewKeyPairRequest.ToNodeId(state.Session.NamespaceUris),
                    inputArguments,
                    null,
                    OnStartNewKeyPairRequestCallComplete,
                    state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }

        /// <summary>
        /// Called when the Call operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnStartNewKeyPairRequestCallComplete(IAsyncResult result)
        {
            // The single output is the request id, which the caller later passes to FinishRequest.
            FinishRequestAsyncState state = (FinishRequestAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> outputErrors = null;
                List<Variant> outputArguments = null;

                StatusCode statusCode = ServiceClient.EndCall(state.Session, result, out outputErrors, out outputArguments);

                // check if the session has been closed.
                if (!Object.ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                if (statusCode.IsBad())
                {
                    state.Fault(statusCode);
                    return;
                }

                if (outputArguments == null || outputArguments.Count < 1)
                {
                    state.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }

                state.RequestId = outputArguments[0].GetValue<NodeId>(null);
                state.OperationCompleted();
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }

        #endregion

        #region FinishRequest

        /// <summary>
        /// Checks if a pending certificate request is complete and returns the certificate.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="requestId">The request id.</param>
        /// <param name="pollingInterval">The polling interval.</param>
        /// <param name="privateKey">The new private key.</param>
        /// <param name="issuerCertificates">The certificates in the chain.</param>
        /// <returns>The certificate.</returns>
        public ICertificate FinishRequest(
            NodeId applicationId,
            NodeId requestId,
            int pollingInterval,
            out byte[] privateKey,
            out ICertificate[] issuerCertificates)
        {
            // Blocks the calling thread across all polls until the certificate arrives or the
            // request faults.
            IAsyncResult result = BeginFinishRequest(
                applicationId,
                requestId,
                pollingInterval,
                null,
                null);

            return EndFinishRequest(result, out privateKey, out issuerCertificates);
        }

        /// <summary>
        /// Begins an asynchronous operation to finish a certificate request.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="requestId">The request id.</param>
        /// <param name="pollingInterval">The polling interval in seconds.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>The result which can be used to wait for the outcome.</returns>
        public IAsyncResult BeginFinishRequest(NodeId applicationId, NodeId requestId, int pollingInterval, AsyncCallback callback, object callbackData)
        {
            // Starts polling for the result of an earlier Start request. Only the application id
            // is validated here; the request id is passed through as given.
            if (applicationId == null || NodeId.IsNull(applicationId))
            {
                throw new ArgumentNullException(nameof(applicationId));
            }
            
            FinishRequestAsyncState state = new FinishRequestAsyncState(callback, callbackData, DefaultTimeout);
            state.Session = Session;
            state.ApplicationId = applicationId;
            // RequestId stays on the state so every poll resends the same request id.
            state.RequestId = requestId;
            // Seconds. OnFinishRequestCallComplete turns 0 into one second, and a negative value
            // turns a not-ready answer into a fault.
            state.PollingInterval = pollingInterval;

            if (!IsConnected)
            {
                BeginConnect(OnFinishRequestConnectComplete, state);
                state.Session = Session;
                return state;
            }
            
            // Unlike most Begin methods, this direct path has no try block. An exception from
            // building or issuing the call reaches the caller of BeginFinishRequest instead of
            // faulting the state.
            List<Variant> inputArguments = new List<Variant>();
            inputArguments.Add(state.ApplicationId);
            inputArguments.Add(state.RequestId);
        
            ServiceClient.BeginCall(
                Session,
                ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
                MethodIds.Directory_FinishRequest.ToNodeId(Session.NamespaceUris),
                inputArguments,
                null,
                OnFinishRequestCallComplete,
                state);

            return state;
        }

        /// <summary>
        /// Waits for the outcome of an asynchronous operation to finish a certificate request.
        /// </summary>
        /// <param name="result">The result object.</param>
        /// <param name="privateKey">The new private key.</param>
        /// <param name="issuerCertificates">The certificates in the chain.</param>
        /// <returns>The certificate.</returns>
        public ICertificate EndFinishRequest(IAsyncResult result, out byte[] privateKey, out ICertificate[] issuerCertificates)
        {
            FinishRequestAsyncState state = result as FinishRequestAsyncState;

            if (state == null)
            {
                throw new ArgumentNullException(nameof(result));
            }
            
            // The out values are set before the wait so they are null, not unassigned, when the
            // server returns no key or chain.
            privateKey = null;
            issuerCertificates = null;

            AsyncResultBase.WaitForComplete(state);

            privateKey = state.PrivateKey;

            // Chain entries are loaded one by one in the order the server sent them. A null chain
            // leaves issuerCertificates null rather than empty.
            if (state.IssuerCertificates != null)
            {
                issuerCertificates = new ICertificate[state.IssuerCertificates.Length];

                for (int ii = 0; ii < issuerCertificates.Length; ii++)
                {
                    issuerCertificates[ii] = SecurityUtils.LoadCertificate(state.IssuerCertificates[ii], false);
                }
            }
            
            // A missing or zero-length certificate gives a null return rather than an exception.
            if (state.Certificate != null && state.Certificate.Length > 0)
            {
                return SecurityUtils.LoadCertificate(state.Certificate, false);
            }

            return null;
        }
        /// <summary>
        /// Called when the Connect operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnFinishRequestConnectComplete(IAsyncResult result)
        {
            // Connect completion for FinishRequest. It sends only the two ids; the polling
            // settings stay on the state for the call completion.
            FinishRequestAsyncState state = (FinishRequestAsyncState)result.AsyncState;
            
            try
            {
                state.Session.EndConnect(result);

                if (!Object.ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(state.ApplicationId);
                inputArguments.Add(state.RequestId);

                ServiceClient.BeginCall(
                    state.Session,
                    ObjectIds.Directory.ToNodeId(state.Session.NamespaceUris),
                    MethodIds.Directory_FinishRequest.ToNodeId(state.Session.NamespaceUris),
                    inputArguments,
                    null,
                    OnFinishRequestCallComplete,
                    state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }

        /// <summary>
		/// Called when the Call operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnFinishRequestCallComplete(IAsyncResult result)
        {
            // Call completion for FinishRequest. It is also reached from every timer-driven poll,
            // so it can run several times for one state.
            FinishRequestAsyncState state = (FinishRequestAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> outputErrors = null;
                List<Variant> outputArguments = null;
                StatusCode statusCode = ServiceClient.EndCall(state.Session, result, out outputErrors, out outputArguments);

                // check if the session has been closed.
                if (!Object.ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                if (statusCode.IsBad())
                {
                    // poll later.
                    if (statusCode.Code == StatusCodes.BadNothingToDo)
                    {
                        // A timer left from an earlier poll is disposed before a new one replaces
                        // it, so only one pending poll exists per state.
                        if (state.Timer != null)
                        {
                            state.Timer.Dispose();
                        }

                        // A negative polling interval means the caller does not want to wait. The
                        // not-ready status is then handed back as a fault, and End reports it on
                        // the first pass.
                        if (state.PollingInterval < 0)
                        {
                            state.Fault(statusCode);
                            return;
                        }

                        // Arms the next poll. The period is Timeout.Infinite, so this timer fires
                        // only once and each later poll arms a new one. PollingInterval is in
                        // seconds and is converted to milliseconds, and zero falls back to one
                        // second: 5 gives 5000 ms and 0 gives 1000 ms.
                        state.Timer = new Timer(OnFinishRequest, state, ((state.PollingInterval > 0) ? (state.PollingInterval*1000) : 1000), Timeout.Infinite);
                        return;
                    }

                    state.Fault(statusCode);
                    return;
                }
                
                // A successful FinishRequest must return three outputs, in this order:
                // certificate, private key, issuer certificates. Fewer than three is treated as an
                // unknown response rather than being indexed.
                if (outputArguments == null || outputArguments.Count < 3)
                {
                    state.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }

                // Any of the three values can be null after these reads. EndFinishRequest handles
                // each null separately.
                state.Certificate = outputArguments[0].GetValue<byte[]>(null);
                state.PrivateKey = outputArguments[1].GetValue<byte[]>(null);
                state.IssuerCertificates = outputArguments[2].GetValue<byte[][]>(null);

                TraceFinishRequestResult(state);

                state.OperationCompleted();
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }

        /// <summary>
        /// Traces the finish request result.
        /// </summary>
        /// <param name="ar">The finish request state.</param>
        private static void TraceFinishRequestResult(FinishRequestAsyncState ar)
        {
            // All lines of this trace are written only when info tracing is on.
            if (TraceClient.IncludeInfo)
            {
                // trace the results.
                TraceClient.Info("CertificateDirectotyClient.OnFinishRequestCallComplete {");

                if (ar.Certificate != null)
                {
                    TraceClient.Info($"  Certificate Data: {ar.Certificate}");
                }

                if (ar.PrivateKey != null)
                {
                    TraceClient.Info($"  PrivateKey: {ar.PrivateKey}");
                }

                if (ar.IssuerCertificates != null)
                {
                    foreach (byte[] issuer in ar.IssuerCertificates)
                    {
                        TraceClient.Info($"  Issuer: {issuer}");
                    }
                }

                TraceClient.Info("}");
            }
        }

        /// <summary>
        /// Called when the timer runs out.
        /// </summary>
        /// <param name="state">The state object.</param>
        private void OnFinishRequest(object state)
        {
            // Timer callback for a pending FinishRequest. It runs on a timer thread with no caller
            // to throw to, so every failure is routed into the state through Fault.
            FinishRequestAsyncState ar = (FinishRequestAsyncState)state;
            
            try
            {
                // check if the session has been closed.
                if (!Object.ReferenceEquals(ar.Session, Session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // The fired timer is disposed and cleared before the call is reissued. A later
                // BadNothingToDo creates a fresh one, and the state's Dispose only has to release
                // whatever is left in this field.
                if (ar.Timer != null)
                {
                    ar.Timer.Dispose();
                    ar.Timer = null;
                }

                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(ar.ApplicationId);
                inputArguments.Add(ar.RequestId);

                // The same state object goes back in as the call state, so the caller's End keeps
                // waiting across every poll until a certificate or a fault arrives.
                ServiceClient.BeginCall(
                    ar.Session,
                    ObjectIds.Directory.ToNodeId(Session.NamespaceUris),
                    MethodIds.Directory_FinishRequest.ToNodeId(Session.NamespaceUris),
                    inputArguments,
                    null,
                    OnFinishRequestCallComplete,
                    ar);
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
        }
        #endregion

        #region GetCertificateGroups

        /// <summary>
        /// Gets the certificate groups that a server supports.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <returns>A list of certificate group node ids.</returns>
        public List<NodeId> GetCertificateGroups(NodeId applicationId)
        {
            IAsyncResult result = BeginGetCertificateGroups(applicationId, null, null);
            return EndGetCertificateGroups(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to get certificate groups.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>The result which can be used to wait for the outcome.</returns>
        public IAsyncResult BeginGetCertificateGroups(NodeId applicationId, AsyncCallback callback, object callbackData)
        {
            // Only NodeId.IsNull is checked here, which covers the application id given to this
            // operation.
            if (NodeId.IsNull(applicationId))
            {
                throw new ArgumentNullException(nameof(applicationId));
            }
            
            GetCertificateGroupsAsyncState state = new GetCertificateGroupsAsyncState(callback, callbackData, DefaultTimeout);
            state.Session = Session;
            state.ApplicationId = applicationId;
            
            if (!IsConnected)
            {
                BeginConnect(OnGetCertificateGroupsConnectComplete, state);
                state.Session = Session;
                return state;
            }
            
            try
            {
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(state.ApplicationId);
            
                ServiceClient.BeginCall(
                    state.Session,
                    ObjectIds.Directory.ToNodeId(state.Session.NamespaceUris),
                    MethodIds.Directory_GetCertificateGroups.ToNodeId(state.Session.NamespaceUris),
                    inputArguments,
                    null,
                    OnGetCertificateGroupsCallComplete,
                    state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }

            return state;
        }

        /// <summary>
        /// Waits for the outcome of an asynchronous operation to get certificate groups.
        /// </summary>
        /// <param name="result">The result object.</param>
        /// <returns>A list of certificate group node ids.</returns>
        public List<NodeId> EndGetCertificateGroups(IAsyncResult result)
        {
            GetCertificateGroupsAsyncState state = result as GetCertificateGroupsAsyncState;

            if (state == null)
            {
                throw new ArgumentNullException(nameof(result));
            }

            AsyncResultBase.WaitForComplete(state);

            // CertificateGroupIds is never null after a successful call; an empty list stands for
            // "none".
            return state.CertificateGroupIds;
        }

        /// <summary>
        /// Called when the Connect operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnGetCertificateGroupsConnectComplete(IAsyncResult result)
        {
            // Connect completion for GetCertificateGroups.
            GetCertificateGroupsAsyncState state = (GetCertificateGroupsAsyncState)result.AsyncState;
            
            try
            {
                state.Session.EndConnect(result);

                if (!Object.ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }
            
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(state.ApplicationId);
            
                ServiceClient.BeginCall(
                    state.Session,
                    ObjectIds.Directory.ToNodeId(state.Session.NamespaceUris),
                    MethodIds.Directory_GetCertificateGroups.ToNodeId(state.Session.NamespaceUris),
                    inputArguments,
                    null,
                    OnGetCertificateGroupsCallComplete,
                    state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }

        /// <summary>
		/// Called when the Call operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnGetCertificateGroupsCallComplete(IAsyncResult result)
        {
            GetCertificateGroupsAsyncState state = (GetCertificateGroupsAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> outputErrors = null;
                List<Variant> outputArguments = null;

                StatusCode statusCode = ServiceClient.EndCall(state.Session, result, out outputErrors, out outputArguments);

                // check if the session has been closed.
                if (!Object.ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                if (statusCode.IsBad())
                {
                    state.Fault(statusCode);
                    return;
                }

                if (outputArguments == null || outputArguments.Count < 1)
                {
                    state.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }

                NodeId[] certificateGroupIds = outputArguments[0].GetValue<NodeId[]>(null);

                // A missing array becomes an empty list, so callers can enumerate the result
                // without a null check.
                if (certificateGroupIds != null)
                {
                    state.CertificateGroupIds = new List<NodeId>(certificateGroupIds);
                }
                else
                {
                    state.CertificateGroupIds = new List<NodeId>();
                }

                state.OperationCompleted();
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }
        #endregion

        #region GetTrustListId

        /// <summary>
        /// Gets the trust list id for an application.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="certificateGroupId">The certificate group id.</param>
        /// <returns>A node id for a TrustList object.</returns>
        public NodeId GetTrustListId(
            NodeId applicationId,
            NodeId certificateGroupId)
        {
            IAsyncResult result = BeginGetTrustListId(
                applicationId,
                certificateGroupId,
                null,
                null);

            return EndGetTrustListId(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to get an trust list id.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="certificateGroupId">The certificate group id.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>The result which can be used to wait for the outcome.</returns>
        public IAsyncResult BeginGetTrustListId(
            NodeId applicationId,
            NodeId certificateGroupId,
            AsyncCallback callback,
            object callbackData)
        {
            if (NodeId.IsNull(applicationId))
            {
                throw new ArgumentNullException(nameof(applicationId));
            }
            
            // The trust list id lookup uses the GetTrustList state and callbacks with OnlyReturnId
            // set, so no content read follows.
            GetTrustListAsyncState state = new GetTrustListAsyncState(callback, callbackData, DefaultTimeout);
            state.Session = Session;
            state.ApplicationId = applicationId;
            // A null or null-valued group id is sent as NodeId.Null, so the second argument always
            // holds a NodeId.
            state.CertificateGroupId = NodeId.IsNull(certificateGroupId) ? NodeId.Null : certificateGroupId;
            // The id-only path reuses the GetTrustList callbacks. Masks keeps its default here
            // because nothing is read.
            state.OnlyReturnId = true;

            if (!IsConnected)
            {
                BeginConnect(OnGetTrustListConnectComplete, state);
                state.Session = Session;
                return state;
            }

            try
            {
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(state.ApplicationId);
                inputArguments.Add(state.CertificateGroupId);

                ServiceClient.BeginCall(
                    state.Session,
                    ObjectIds.Directory.ToNodeId(state.Session.NamespaceUris),
                    MethodIds.Directory_GetTrustList.ToNodeId(state.Session.NamespaceUris),
                    inputArguments,
                    null,
                    OnGetTrustListCallComplete,
                    state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }

            return state;
        }

        /// <summary>
        /// Waits for the outcome of an asynchronous operation to get a trust list id.
        /// </summary>
        /// <param name="result">The result object.</param>
        /// <returns>The node id for a TrustList object.</returns>
        public NodeId EndGetTrustListId(IAsyncResult result)
        {
            GetTrustListAsyncState state = result as GetTrustListAsyncState;

            if (state == null)
            {
                throw new ArgumentNullException(nameof(result));
            }

            AsyncResultBase.WaitForComplete(state);

            // Only TrustListId is filled on this path; TrustList stays unset.
            return state.TrustListId;
        }
        #endregion

        #region GetTrustList

        /// <summary>
        /// Gets the trust list for an application.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="certificateGroupId">The certificate group id.</param>
        /// <param name="masks">The set of data to return from the trustlist.</param>
        /// <returns>The trust list contents.</returns>
        public TrustListDataType GetTrustList(
            NodeId applicationId,
            NodeId certificateGroupId,
            TrustListMasks masks)
        {
            IAsyncResult result = BeginGetTrustList(
                applicationId,
                certificateGroupId,
                masks,
                null,
                null);

            return EndGetTrustList(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to get an trust list.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="certificateGroupId">The certificate group id.</param>
        /// <param name="masks">The set of data to return from the trustlist.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>The result which can be used to wait for the outcome.</returns>
        public IAsyncResult BeginGetTrustList(
            NodeId applicationId,
            NodeId certificateGroupId,
            TrustListMasks masks,
            AsyncCallback callback,
            object callbackData)
        {
            if (NodeId.IsNull(applicationId))
            {
                throw new ArgumentNullException(nameof(applicationId));
            }
            
            // OnlyReturnId is left false, so the completion goes on to read the list content.
            GetTrustListAsyncState state = new GetTrustListAsyncState(callback, callbackData, DefaultTimeout);
            state.Session = Session;
            state.ApplicationId = applicationId;
            state.CertificateGroupId = NodeId.IsNull(certificateGroupId) ? NodeId.Null : certificateGroupId;
            state.Masks = masks;

            if (!IsConnected)
            {
                BeginConnect(OnGetTrustListConnectComplete, state);
                state.Session = Session;
                return state;
            }

            try
            {
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(state.ApplicationId);
                inputArguments.Add(state.CertificateGroupId);

                ServiceClient.BeginCall(
                    state.Session,
                    ObjectIds.Directory.ToNodeId(state.Session.NamespaceUris),
                    MethodIds.Directory_GetTrustList.ToNodeId(state.Session.NamespaceUris),
                    inputArguments,
                    null,
                    OnGetTrustListCallComplete,
                    state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }

            return state;
        }

        /// <summary>
        /// Waits for the outcome of an asynchronous operation to get a trust list.
        /// </summary>
        /// <param name="result">The result object.</param>
        /// <returns>The trust list data.</returns>
        public TrustListDataType EndGetTrustList(IAsyncResult result)
        {
            GetTrustListAsyncState state = result as GetTrustListAsyncState;

            if (state == null)
            {
                throw new ArgumentNullException(nameof(result));
            }

            AsyncResultBase.WaitForComplete(state);

            // TrustList is set only after the content read finishes, which is one step after the
            // method call.
            return state.TrustList;
        }

        /// <summary>
        /// Called when the Connect operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnGetTrustListConnectComplete(IAsyncResult result)
        {
            // Connect completion shared by GetTrustListId and GetTrustList.
            GetTrustListAsyncState state = (GetTrustListAsyncState)result.AsyncState;
            
            try
            {
                state.Session.EndConnect(result);

                if (!Object.ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }
            
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(state.ApplicationId);
                inputArguments.Add(state.CertificateGroupId);

                ServiceClient.BeginCall(
                    state.Session,
                    ObjectIds.Directory.ToNodeId(state.Session.NamespaceUris),
                    MethodIds.Directory_GetTrustList.ToNodeId(state.Session.NamespaceUris),
                    inputArguments,
                    null,
                    OnGetTrustListCallComplete,
                    state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }

        /// <summary>
		/// Called when the Call operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnGetTrustListCallComplete(IAsyncResult result)
        {
            GetTrustListAsyncState state = (GetTrustListAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> outputErrors = null;
                List<Variant> outputArguments = null;

                StatusCode statusCode = ServiceClient.EndCall(state.Session, result, out outputErrors, out outputArguments);

                // check if the session has been closed.
                if (!Object.ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                if (statusCode.IsBad())
                {
                    state.Fault(statusCode);
                    return;
                }

                if (outputArguments == null || outputArguments.Count < 1)
                {
                    state.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }

                state.TrustListId = outputArguments[0].GetValue<NodeId>(null);

                if (TraceClient.IncludeInfo)
                {
                    TraceClient.Info($"Found TrustList {state.TrustListId}");
                }

                // GetTrustListId and GetTrustList share this completion. OnlyReturnId stops once
                // the id is known; otherwise the list content is read next through a
                // TrustListManagement on the same session.
                if (state.OnlyReturnId)
                {
                    state.OperationCompleted();
                    return;
                }

                // InnerManager is kept on the state so OnTrustListReadComplete can call EndRead on
                // the same instance that began the read.
                state.InnerManager = new TrustListManagement(state.Session);
                state.InnerManager.EndpointUrl = EndpointUrl;
                state.InnerManager.TrustListId = state.TrustListId;

                // Masks are never sent to the GetTrustList method. They only select what this read
                // returns, so the id lookup is the same for every mask.
                state.InnerManager.BeginRead(state.Masks, 0, OnTrustListReadComplete, state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }

        /// <summary>
        /// Called when all of the trust list content has been read from the server.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnTrustListReadComplete(IAsyncResult result)
        {
            // Final step of GetTrustList. Any exception from EndRead faults the outer state, so
            // the caller sees it through EndGetTrustList.
            GetTrustListAsyncState state = (GetTrustListAsyncState)result.AsyncState;

            try
            {
                state.TrustList = state.InnerManager.EndRead(result);
                state.OperationCompleted();
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }
        #endregion

        #region GetCertificateStatus

        /// <summary>
        /// Gets the current status of a certificate.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="certificateGroupId">The certificate group id.</param>
        /// <param name="certificateTypeId">The certificate type id.</param>
        /// <returns>True if the server needs a certificate update</returns>
        public bool GetCertificateStatus(NodeId applicationId, NodeId certificateGroupId, NodeId certificateTypeId)
        {
            IAsyncResult result = BeginGetCertificateStatus(
                applicationId,
                certificateGroupId,
                certificateTypeId,
                null,
                null);

            return EndGetCertificateStatus(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to get the current status of a certificate.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="certificateGroupId">The certificate group id.</param>
        /// <param name="certificateTypeId">The certificate type id.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>The result which can be used to wait for the outcome.</returns>
        public IAsyncResult BeginGetCertificateStatus(
            NodeId applicationId,
            NodeId certificateGroupId,
            NodeId certificateTypeId,
            AsyncCallback callback,
            object callbackData)
        {
            if (NodeId.IsNull(applicationId))
            {
                throw new ArgumentNullException(nameof(applicationId));
            }
            
            GetCertificateStatusAsyncState state = new GetCertificateStatusAsyncState(callback, callbackData, DefaultTimeout);
            state.Session = Session;
            state.ApplicationId = applicationId;
            // Null group and type ids are both sent as NodeId.Null, so all three arguments always
            // hold a NodeId.
            state.CertificateGroupId = NodeId.IsNull(certificateGroupId) ? NodeId.Null : certificateGroupId;
            state.CertificateTypeId = NodeId.IsNull(certificateTypeId) ? NodeId.Null : certificateTypeId;

            if (!IsConnected)
            {
                BeginConnect(OnGetCertificateStatusConnectComplete, state);
                state.Session = Session;
                return state;
            }

            try
            {
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(state.ApplicationId);
                inputArguments.Add(state.CertificateGroupId);
                inputArguments.Add(state.CertificateTypeId);

                ServiceClient.BeginCall(
                    state.Session,
                    ObjectIds.Directory.ToNodeId(state.Session.NamespaceUris),
                    MethodIds.Directory_GetCertificateStatus.ToNodeId(state.Session.NamespaceUris),
                    inputArguments,
                    null,
                    OnGetCertificateStatusCallComplete,
                    state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }

            return state;
        }

        /// <summary>
        /// Waits for the outcome of an asynchronous operation to get a certificate status.
        /// </summary>
        /// <param name="result">The result object.</param>
        /// <returns>True if an update is needed.</returns>
        public bool EndGetCertificateStatus(IAsyncResult result)
        {
            GetCertificateStatusAsyncState state = result as GetCertificateStatusAsyncState;

            if (state == null)
            {
                throw new ArgumentNullException(nameof(result));
            }

            AsyncResultBase.WaitForComplete(state);

            // True means the server reported that the certificate needs updating.
            return state.UpdateRequired;
        }
        /// <summary>
        /// Called when the Connect operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnGetCertificateStatusConnectComplete(IAsyncResult result)
        {
            // Connect completion for GetCertificateStatus.
            GetCertificateStatusAsyncState state = (GetCertificateStatusAsyncState)result.AsyncState;
            
            try
            {
                state.Session.EndConnect(result);

                if (!Object.ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }
            
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(state.ApplicationId);
                inputArguments.Add(state.CertificateGroupId);
                inputArguments.Add(state.CertificateTypeId);
            
                ServiceClient.BeginCall(
                    state.Session,
                    ObjectIds.Directory.ToNodeId(state.Session.NamespaceUris),
                    MethodIds.Directory_GetCertificateStatus.ToNodeId(state.Session.NamespaceUris),
                    inputArguments,
                    null,
                    OnGetCertificateStatusCallComplete,
                    state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }

        /// <summary>
		/// Called when the Call operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnGetCertificateStatusCallComplete(IAsyncResult result)
        {
            GetCertificateStatusAsyncState state = (GetCertificateStatusAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> outputErrors = null;
                List<Variant> outputArguments = null;

                StatusCode statusCode = ServiceClient.EndCall(state.Session, result, out outputErrors, out outputArguments);

                // check if the session has been closed.
                if (!Object.ReferenceEquals(state.Session, Session))
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                if (statusCode.IsBad())
                {
                    state.Fault(statusCode);
                    return;
                }

                if (outputArguments == null || outputArguments.Count < 1)
                {
                    state.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }

                // The first output is read as a bool, with false given as its default.
                state.UpdateRequired = outputArguments[0].GetValue<bool>(false);

                // Only a required update is traced; a false result leaves no trace entry.
                if (state.UpdateRequired && TraceClient.IncludeInfo)
                {
                    TraceClient.Info($"CertificateDirectoryClient.OnGetCertificateStatusCallComplete UpdateRequired = {state.UpdateRequired}");
                }

                state.OperationCompleted();
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }
        #endregion

        #region Task interfaces

        /// <summary>
        /// Finds the applications that match the specified URL..
        /// </summary>
        /// <param name="applicationUri">The application URI.</param>
        /// <returns>The application record.</returns>
        public Task<ApplicationRecordDataType[]> FindApplicationsAsync(string applicationUri)
        {
            // The Task wrappers pass null as the async state, since the Task itself carries the
            // result.
            return Task.Factory.FromAsync(BeginFindApplications, EndFindApplications, applicationUri, null);
        }

        /// <summary>
        /// Gets the application record.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <returns>The application record.</returns>
        public Task<ApplicationRecordDataType> GetApplicationAsync(NodeId applicationId)
        {
            return Task.Factory.FromAsync(BeginGetApplication, EndGetApplication, applicationId, null);

        }

        /// <summary>
        /// Registers the application.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <returns>The new application id.</returns>
        public Task<NodeId> RegisterApplicationAsync(ApplicationRecordDataType application)
        {
            return Task.Factory.FromAsync(BeginRegisterApplication, EndRegisterApplication, application, null);
        }

        /// <summary>
        /// Updates the application record.
        /// </summary>
        /// <param name="application">The application record.</param>
        public Task UpdateApplicationAsync(ApplicationRecordDataType application)
        {
            return Task.Factory.FromAsync(BeginUpdateApplication, EndUpdateApplication, application, null);
        }

        /// <summary>
        /// Unregisters the application.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        public Task UnregisterApplicationAsync(NodeId applicationId)
        {
            return Task.Factory.FromAsync(BeginUnregisterApplication, EndUnregisterApplication, applicationId, null);
        }

        /// <summary>
        /// Starts a signing operation that returns the signed certificate.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="certificateGroupId">The certificate group id.</param>
        /// <param name="certificateTypeId">The certificate type id.</param>
        /// <param name="certificateRequest">The DER encoded PKCS#10 certificate request.</param>
        /// <returns>The request id.</returns>
        public Task<NodeId> StartSigningRequestAsync(
            NodeId applicationId,
            NodeId certificateGroupId,
            NodeId certificateTypeId,
            byte[] certificateRequest)
        {
            // TaskFactory.FromAsync takes at most three Begin arguments, so the four-argument
            // Begin is wrapped in a lambda that captures them.
            return Task.Factory.FromAsync((AsyncCallback c, object o) => BeginStartSigningRequest(
                  applicationId,
                  certificateGroupId,
                  certificateTypeId,
                  certificateRequest,
                  c,
                  o), EndStartSigningRequest, null);
        }

        /// <summary>
        /// Starts a new key pair operation that returns the new certificate.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="certificateGroupId">The certificate group id.</param>
        /// <param name="certificateTypeId">The certificate type id.</param>
        /// <returns>The request id.</returns>
        public Task<NodeId> StartNewKeyPairRequestAsync(
            NodeId applicationId,
            NodeId certificateGroupId,
            NodeId certificateTypeId)
        {
            // Delegates with the same defaults as the synchronous short overload: no subject, no
            // domain names, "PFX" and no password.
            return StartNewKeyPairRequestAsync(
                applicationId,
                certificateGroupId,
                certificateTypeId,
                null,
                null,
                "PFX",
                null);
        }

        /// <summary>
        /// Starts a new key pair operation that returns the new certificate.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="certificateGroupId">The certificate group id.</param>
        /// <param name="certificateTypeId">The certificate type id.</param>
        /// <param name="subjectName">The certificate subject name.</param>
        /// <param name="domainNames">The certificate domain names.</param>
        /// <param name="privateKeyFormat">The format for the private key.</param>
        /// <param name="privateKeyPassword">The password to use when encrypting the private key.</param>
        /// <returns>The request id.</returns>
        public Task<NodeId> StartNewKeyPairRequestAsync(
            NodeId applicationId,
            NodeId certificateGroupId,
            NodeId certificateTypeId,
            string subjectName,
            IList<string> domainNames,
            string privateKeyFormat,
            string privateKeyPassword)
        {
            // The seven-argument Begin is wrapped in a lambda for the same reason as
            // StartSigningRequestAsync.
            return Task.Factory.FromAsync((AsyncCallback c, object o) => BeginStartNewKeyPairRequest(
                applicationId,
                certificateGroupId,
                certificateTypeId,
                subjectName,
                domainNames,
                privateKeyFormat,
                privateKeyPassword,
                c,
                o), EndStartNewKeyPairRequest, null);
        }

        /// <summary>
        /// Checks if a pending certificate request is complete and returns the certificate.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="requestId">The request id.</param>
        /// <param name="pollingInterval">The polling interval.</param>
        public Task<FinishRequestResult> FinishRequestAsync(
            NodeId applicationId,
            NodeId requestId,
            int pollingInterval)
        {
            // EndFinishRequest has out parameters, which FromAsync cannot return, so the lambda
            // packs all three outputs into a FinishRequestResult.
            return Task.Factory.FromAsync(
                BeginFinishRequest,
                ar =>
                {
                    byte[] privateKey;
                    ICertificate[] issuerCertificates;
                    var cert = EndFinishRequest(ar, out privateKey, out issuerCertificates);
                    return new FinishRequestResult()
                    {
                        Certificate = cert,
                        PrivateKey = privateKey,
                        IssuerCertificates = issuerCertificates
                    };
                },
                applicationId,
                requestId,
                pollingInterval,
                null);
        }

        /// <summary>
        /// Gets the certificate groups that a server supports.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <returns>A list of certificate group node ids.</returns>
        public Task<List<NodeId>> GetCertificateGroupsAsync(NodeId applicationId)
        {
            return Task.Factory.FromAsync(BeginGetCertificateGroups, EndGetCertificateGroups, applicationId, null);
        }

        /// <summary>
        /// Gets the trust list id for an application.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="certificateGroupId">The certificate group id.</param>
        /// <returns>A node id for a TrustList object.</returns>
        public Task<NodeId> GetTrustListIdAsync(
            NodeId applicationId,
            NodeId certificateGroupId)
        {
            // The two ids are passed through FromAsync's two-argument overload.
            return Task.Factory.FromAsync(BeginGetTrustListId, EndGetTrustListId, applicationId, certificateGroupId, null);
        }

        /// <summary>
        /// Gets the trust list for an application.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="certificateGroupId">The certificate group id.</param>
        /// <param name="masks">The set of data to return from the trustlist.</param>
        /// <returns>The trust list contents.</returns>
        public Task<TrustListDataType> GetTrustListAsync(
            NodeId applicationId,
            NodeId certificateGroupId,
            TrustListMasks masks)
        {
            return Task.Factory.FromAsync(BeginGetTrustList, EndGetTrustList, applicationId, certificateGroupId, masks, null);
        }

        /// <summary>
        /// Gets the current status of a certificate.
        /// </summary>
        /// <param name="applicationId">The application id.</param>
        /// <param name="certificateGroupId">The certificate group id.</param>
        /// <param name="certificateTypeId">The certificate type id.</param>
        /// <returns>True if the server needs a certificate update</returns>
        public Task<bool> GetCertificateStatusAsync(NodeId applicationId, NodeId certificateGroupId, NodeId certificateTypeId)
        {
            // Three arguments is the most FromAsync accepts directly, so no lambda is needed here.
            return Task.Factory.FromAsync(BeginGetCertificateStatus, EndGetCertificateStatus, applicationId, certificateGroupId, certificateTypeId, null);
        }
        #endregion

        #region Private Classes
        /// <summary>
        /// Keeps track of the state of an asynchronous request.
        /// </summary>
        private class FindApplicationsAsyncState : AsyncResultBase
        {
            /// <summary>
            /// Each state class is both the IAsyncResult returned to the caller and the AsyncState
            /// of every inner callback. Results are written to its fields before
            /// OperationCompleted.
            /// </summary>
            public FindApplicationsAsyncState(AsyncCallback callback, object callbackData, int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }

            /// <summary>
            /// The session the operation started on. Callbacks compare it with the client's current
            /// Session to detect a replaced or closed session.
            /// </summary>
            public Session Session;
            public string ApplicationUri;
            public ApplicationRecordDataType[] Records;
        }

        /// <summary>
        /// Keeps track of the state of an asynchronous request.
        /// </summary>
        private class GetApplicationAsyncState : AsyncResultBase
        {
            public GetApplicationAsyncState(AsyncCallback callback, object callbackData, int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }

            public Session Session;
            public NodeId ApplicationId;
            public ApplicationRecordDataType Application;
        }
        /// <summary>
        /// Keeps track of the state of an asynchronous request.
        /// </summary>
        private class RegisterApplicationAsyncState : AsyncResultBase
        {
            public RegisterApplicationAsyncState(AsyncCallback callback, object callbackData, int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }

            public Session Session;
            public ApplicationRecordDataType Application;
            public NodeId ApplicationId;
        }

        /// <summary>
        /// Keeps track of the state of an asynchronous request.
        /// </summary>
        private class UpdateApplicationAsyncState : AsyncResultBase
        {
            public UpdateApplicationAsyncState(AsyncCallback callback, object callbackData, int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }

            public Session Session;
            public ApplicationRecordDataType Application;
        }

        /// <summary>
        /// Keeps track of the state of an asynchronous request.
        /// </summary>
        private class UnregisterApplicationAsyncState : AsyncResultBase
        {
            public UnregisterApplicationAsyncState(AsyncCallback callback, object callbackData, int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }

            public Session Session;
            public NodeId ApplicationId;
        }

        /// <summary>
        /// Keeps track of the state of an asynchronous request.
        /// </summary>
        private class FinishRequestAsyncState : AsyncResultBase
        {
            /// <summary>
            /// Shared by StartSigningRequest, StartNewKeyPairRequest and FinishRequest. Each fills
            /// only the fields it sends; RequestId is the output of the first two and the input of
            /// the last.
            /// </summary>
            public FinishRequestAsyncState(AsyncCallback callback, object callbackData, int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }

            /// <summary>
            /// Disposing the state also disposes any pending poll timer, so that timer cannot fire
            /// OnFinishRequest afterwards.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    if (Timer != null)
                    {
                        Timer.Dispose();
                        Timer = null;
                    }
                }

                base.Dispose(disposing);
            }

            public Session Session;
            /// <summary>
            /// The one-shot poll timer, or null when no poll is pending.
            /// </summary>
            public Timer Timer;
            public NodeId ApplicationId;
            public NodeId CertificateGroup;
            public NodeId CertificateType;
            public string SubjectName;
            public IList<string> DomainNames;
            public string PrivateKeyFormat;
            public string PrivateKeyPassword;
            public byte[] CertificateRequest;
            /// <summary>
            /// In seconds. Negative disables polling and 0 means one second.
            /// </summary>
            public int PollingInterval;
            public NodeId RequestId;
            public byte[] Certificate;
            public byte[] PrivateKey;
            public byte[][] IssuerCertificates;
        }

        /// <summary>
        /// Keeps track of the state of an asynchronous request.
        /// </summary>
        private class GetCertificateGroupsAsyncState : AsyncResultBase
        {
            public GetCertificateGroupsAsyncState(AsyncCallback callback, object callbackData, int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }

            public Session Session;
            public NodeId ApplicationId;
            public List<NodeId> CertificateGroupIds;
        }

        /// <summary>
        /// Keeps track of the state of an asynchronous request.
        /// </summary>
        private class GetTrustListAsyncState : AsyncResultBase
        {
            public GetTrustListAsyncState(AsyncCallback callback, object callbackData, int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }

            public Session Session;
            public NodeId ApplicationId;
            public NodeId CertificateGroupId;
            public TrustListMasks Masks;
            public NodeId TrustListId;
            /// <summary>
            /// True only for GetTrustListId. The call completion then stops once TrustListId is
            /// set.
            /// </summary>
            public bool OnlyReturnId;
            /// <summary>
            /// Created only when the content is read, and used again in OnTrustListReadComplete.
            /// </summary>
            public TrustListManagement InnerManager;
            public TrustListDataType TrustList;
        }

        /// <summary>
        /// Keeps track of the state of an asynchronous request.
        /// </summary>
        private class GetCertificateStatusAsyncState : AsyncResultBase
        {
            public GetCertificateStatusAsyncState(AsyncCallback callback, object callbackData, int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }

            public Session Session;
            public NodeId ApplicationId;
            public NodeId CertificateGroupId;
            public NodeId CertificateTypeId;
            public bool UpdateRequired;
        }
        #endregion
    }
}
