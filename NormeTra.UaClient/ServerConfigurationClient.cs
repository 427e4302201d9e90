using System;
using System.Collections.Generic;
using NormeTra.UaBase;
using NormeTra.UaGds;

namespace NormeTra.UaClient
{
	   #region Public Classes
    /// <summary>
    /// A client for the services defined in the GlobalDiscovery services.
    /// </summary>
    [Obsolete]
    public class ServerConfigurationClient : SessionMethodHelper
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ServerConfigurationClient"/> class.
        /// </summary>
        /// <param name="application">The application.</param>
        public ServerConfigurationClient(ApplicationInstanceBase application)
        :
            base(application)
        {}

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerConfigurationClient"/> class.
        /// </summary>
        /// <param name="session">The session.</param>
        public ServerConfigurationClient(Session session)
        :
            base(session)
        {}
        #endregion

        #region Public Properties
        /// <summary>
        /// The Endpoint on which the component is exposed.
        /// </summary>
        public EndpointDescription Endpoint
        {
            get
            {
                // Without a session there is no endpoint, so callers get null here.
                if (Session != null)
                {
                    return Session.EndpointDescription;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the server application record.
        /// </summary>
        public ApplicationRecordDataType ApplicationRecord { get; private set; }

        /// <summary>
        /// Gets the supported private key formats.
        /// </summary>
        /// <value>
        /// The supported private key formats.
        /// </value>
        public IList<string> SupportedPrivateKeyFormats { get; private set;}
        #endregion

        #region Public ReadServerInfo Methods
        /// <summary>
        /// Synchronously 
        /// </summary>
        public ApplicationRecordDataType ReadServerInfo()
        {
            // This blocks until the read completes or faults. The record returned is also the one
            // stored in ApplicationRecord.
            IAsyncResult result = BeginReadServerInfo(null, null);
            return EndReadServerInfo(result);
        }

        /// <summary>
        /// Asynchronously 
        /// </summary>
        public IAsyncResult BeginReadServerInfo(
            AsyncCallback callback,
            object callbackData)
        {
            // create the async state.
            ReadServerInfoAsyncState state = new ReadServerInfoAsyncState(callback, callbackData, DefaultTimeout);
			state.Session = Session;
                        state.ValuesToRead = new List<ReadValueId>();
            // The order of the two reads fixes the result indexes used on completion: index 0
            // holds server capabilities and index 1 holds supported private key formats.
            // Reordering or inserting entries here means changing those indexes too.
            state.ValuesToRead.Add(new ReadValueId(){NodeId = VariableIds.ServerConfiguration_ServerCapabilities, AttributeId = Attributes.Value});
						state.ValuesToRead.Add(new ReadValueId(){NodeId = VariableIds.ServerConfiguration_SupportedPrivateKeyFormats, AttributeId = Attributes.Value});            // server will not be connected if endpoint override is used to connect to local discovery server.
            if (!IsConnected)
            {
                BeginConnect(OnReadServerInfoConnectComplete, state);
                // The session is captured again after BeginConnect, so state.Session is the
                // session this connect produced. The completion handlers compare it with the
                // current Session, and a mismatch faults the operation with BadOperationAbandoned.
                state.Session = Session;
                return state;
            }

            // begin call.
            try
            {
            ServiceClient.BeginRead(
                state.Session,
                state.ValuesToRead,
                0,
                OnReadServerInfoReadComplete,
                state);

           
            }
            catch (Exception exception)
            {
                // Errors thrown while starting the read are kept in the state instead of escaping.
                // EndReadServerInfo is where the caller meets them.
                state.Fault(exception);
            }

            // return the response.
            return state;
        }

        /// <summary>
        /// Completes the call to 
        /// </summary>
        public ApplicationRecordDataType EndReadServerInfo(IAsyncResult result)
        {
            // interpret the async state object.
            ReadServerInfoAsyncState state = result as ReadServerInfoAsyncState;

            // validate execution state.
            if (!(result is ReadServerInfoAsyncState))
            {
                // Any result not produced by BeginReadServerInfo raises this exception, whether it
                // is null or an object of another type.
                throw new ArgumentNullException("result");
            }

            // wait for completion.
            AsyncResultBase.WaitForComplete(state);


            // return output parameters.
            return state.Record;
        }

        /// <summary>
        /// Called when start connect completes.
        /// </summary>
        private void OnReadServerInfoConnectComplete(IAsyncResult result)
        {
            // get execution state.
            ReadServerInfoAsyncState state = (ReadServerInfoAsyncState)result.AsyncState;

            try
            {
                // This finishes the connect that BeginReadServerInfo started. A failure lands in
                // the catch and faults the operation.
                state.Session.EndConnect(result);

                // check if the call was cancelled.
                if (state.Session != Session)
                {
                    // A different Session means a disconnect or another connect replaced the
                    // session while this one was opening, so the operation is abandoned instead of
                    // being sent on a stale session.
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }  
            
                            ServiceClient.BeginRead(
                state.Session,
                state.ValuesToRead,
                0,
                OnReadServerInfoReadComplete,
                state);

            }
            catch (Exception exception)
            {
                state.Fault(exception);
            }
        }
        
        /// <summary>
        /// Called to finish the read server info operation.
        /// </summary>
        private void OnReadServerInfoReadComplete(IAsyncResult result)
        {
            // get the execution state.
            ReadServerInfoAsyncState state = (ReadServerInfoAsyncState)result.AsyncState;

            try
            {
                // complete the operation.
                List<DataValue> results = ServiceClient.EndRead(state.Session, result);

                // check if the call was cancelled.
                if (state.Session != Session)
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check that an array of results was returned.
                if (results == null || results.Count < 2)
                {
                    // Both values must come back. One result or none faults with
                    // BadUnknownResponse, and no partial record is built.
                    state.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }

                // check results
                foreach (DataValue value in results)
                {
                    // A single bad status faults the whole operation, even when the other value
                    // was read successfully. In that case neither ApplicationRecord nor
                    // SupportedPrivateKeyFormats is changed.
                    if (value.StatusCode.IsBad())
                    {
                        state.Fault(value.StatusCode);
                        return;
                    }
                }

                // ApplicationRecord is replaced with the new record before it is filled in. If a
                // later step throws, the property keeps this incomplete record while the operation
                // faults.
                ApplicationRecordDataType record = ApplicationRecord = new ApplicationRecordDataType();

                // The application fields come from the server description in the endpoint, not
                // from the read results. With no endpoint description, the record carries only the
                // capabilities.
                if (Session.EndpointDescription != null)
                {
                    record.ApplicationUri = Session.EndpointDescription.Server.ApplicationUri;
                    record.ApplicationType = Session.EndpointDescription.Server.ApplicationType;
                    record.ApplicationNames.Add(Session.EndpointDescription.Server.ApplicationName);
                    record.ProductUri = Session.EndpointDescription.Server.ProductUri;
                    record.DiscoveryUrls.AddRange(Session.EndpointDescription.Server.DiscoveryUrls);
                }

                                // Null covers a missing value and one that is not a string array.
                                // In that case ServerCapabilities is left null, not empty.
                                string[] serverCapabilities = results[0].GetValue<string[]>(null);

                record.ServerCapabilities = serverCapabilities != null ? new StringCollection(serverCapabilities) : null;

                                // update the supported private key formats.
				SupportedPrivateKeyFormats = results[1].GetValue<string[]>(null);

                // save results.
                state.Record = ApplicationRecord = record;

                // signal completion.
                state.OperationCompleted();
            }
            catch (Exception exception)
            {
                state.Fault(exception);
            }
        }

        /// <summary>
        /// Used to store the arguments and results from the asynchronous operation.
        /// </summary>
        private class ReadServerInfoAsyncState : AsyncResultBase
        {
            #region Constructors
            /// <summary>
            /// Initializes the object with the specified callback.
            /// </summary>
            public ReadServerInfoAsyncState(
                AsyncCallback callback,
                object callbackData,
                int timeout)
            :
                base(
                    callback,
                    callbackData,
                    timeout)
            {}
            #endregion

            #region Public Members
            /// <summary>
            /// This is the session in use when the operation started. Every completion handler
            /// compares it with the current Session.
            /// </summary>
            public Session Session;
            public List<ReadValueId> ValuesToRead;
            public ApplicationRecordDataType Record;
            #endregion
        }
        #endregion
	   #region UpdateCertificate
        /// <summary>
        /// Synchronously 
        /// </summary>
        public bool UpdateCertificate(
        	NodeId certificateGroupId,
        	NodeId certificateTypeId,
        	ICertificate certificate,
        	ICertificate[] issuerCertificates,
        	string privateKeyFormat,
        	byte[] privateKey)
        {
			// This blocks until the call ends. It returns whether the server reported that
			// ApplyChanges is required.
			IAsyncResult async = BeginUpdateCertificate(
				certificateGroupId,
				certificateTypeId,
				certificate,
				issuerCertificates,
				privateKeyFormat,
				privateKey,
				null,
				null);

			// wait until async request completes.
			return EndUpdateCertificate(async);
        }
        
        /// <summary>
        /// Asynchronously 
        /// </summary>
        public IAsyncResult BeginUpdateCertificate(
        	NodeId certificateGroupId,
        	NodeId certificateTypeId,
        	ICertificate certificate,
        	ICertificate[] issuerCertificates,
        	string privateKeyFormat,
        	byte[] privateKey,
            AsyncCallback callback,
            object callbackData)
        {
            // The certificate is required. Every other argument may be null and is passed to the
            // server unchanged.
            if (certificate == null) throw new ArgumentNullException("certificate");
            List<byte[]> issuers = new List<byte[]>();

            // Both a null array and null entries inside it are skipped, so the server only
            // receives issuer certificates that are present.
            if (issuerCertificates != null && issuerCertificates.Length > 0)
            {
                foreach (ICertificate issuerCertificate in issuerCertificates)
                {
                    if (issuerCertificate != null)
                    {
                        issuers.Add(issuerCertificate.GetRawData(false));
                    }
                }
            }

            // create the async state.
            UpdateCertificateAsyncState state = new UpdateCertificateAsyncState(callback, callbackData, DefaultTimeout);
			// When not connected, this value is replaced after BeginConnect by the session the
			// connect creates.
			state.Session = Session;
			state.CertificateGroup = certificateGroupId;
			state.CertificateType = certificateTypeId;
			state.Certificate = certificate.GetRawData(false);
			state.IssuerCertificates = issuers;
			state.PrivateKeyFormat = privateKeyFormat;
			state.PrivateKey = privateKey;
            // server will not be connected if endpoint override is used to connect to local discovery server.
            if (!IsConnected)
            {
                BeginConnect(OnUpdateCertificateConnectComplete, state);
                // The session is captured after BeginConnect so the connect and call handlers
                // check against the session this connect opened.
                state.Session = Session;
                return state;
            }

            // begin call.
            try
            {
				// The argument order must match the UpdateCertificate method's inputs: group,
				// type, certificate, issuers, key format, key. The same list is built after a
				// connect, and both copies must stay in step.
				List<Variant> inputArguments = new List<Variant>();
				inputArguments.Add(state.CertificateGroup);
				inputArguments.Add(state.CertificateType);
				inputArguments.Add(state.Certificate);
				// An empty issuer list is sent as an empty array, never null.
				inputArguments.Add(state.IssuerCertificates.ToArray());
				inputArguments.Add(state.PrivateKeyFormat);
				inputArguments.Add(state.PrivateKey);
				
                ServiceClient.BeginCall(
                	state.Session,
                    ObjectIds.ServerConfiguration,
                    MethodIds.ServerConfiguration_UpdateCertificate,
                    inputArguments,
                    null,
                    OnUpdateCertificateCallComplete,
                    state);
                }
            catch (Exception exception)
            {
                // Errors thrown while starting the call are kept in the state instead of escaping.
                // EndUpdateCertificate is where the caller meets them.
                state.Fault(exception);
            }

            // return the response.
            return state;
        }

        /// <summary>
        /// Completes the call to 
        /// </summary>
        public bool EndUpdateCertificate(IAsyncResult result)
        {
            // interpret the async state object.
            UpdateCertificateAsyncState state = result as UpdateCertificateAsyncState;

            // validate execution state.
            if (!(result is UpdateCertificateAsyncState))
            {
                // This rejects null and any IAsyncResult not produced by BeginUpdateCertificate.
                throw new ArgumentNullException("result");
            }

            // wait for completion.
            AsyncResultBase.WaitForComplete(state);


			// return output parameters.
			return state.ApplyChangesRequired;
        }

        /// <summary>
        /// Called when start connect completes.
        /// </summary>
        private void OnUpdateCertificateConnectComplete(IAsyncResult result)
        {
            // get execution state.
            UpdateCertificateAsyncState state = (UpdateCertificateAsyncState)result.AsyncState;

            try
            {
                state.Session.EndConnect(result);

                // check if the call was cancelled.
                if (state.Session != Session)
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }  
            
                            // begin call.
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(state.CertificateGroup);
                inputArguments.Add(state.CertificateType);
                inputArguments.Add(state.Certificate);
                inputArguments.Add(state.IssuerCertificates.ToArray());
                inputArguments.Add(state.PrivateKeyFormat);
                inputArguments.Add(state.PrivateKey);
                
                ServiceClient.BeginCall(
                    state.Session,
                    ObjectIds.ServerConfiguration,
                    MethodIds.ServerConfiguration_UpdateCertificate,
                    inputArguments,
                    null,
                    OnUpdateCertificateCallComplete,
                    state);

            }
            catch (Exception exception)
            {
                state.Fault(exception);
            }
        }
        
        /// <summary>
        /// Called to finish the  operation.
        /// </summary>
        private void OnUpdateCertificateCallComplete(IAsyncResult result)
        {
            // get the execution state.
            UpdateCertificateAsyncState state = (UpdateCertificateAsyncState)result.AsyncState;

            try
            {
                // complete the operation.
                List<StatusCode> diagnosticInfos = null;
                List<Variant> outputArguments = null;

                StatusCode error = ServiceClient.EndCall(
                    state.Session,
                    result,
                    out diagnosticInfos,
                    out outputArguments);

                // check if the call was cancelled.
                if (state.Session != Session)
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // handle top level error.
                if (error.IsBad())
                {
                    state.Fault(error);
                    return;
                }

                // check that enough values were returned.
                if (outputArguments == null || outputArguments.Count < 1)
                {
                    // The call succeeded but returned no outputs. The operation fails with
                    // BadUnknownResponse because it has no result to report.
                    state.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }

				// update output arguments.
				state.ApplyChangesRequired = outputArguments[0].GetValue<bool>(false);
				

                // signal completion.
                state.OperationCompleted();
            }
            catch (Exception exception)
            {
                state.Fault(exception);
            }
        }
        
        /// <summary>
        /// Used to store the arguments and results from the asynchronous operation.
        /// </summary>
        private class UpdateCertificateAsyncState : AsyncResultBase
        {
            #region Constructors
            /// <summary>
            /// Initializes the object with the specified callback.
            /// </summary>
            public UpdateCertificateAsyncState(
                AsyncCallback callback,
                object callbackData,
                int timeout)
            :
                base(
                    callback,
                    callbackData,
                    timeout)
            {}
            #endregion

            #region Public Members
            /// <summary>
            /// This is the session in use when the operation started. The connect and call handlers
            /// compare it with the current Session.
            /// </summary>
            public Session Session;
            public NodeId CertificateGroup;
            public NodeId CertificateType;
            public byte[] Certificate;
            public List<byte[]> IssuerCertificates;
            public string PrivateKeyFormat;
            public byte[] PrivateKey;
            /// <summary>
            /// Holds false until the call completes with at least one output argument.
            /// </summary>
            public bool ApplyChangesRequired;
            #endregion
        }
        #endregion

        #region ApplyChanges
        /// <summary>
        /// Synchronously 
        /// </summary>
        public void ApplyChanges()
        {
			// This blocks until the call ends and then leaves the client disconnected, because
			// EndApplyChanges always disconnects.
			IAsyncResult async = BeginApplyChanges(null, null);
			EndApplyChanges(async);  
        }
        
        /// <summary>
        /// Asynchronously 
        /// </summary>
        public IAsyncResult BeginApplyChanges(
            AsyncCallback callback,
            object callbackData)
        {
            // create the async state.
            ApplyChangesAsyncState state = new ApplyChangesAsyncState(callback, callbackData, DefaultTimeout);
			state.Session = Session;
            // server will not be connected if endpoint override is used to connect to local discovery server.
            if (!IsConnected)
            {
                BeginConnect(OnApplyChangesConnectComplete, state);
                // The session is captured after BeginConnect so the completion handlers can detect
                // a replaced session.
                state.Session = Session;
                return state;
            }

            // begin call.
            try
            {
				// ApplyChanges takes no input arguments, so an empty list is sent rather than
				// null.
				List<Variant> inputArguments = new List<Variant>();
				
                ServiceClient.BeginCall(
                	state.Session,
                    ObjectIds.ServerConfiguration,
                    MethodIds.ServerConfiguration_ApplyChanges,
                    inputArguments,
                    null,
                    OnApplyChangesCallComplete,
                    state);
                }
            catch (Exception exception)
            {
                state.Fault(exception);
            }

            // return the response.
            return state;
        }

        /// <summary>
        /// Completes the call to 
        /// </summary>
        public void EndApplyChanges(IAsyncResult result)
        {
            // interpret the async state object.
            ApplyChangesAsyncState state = result as ApplyChangesAsyncState;

            // validate execution state.
            if (!(result is ApplyChangesAsyncState))
            {
                // This rejects null and any IAsyncResult not produced by BeginApplyChanges.
                throw new ArgumentNullException("result");
            }

            // wait for completion.
            AsyncResultBase.WaitForComplete(state);


			// Disconnect runs once the wait returns, so a finished ApplyChanges always leaves this
			// client without a connection. The next operation goes through the IsConnected check
			// and reconnects with BeginConnect.
			Disconnect();
        }

        /// <summary>
        /// Called when start connect completes.
        /// </summary>
        private void OnApplyChangesConnectComplete(IAsyncResult result)
        {
            // get execution state.
            ApplyChangesAsyncState state = (ApplyChangesAsyncState)result.AsyncState;

            try
            {
                // This finishes the connect started in BeginApplyChanges. Any failure faults the
                // operation through the catch.
                state.Session.EndConnect(result);

                // check if the call was cancelled.
                if (state.Session != Session)
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }  
            
                            // begin call.
                List<Variant> inputArguments = new List<Variant>();
                
                ServiceClient.BeginCall(
                    state.Session,
                    ObjectIds.ServerConfiguration,
                    MethodIds.ServerConfiguration_ApplyChanges,
                    inputArguments,
                    null,
                    OnApplyChangesCallComplete,
                    state);

            }
            catch (Exception exception)
            {
                state.Fault(exception);
            }
        }
        
        /// <summary>
        /// Called to finish the  operation.
        /// </summary>
        private void OnApplyChangesCallComplete(IAsyncResult result)
        {
            // get the execution state.
            ApplyChangesAsyncState state = (ApplyChangesAsyncState)result.AsyncState;

            try
            {
                // complete the operation.
                List<StatusCode> diagnosticInfos = null;
                List<Variant> outputArguments = null;

                StatusCode error = ServiceClient.EndCall(
                    state.Session,
                    result,
                    out diagnosticInfos,
                    out outputArguments);

                // check if the call was cancelled.
                if (state.Session != Session)
                {
                    // A replaced session marks the operation as abandoned, even when the server
                    // call itself succeeded.
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // handle top level error.
                if (error.IsBad())
                {
                    state.Fault(error);
                    return;
                }

                
                // signal completion.
                state.OperationCompleted();
            }
            catch (Exception exception)
            {
                state.Fault(exception);
            }
        }
        
        /// <summary>
        /// Used to store the arguments and results from the asynchronous operation.
        /// </summary>
        private class ApplyChangesAsyncState : AsyncResultBase
        {
            #region Constructors
            /// <summary>
            /// Initializes the object with the specified callback.
            /// </summary>
            public ApplyChangesAsyncState(
                AsyncCallback callback,
                object callbackData,
                int timeout)
            :
                base(
                    callback,
                    callbackData,
                    timeout)
            {}
            #endregion

            #region Public Members
            /// <summary>
            /// This is the session in use when the operation started. It is the only state
            /// ApplyChanges needs, since the call has no inputs or outputs.
            /// </summary>
            public Session Session;
            #endregion
        }
        #endregion

        #region CreateSigningRequest
        /// <summary>
        /// Synchronously 
        /// </summary>
        public byte[] CreateSigningRequest(
        	NodeId certificateGroupId,
        	NodeId certificateTypeId,
        	string subjectName,
        	bool regeneratePrivateKey,
        	byte[] nonce)
        {
			// This blocks until the call ends and returns the signing request bytes, which may be
			// null.
			IAsyncResult async = BeginCreateSigningRequest(
				certificateGroupId,
				certificateTypeId,
				subjectName,
				regeneratePrivateKey,
				nonce,
				null,
				null);

			// wait until async request completes.
			return EndCreateSigningRequest(async);
        }
        
        /// <summary>
        /// Asynchronously 
        /// </summary>
        public IAsyncResult BeginCreateSigningRequest(
        	NodeId certificateGroupId,
        	NodeId certificateTypeId,
        	string subjectName,
        	bool regeneratePrivateKey,
        	byte[] nonce,
            AsyncCallback callback,
            object callbackData)
        {
            // create the async state.
            CreateSigningRequestAsyncState state = new CreateSigningRequestAsyncState(callback, callbackData, DefaultTimeout);
			state.Session = Session;
			state.CertificateGroup = certificateGroupId;
			state.CertificateType = certificateTypeId;
			state.SubjectName = subjectName;
			state.RegeneratePrivateKey = regeneratePrivateKey;
			state.Nonce = nonce;
            // server will not be connected if endpoint override is used to connect to local discovery server.
            if (!IsConnected)
            {
                BeginConnect(OnCreateSigningRequestConnectComplete, state);
                // The session is captured after BeginConnect so the completion handlers can detect
                // a replaced session.
                state.Session = Session;
                return state;
            }

            // begin call.
            try
            {
				// The argument order must match CreateSigningRequest's inputs: group, type,
				// subject name, regenerate flag, nonce. The copy built after a connect must keep
				// the same order.
				List<Variant> inputArguments = new List<Variant>();
				inputArguments.Add(state.CertificateGroup);
				inputArguments.Add(state.CertificateType);
				inputArguments.Add(state.SubjectName);
				inputArguments.Add(state.RegeneratePrivateKey);
				inputArguments.Add(state.Nonce);
				
                ServiceClient.BeginCall(
                	state.Session,
                    ObjectIds.ServerConfiguration,
                    MethodIds.ServerConfiguration_CreateSigningRequest,
                    inputArguments,
                    null,
                    OnCreateSigningRequestCallComplete,
                    state);
                }
            catch (Exception exception)
            {
                state.Fault(exception);
            }

            // return the response.
            return state;
        }

        /// <summary>
        /// Completes the call to 
        /// </summary>
        public byte[] EndCreateSigningRequest(IAsyncResult result)
        {
            // interpret the async state object.
            CreateSigningRequestAsyncState state = result as CreateSigningRequestAsyncState;

            // validate execution state.
            if (!(result is CreateSigningRequestAsyncState))
            {
                // This rejects null and any IAsyncResult not produced by
                // BeginCreateSigningRequest.
                throw new ArgumentNullException("result");
            }

            // wait for completion.
            AsyncResultBase.WaitForComplete(state);


			// return output parameters.
			return state.CertificateRequest;
        }

        /// <summary>
        /// Called when start connect completes.
        /// </summary>
        private void OnCreateSigningRequestConnectComplete(IAsyncResult result)
        {
            // get execution state.
            CreateSigningRequestAsyncState state = (CreateSigningRequestAsyncState)result.AsyncState;

            try
            {
                state.Session.EndConnect(result);

                // check if the call was cancelled.
                if (state.Session != Session)
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }  
            
                            // begin call.
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(state.CertificateGroup);
                inputArguments.Add(state.CertificateType);
                inputArguments.Add(state.SubjectName);
                inputArguments.Add(state.RegeneratePrivateKey);
                inputArguments.Add(state.Nonce);
                
                ServiceClient.BeginCall(
                    state.Session,
                    ObjectIds.ServerConfiguration,
                    MethodIds.ServerConfiguration_CreateSigningRequest,
                    inputArguments,
                    null,
                    OnCreateSigningRequestCallComplete,
                    state);

            }
            catch (Exception exception)
            {
                state.Fault(exception);
            }
        }
        
        /// <summary>
        /// Called to finish the  operation.
        /// </summary>
        private void OnCreateSigningRequestCallComplete(IAsyncResult result)
        {
            // get the execution state.
            CreateSigningRequestAsyncState state = (CreateSigningRequestAsyncState)result.AsyncState;

            try
            {
                // complete the operation.
                List<StatusCode> diagnosticInfos = null;
                List<Variant> outputArguments = null;

                StatusCode error = ServiceClient.EndCall(
                    state.Session,
                    result,
                    out diagnosticInfos,
                    out outputArguments);

                // check if the call was cancelled.
                if (state.Session != Session)
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // handle top level error.
                if (error.IsBad())
                {
                    state.Fault(error);
                    return;
                }

                // check that enough values were returned.
                if (outputArguments == null || outputArguments.Count < 1)
                {
                    // An empty or missing output list here faults with BadUnexpectedError. Callers
                    // that match on status codes should expect this code from this operation.
                    state.Fault(StatusCodes.BadUnexpectedError);
                    return;
                }

				// update output arguments.
				state.CertificateRequest = outputArguments[0].GetValue<byte[]>(null);
				

                // signal completion.
                state.OperationCompleted();
            }
            catch (Exception exception)
            {
                state.Fault(exception);
            }
        }
        
        /// <summary>
        /// Used to store the arguments and results from the asynchronous operation.
        /// </summary>
        private class CreateSigningRequestAsyncState : AsyncResultBase
        {
            #region Constructors
            /// <summary>
            /// Initializes the object with the specified callback.
            /// </summary>
            public CreateSigningRequestAsyncState(
                AsyncCallback callback,
                object callbackData,
                int timeout)
            :
                base(
                    callback,
                    callbackData,
                    timeout)
            {}
            #endregion

            #region Public Members
            public Session Session;
            public NodeId CertificateGroup;
            public NodeId CertificateType;
            public string SubjectName;
            public bool RegeneratePrivateKey;
            public byte[] Nonce;
            /// <summary>
            /// Stays null unless the call completes with a first output argument that is a byte
            /// string.
            /// </summary>
            public byte[] CertificateRequest;
            #endregion
        }
        #endregion
        #region UpdateTrustList
        /// <summary>
        /// Synchronously 
        /// </summary>
        public bool UpdateTrustList(
        	TrustListDataType trustList)
        {
			// This blocks until the write ends. It returns the flag from the trust list write.
			IAsyncResult async = BeginUpdateTrustList(
				trustList,
				null,
				null);

			// wait until async request completes.
			return EndUpdateTrustList(async);
        }
        
        /// <summary>
        /// Asynchronously 
        /// </summary>
        public IAsyncResult BeginUpdateTrustList(
        	TrustListDataType trustList,
            AsyncCallback callback,
            object callbackData)
        {
            // The trust list is checked before any state is created or any connection starts.
            if (trustList == null) throw new ArgumentNullException("trustList");

            // create the async state.
            UpdateTrustListAsyncState state = new UpdateTrustListAsyncState(callback, callbackData, DefaultTimeout);
			state.Session = Session;
			state.TrustList = trustList;
            // server will not be connected if endpoint override is used to connect to local discovery server.
            if (!IsConnected)
            {
                BeginConnect(OnUpdateTrustListConnectComplete, state);
                // The session is captured after BeginConnect so the connect handler can detect a
                // replaced session before writing.
                state.Session = Session;
                return state;
            }

            // begin call.
            try
            {
				// A new TrustListManagement is made for each operation and kept in the state. That
				// way OnTrustListWriteComplete calls EndWrite on the same instance that began the
				// write.
				state.InnerManager = new TrustListManagement(state.Session);
				// The endpoint URL is copied from this client when the write starts, so later
				// changes to it do not affect this write.
				state.InnerManager.EndpointUrl = EndpointUrl;
				// Only the default application group's trust list is written, whatever group the
				// caller has in mind.
				state.InnerManager.TrustListId = ObjectIds.ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustList;
				state.InnerManager.BeginWrite(
					state.TrustList,			
					0,
					OnTrustListWriteComplete,
					state);
            }
            catch (Exception exception)
            {
                state.Fault(exception);
            }

            // return the response.
            return state;
        }

        /// <summary>
        /// Completes the call to 
        /// </summary>
        public bool EndUpdateTrustList(IAsyncResult result)
        {
            // interpret the async state object.
            UpdateTrustListAsyncState state = result as UpdateTrustListAsyncState;

            // validate execution state.
            if (!(result is UpdateTrustListAsyncState))
            {
                // This rejects null and any IAsyncResult not produced by BeginUpdateTrustList.
                throw new ArgumentNullException("result");
            }

            // wait for completion.
            AsyncResultBase.WaitForComplete(state);


			// return output parameters.
			return state.ApplyChangesRequired;
        }

        /// <summary>
        /// Called when start connect completes.
        /// </summary>
        private void OnUpdateTrustListConnectComplete(IAsyncResult result)
        {
            // get execution state.
            UpdateTrustListAsyncState state = (UpdateTrustListAsyncState)result.AsyncState;

            try
            {
                state.Session.EndConnect(result);

                // check if the call was cancelled.
                if (state.Session != Session)
                {
                    state.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }  
            
								// This repeats the setup in BeginUpdateTrustList, now with the
								// session created by the connect.
								state.InnerManager = new TrustListManagement(state.Session);
				state.InnerManager.EndpointUrl = EndpointUrl;
				state.InnerManager.TrustListId = ObjectIds.ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustList;
				state.InnerManager.BeginWrite(
					state.TrustList,			
					0,
					OnTrustListWriteComplete,
					state);
            }
            catch (Exception exception)
            {
                state.Fault(exception);
            }
        }
        
        /// <summary>
        /// Unlike the other completion handlers, this one makes no Session comparison. A write that
        /// finishes after the session changed still completes normally.
        /// </summary>
        private void OnTrustListWriteComplete(IAsyncResult result)
        {
            UpdateTrustListAsyncState state = (UpdateTrustListAsyncState)result.AsyncState;

            try
            {
				// The value returned by EndWrite becomes the result of EndUpdateTrustList and
				// UpdateTrustList.
				state.ApplyChangesRequired = state.InnerManager.EndWrite(result);
                // signal completion.
                state.OperationCompleted();
            }
            catch (Exception exception)
            {
                state.Fault(exception);
            }
        }
         
        /// <summary>
        /// Used to store the arguments and results from the asynchronous operation.
        /// </summary>
        private class UpdateTrustListAsyncState : AsyncResultBase
        {
            #region Constructors
            /// <summary>
            /// Initializes the object with the specified callback.
            /// </summary>
            public UpdateTrustListAsyncState(
                AsyncCallback callback,
                object callbackData,
                int timeout)
            :
                base(
                    callback,
                    callbackData,
                    timeout)
            {}
            #endregion

            #region Public Members
            /// <summary>
            /// This is the session in use when the operation started. It is also the session handed
            /// to TrustListManagement.
            /// </summary>
            public Session Session;
            public TrustListDataType TrustList; 
            /// <summary>
            /// Set only from EndWrite. It stays false if the write faults.
            /// </summary>
            public bool ApplyChangesRequired;
            /// <summary>
            /// Set only once a connected session exists, either directly in BeginUpdateTrustList or
            /// after the connect completes.
            /// </summary>
            public TrustListManagement InnerManager;
            #endregion
        }
        #endregion
    }
    #endregion
}
