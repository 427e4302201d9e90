#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// Provides helper methods for file objects.
    /// </summary>
    public class FileMethodHelper : SessionMethodHelper
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the file node id.
        /// </summary>
        /// <value>The file node id.</value>
        public NodeId FileNodeId { get; set; }
        
        /// <summary>
        /// Gets or sets the file length node id.
        /// </summary>
        /// <value>The file length node id.</value>
        public NodeId FileLengthNodeId { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        public FileMethodHelper(ApplicationInstanceBase application)
        :
            base(application)
        {
        }   
        
        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        /// <param name="session">The session used to initialize the operation.</param>
        public FileMethodHelper(Session session)
        :
            base(session)
        {
        }   

        #endregion

        #region Public Methods

        #region Open
        /// <summary>
        /// Invokes the Open operation.
        /// </summary>
        /// <param name="mode">fileAccess mode.</param>
        /// <returns>A file handle. 0 if the file could not be opened.</returns>
        public uint Open(FileAccessModes mode)
        {
            // A timeout of 0 makes BeginOpen use DefaultRequestSettings.OperationTimeout.
            IAsyncResult result = BeginOpen(mode, 0, null, null);
            return EndOpen(result);
        }
        
        /// <summary>
        /// Invokes the Open operation.
        /// </summary>
        /// <param name="mode">fileAccess mode.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>A file handle. 0 if the file could not be opened.</returns>
        public uint Open(FileAccessModes mode, int timeout)
        {
            IAsyncResult result = BeginOpen(mode, timeout, null, null);
            return EndOpen(result);
        }

        /// <summary>
        /// Per-call state for Open. Session is the session the operation started on. Deadline is
        /// the absolute UTC time after which no further request is issued.
        /// </summary>
        private class OpenAsyncState : AsyncResultBase
        {
            public OpenAsyncState(AsyncCallback callback, object callbackData, int timeout)
            : base(callback, callbackData, timeout)
            {
            }
            
            /// <summary>
            /// Assigned again after BeginConnect and compared with this.Session at every completion
            /// step.
            /// </summary>
            public Session Session;
            public FileAccessModes Mode;
            public uint FileHandle;
            public DateTime Deadline;
        }

        /// <summary> 
        /// Begins an asynchronous invocation of the Open operation.
        /// </summary>
        /// <param name="mode">fileAccess mode.</param>
        /// <param name="timeout">The timeout.</param>
        /// <param name="callback">The method to call when the operation completes.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>The result which must be passed to the <see cref="EndOpen"/> method.</returns>
        public IAsyncResult BeginOpen(
            FileAccessModes mode, 
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {        
            // check timeout.
            if (timeout <= 0)
            {
                // A timeout of zero or less selects the default, which is why the convenience
                // overloads pass 0.
                timeout = DefaultRequestSettings.OperationTimeout;
            }
            
            // create an async result object to use as user data.
            OpenAsyncState asyncResult = new OpenAsyncState(callback, callbackData, timeout);
            
            asyncResult.Session   = this.Session;
            asyncResult.Mode       = mode;
            // The deadline is absolute so the connect and the call share one timeout, instead of
            // each step getting the full amount.
            asyncResult.Deadline  = DateTime.UtcNow.AddMilliseconds(timeout);
            
            // connect the session.                
            if (!IsConnected)
            {
                BeginConnect(OnOpenConnectComplete, asyncResult);
                // Re-read after BeginConnect so the state holds the session that is current once
                // the connect has started. OnOpenConnectComplete calls EndConnect on this session,
                // then faults with BadOperationAbandoned if this.Session no longer matches it.
                asyncResult.Session = this.Session;
                return asyncResult;
            }          

            // call the service.
            try
            {            
                // construct the arguments to be passed.
                List<Variant> arguments = new List<Variant>();        
                // Cast to byte so the Variant carries a Byte value rather than the enum type.
                arguments.Add((byte)asyncResult.Mode);
                               
                // call the operation
                ServiceClient.BeginCall(
                    asyncResult.Session, 
                    FileNodeId, 
                    MethodIds.FileType_Open, 
                    arguments,
                    GetRequestSettings(asyncResult.Deadline),
                    OnOpenCallComplete,
                    asyncResult);
            }
            catch (Exception e)
            {
                // Failures while starting the call are recorded on the async result. BeginOpen
                // still returns the result, and EndOpen reports the failure.
                asyncResult.Fault(e);
            }
            
            // Returned before the call completes; OnOpenCallComplete finishes it.
            return asyncResult;
        }

        /// <summary> 
        /// Finishes an asynchronous invocation of the Open operation.
        /// </summary>
        /// <param name="result">The result which was returned by the <see cref="BeginOpen"/> method.</param>
        /// <returns>
        /// A file handle. 0 if the file could not be opened.
        /// </returns>
        public uint EndOpen(IAsyncResult result)
        {
            // A null result and one from a different Begin method both fail this cast, and both
            // throw ArgumentNullException.
            OpenAsyncState asyncResult = result as OpenAsyncState;
        
            if (asyncResult == null)
            {
                throw new ArgumentNullException("result");
            }
            
            // Blocks until OnOpenCallComplete or one of the fault paths completes the state.
            AsyncResultBase.WaitForComplete(asyncResult);
            
            // Holds 0 when the first output argument is not a uint, since 0 is the GetValue
            // fallback.
            return asyncResult.FileHandle;
        }

        /// <summary>
        /// Continues an Open that had to connect first. It finishes the connect, then issues the
        /// same Call as BeginOpen.
        /// </summary>
        private void OnOpenConnectComplete(IAsyncResult result)
        {
            // AsyncState is the OpenAsyncState that was passed to BeginConnect.
            OpenAsyncState asyncResult = result.AsyncState as OpenAsyncState;
            
            try
            {
                // complete the connect.
                asyncResult.Session.EndConnect(result);
                
                // The helper's session was replaced while connecting. The call is abandoned so it
                // is not sent on a session the operation did not start with.
                if (asyncResult.Session != this.Session)
                {
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }          

                // construct the arguments to be passed.
                List<Variant> arguments = new List<Variant>();        
                arguments.Add((byte)asyncResult.Mode);
                
                // call the operation
                ServiceClient.BeginCall(
                    asyncResult.Session, 
                    FileNodeId, 
                    MethodIds.FileType_Open, 
                    arguments,
                    GetRequestSettings(asyncResult.Deadline),
                    OnOpenCallComplete,
                    asyncResult);
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
        }

        /// <summary>
        /// Completes an Open. It checks the session, the overall status and the output count, then
        /// stores the handle.
        /// </summary>
        private void OnOpenCallComplete(IAsyncResult result)
        {
            OpenAsyncState asyncResult = result.AsyncState as OpenAsyncState;
            
            try
            {
                List<StatusCode>    operationResults;
                List<Variant> outputArguments;

                // call completed.
                StatusCode error = ServiceClient.EndCall(
                    asyncResult.Session, 
                    result,
                    out operationResults,
                    out outputArguments);

                // Checked after EndCall, which has to run on the captured session. A reply
                // arriving after the helper switched sessions is discarded as abandoned.
                if (asyncResult.Session != this.Session)
                {
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }          
                                
                // check for error.
                if (error.IsBad())
                {
                    // A bad overall status faults the operation; operationResults are not
                    // examined.
                    asyncResult.Fault(error);
                    return;
                }
                
                // check if arguments match what was expected.
                if (outputArguments == null || outputArguments.Count < 1)
                {
                    // At least one output argument is required; any further outputs are ignored.
                    asyncResult.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }
                
                // extract the result arguments.
                asyncResult.FileHandle = outputArguments[0].GetValue<uint>(0u);

                // operation completed.
                asyncResult.OperationCompleted();
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
        }
        
        /// <summary>
        /// Gets the request settings.
        /// </summary>
        /// <param name="deadline">The deadline.</param>
        private RequestSettings GetRequestSettings(System.DateTime deadline)
        {
            // Remaining time is measured from the shared deadline, so time spent connecting or
            // translating comes out of the same budget. Example: a 5000 ms timeout whose connect
            // took 1200 ms leaves about 3800 ms for the call.
            double timeout = (deadline-DateTime.UtcNow).TotalMilliseconds;
            
            if (timeout <= 0)
            {
                // Every caller builds the settings inside a try block, so an expired deadline
                // becomes a Fault on the async result and does not escape to the caller's thread.
                throw new TimeoutException();
            }
            
            RequestSettings settings = new RequestSettings();
            
            // The cast truncates toward zero, so 3799.6 ms remaining becomes 3799.
            settings.OperationTimeout   = (int)timeout;
            // Only the timeout differs from the defaults; diagnostics and batch limits are copied
            // unchanged.
            settings.DiagnosticsMasks     = DefaultRequestSettings.DiagnosticsMasks;
            settings.MaxOperationsPerRequest = DefaultRequestSettings.MaxOperationsPerRequest;

            return settings;
        }
        
        #endregion

        #region Close

        /// <summary>
        /// Per-call state for Close. FileHandle is the handle returned by Open.
        /// </summary>
        private class CloseAsyncState : AsyncResultBase
        {
            public CloseAsyncState(AsyncCallback callback, object callbackData, int timeout)
            : base(callback, callbackData, timeout)
            {
            }
            
            public Session Session;
            public uint FileHandle;
            public DateTime Deadline;
        }
        /// <summary>
        /// Invokes the Close operation.
        /// </summary>
        public void Close(uint fileHandle)
        {
            // A timeout of 0 selects the default in BeginClose.
            IAsyncResult result = BeginClose(fileHandle, 0, null, null);
            EndClose(result);
        }
        
        /// <summary>
        /// Invokes the Close operation.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        public void Close(uint fileHandle, int timeout)
        {
            IAsyncResult result = BeginClose(fileHandle, timeout, null, null);
            EndClose(result);
        }

        /// <summary> 
        /// Begins an asynchronous invocation of the Close operation.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        /// <param name="callback">The method to call when the operation completes.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>The result which must be passed to the <see cref="EndClose"/> method.</returns>
        public IAsyncResult BeginClose(
            uint fileHandle, 
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {        
            // check timeout.
            if (timeout <= 0)
            {
                timeout = DefaultRequestSettings.OperationTimeout;
            }
            
            // create an async result object to use as user data.
            CloseAsyncState asyncResult = new CloseAsyncState(callback, callbackData, timeout);
            
            asyncResult.Session   = this.Session;
            asyncResult.FileHandle   = fileHandle;
            asyncResult.Deadline  = DateTime.UtcNow.AddMilliseconds(timeout);
            
            // connect the session.                
            if (!IsConnected)
            {
                BeginConnect(OnCloseConnectComplete, asyncResult);
                // Re-read for the same reason as in BeginOpen; OnCloseConnectComplete compares it
                // with this.Session.
                asyncResult.Session = this.Session;
                return asyncResult;
            }          

            // call the service.
            try
            {            
                // construct the arguments to be passed.
                List<Variant> arguments = new List<Variant>();        
                // The handle goes out as a uint, the same type Open returned it in.
                arguments.Add(asyncResult.FileHandle);
                               
                // call the operation
                ServiceClient.BeginCall(
                    asyncResult.Session, 
                    FileNodeId, 
                    MethodIds.FileType_Close, 
                    arguments,
                    GetRequestSettings(asyncResult.Deadline),
                    OnCloseCallComplete,
                    asyncResult);
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
            
            return asyncResult;
        }

        /// <summary> 
        /// Finishes an asynchronous invocation of the Close operation.
        /// </summary>
        /// <param name="result">The result which was returned by the <see cref="BeginClose"/> method.</param>
        public void EndClose(IAsyncResult result)
        {
            CloseAsyncState asyncResult = result as CloseAsyncState;
        
            if (asyncResult == null)
            {
                throw new ArgumentNullException("result");
            }
            
            // Close yields no value, so EndClose only waits for completion or failure.
            AsyncResultBase.WaitForComplete(asyncResult);
        }

        /// <summary>
        /// Continues a Close that had to connect first, then issues the Close call.
        /// </summary>
        private void OnCloseConnectComplete(IAsyncResult result)
        {
            CloseAsyncState asyncResult = result.AsyncState as CloseAsyncState;
            
            try
            {
                // complete the connect.
                asyncResult.Session.EndConnect(result);
                
                if (asyncResult.Session != this.Session)
                {
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }          

                // construct the arguments to be passed.
                List<Variant> arguments = new List<Variant>();        
                arguments.Add(asyncResult.FileHandle);
                
                // call the operation
                ServiceClient.BeginCall(
                    asyncResult.Session, 
                    FileNodeId, 
                    MethodIds.FileType_Close, 
                    arguments,
                    GetRequestSettings(asyncResult.Deadline),
                    OnCloseCallComplete,
                    asyncResult);
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
        }

        /// <summary>
        /// Completes a Close. The call has no outputs to check, and the session may be disconnected
        /// afterwards.
        /// </summary>
        private void OnCloseCallComplete(IAsyncResult result)
        {
            CloseAsyncState asyncResult = result.AsyncState as CloseAsyncState;
            
            try
            {
                List<StatusCode>    operationResults;
                List<Variant> outputArguments;

                // call completed.
                StatusCode error = ServiceClient.EndCall(
                    asyncResult.Session, 
                    result,
                    out operationResults,
                    out outputArguments);

                if (asyncResult.Session != this.Session)
                {
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }          
                                
                // check for error.
                if (error.IsBad())
                {
                    asyncResult.Fault(error);
                    return;
                }


                // close the session if required.
                if (MustCloseSession)
                {
                    // Reached only after a good Close status on an unchanged session. A failed
                    // Close leaves the session connected even when MustCloseSession is set.
                    Disconnect();
                }
                
                // operation completed.
                asyncResult.OperationCompleted();
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
        }
        #endregion

        #region GetLength

        /// <summary>
        /// Per-call state for GetLength. Length is -1 when the size cannot be determined; this is a
        /// result, not a fault.
        /// </summary>
        private class GetLengthAsyncState : AsyncResultBase
        {
            public GetLengthAsyncState(AsyncCallback callback, object callbackData, int timeout)
            : base(callback, callbackData, timeout)
            {
            }
            
            public Session Session;
            public Int64 Length;
            public DateTime Deadline;
        }
        /// <summary>
        /// Invokes the GetLength operation.
        /// </summary>
        /// <returns>The length of the file or -1.</returns>
        public Int64 GetLength()
        {
            // 0 selects the default timeout in BeginGetLength.
            return GetLength(0);
        }
        
        /// <summary>
        /// Invokes the GetLength operation.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        /// <returns>The length of the file or -1.</returns>
        public Int64 GetLength(int timeout)
        {
            IAsyncResult result = BeginGetLength(timeout, null, null);
            return EndGetLength(result);
        }

        /// <summary> 
        /// Begins an asynchronous invocation of the GetLength operation.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        /// <param name="callback">The method to call when the operation completes.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>The result which must be passed to the <see cref="EndGetLength"/> method.</returns>
        public IAsyncResult BeginGetLength(
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {        
            // check timeout.
            if (timeout <= 0)
            {
                timeout = DefaultRequestSettings.OperationTimeout;
            }
            
            // create an async result object to use as user data.
            GetLengthAsyncState asyncResult = new GetLengthAsyncState(callback, callbackData, timeout);
            
            asyncResult.Session   = this.Session;
            asyncResult.Deadline  = DateTime.UtcNow.AddMilliseconds(timeout);
            
            // connect the session.                
            if (!IsConnected)
            {
                BeginConnect(OnGetLengthConnectComplete, asyncResult);
                asyncResult.Session = this.Session;
                return asyncResult;
            }          

            // call the service.
            try
            {            
                // DoGetLength may finish through a translate and then a read, so completion always
                // happens in a callback.
                DoGetLength(asyncResult);
                return asyncResult;
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
            
            return asyncResult;
        }

        /// <summary> 
        /// Finishes an asynchronous invocation of the GetLength operation.
        /// </summary>
        /// <param name="result">The result which was returned by the <see cref="BeginGetLength"/> method.</param>
        /// <returns>
        /// The length of the file or -1.
        /// </returns>
        public Int64 EndGetLength(IAsyncResult result)
        {
            GetLengthAsyncState asyncResult = result as GetLengthAsyncState;
        
            if (asyncResult == null)
            {
                throw new ArgumentNullException("result");
            }
            
            AsyncResultBase.WaitForComplete(asyncResult);
            
            return asyncResult.Length;
        }

        /// <summary>
        /// Starts either the Size translation or the Size read, depending on whether
        /// FileLengthNodeId is known yet. Every caller wraps it in try, so exceptions become
        /// faults.
        /// </summary>
        private void DoGetLength(GetLengthAsyncState ar)
        {        
            // The Size node id is resolved once by TranslateBrowsePath and cached in
            // FileLengthNodeId. Setting FileLengthNodeId beforehand skips the translation. The
            // first call therefore needs two round trips and later calls need one.
            if (NodeId.IsNull(FileLengthNodeId))
            {
                // get the file length node id.
                BrowsePath path = new BrowsePath();
            
                path.StartingNode = FileNodeId;         

                // Looks for a forward HasProperty reference, exact type only, whose target is
                // named Size.
                path.RelativePath.Elements.Add(
                    new RelativePathElement()
                    {
                        ReferenceTypeId = ReferenceTypeIds.HasProperty,
                        IsInverse = false,
                        IncludeSubtypes = false,
                        TargetName = "Size"});
                
                IList<BrowsePath> pathsToTranslate = new List<BrowsePath>();  
                pathsToTranslate.Add(path);

                // begin the translate call.
                ServiceClient.BeginTranslateBrowsePath(
                    this.Session,
                    pathsToTranslate,
                    OnGetLengthTranslateComplete,
                    ar);

                // The read is issued later from OnGetLengthTranslateComplete, once the node id is
                // known.
                return;
            }
            
            // read the file length value.
            ReadValueId nodeToRead = new ReadValueId();
            
            nodeToRead.NodeId      = FileLengthNodeId;
            nodeToRead.AttributeId = Attributes.Value;

            IList<ReadValueId> nodesToRead = new List<ReadValueId>();
            nodesToRead.Add(nodeToRead);
            
            // begin the read.            
            ServiceClient.BeginRead(
                this.Session,
                nodesToRead, 
                0, 
                TimestampsToReturn.Neither,
                GetRequestSettings(ar.Deadline),
                OnGetLengthReadComplete, 
                ar);
        }

        /// <summary>
        /// Continues a GetLength that had to connect first.
        /// </summary>
        private void OnGetLengthConnectComplete(IAsyncResult result)
        {
            GetLengthAsyncState asyncResult = result.AsyncState as GetLengthAsyncState;
            
            try
            {
                // complete the connect.
                asyncResult.Session.EndConnect(result);
                
                if (asyncResult.Session != this.Session)
                {
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }          

                DoGetLength(asyncResult);
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
        }

        /// <summary>
        /// Resolves the Size node id, then starts the read through DoGetLength.
        /// </summary>
        private void OnGetLengthTranslateComplete(IAsyncResult result)
        {
            GetLengthAsyncState asyncResult = result.AsyncState as GetLengthAsyncState;
            
            try
            {
                // complete the translate call.
                IList<BrowsePathResult> results = ServiceClient.EndTranslateBrowsePath(asyncResult.Session, result);

                if (asyncResult.Session != this.Session)
                {
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }          

                // A file object without a Size property yields -1 and a normal completion, not a
                // fault, so callers must check for -1.
                if (results == null 
                    || results.Count == 0 
                    || results[0].StatusCode.IsBad())
                {
                    asyncResult.Length = -1;
                    asyncResult.OperationCompleted();
                    return;
                }

                // A target that is null or absolute cannot be used as a local NodeId for the read.
                // The length is then reported as -1, without a fault.
                if (results[0].Targets == null 
                    || results[0].Targets.Count == 0 
                    || NodeId.IsNull(results[0].Targets[0].TargetId) 
                    || results[0].Targets[0].TargetId.IsAbsolute)
                {
                    asyncResult.Length = -1;
                    asyncResult.OperationCompleted();
                    return;
                }
                
                // Cached on the helper, so later GetLength calls read the node directly. The cast
                // relies on absolute ids having been rejected above.
                FileLengthNodeId = (NodeId)results[0].Targets[0].TargetId;

                // FileLengthNodeId is now set, so this second pass takes the read branch and does
                // not translate again.
                DoGetLength(asyncResult);
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }            
        }

        /// <summary>
        /// Converts the read Size value into the Int64 length.
        /// </summary>
        private void OnGetLengthReadComplete(IAsyncResult result)
        {
            GetLengthAsyncState asyncResult = result.AsyncState as GetLengthAsyncState;
            
            try
            {
                // complete the read.
                IList<DataValue> dataValues = ServiceClient.EndRead(asyncResult.Session, result);
                
                if (asyncResult.Session != this.Session)
                {
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }          

                // A missing value or a bad status gives -1 rather than a fault.
                if (dataValues == null || dataValues.Count == 0 || dataValues[0].StatusCode.IsBad())
                {
                    asyncResult.Length = -1;
                }
                else //set length.
                {
                    // UInt64.MaxValue is the fallback when the value is not a UInt64, so a missing
                    // or differently typed Size value ends up as -1 through the range check below.
                    var length = dataValues[0].GetValue<UInt64>(UInt64.MaxValue);
                    // Int64 cannot hold values above 9223372036854775807. A size of
                    // 9223372036854775808 (2^63) is reported as -1 instead of wrapping to a
                    // negative number in the cast.
                    if (length > Int64.MaxValue)
                    {
                        asyncResult.Length = -1;
                    }
                    else
                    {
                        // Values from 0 to 9223372036854775807 pass through unchanged.
                        asyncResult.Length = (Int64) length;
                    }
                }

                // operation completed.      
                asyncResult.OperationCompleted();              
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
        }
        #endregion

        #region GetPosition

        /// <summary>
        /// Per-call state for GetPosition. Position receives the server's answer.
        /// </summary>
        private class GetPositionAsyncState : AsyncResultBase
        {
            public GetPositionAsyncState(AsyncCallback callback, object callbackData, int timeout)
            : base(callback, callbackData, timeout)
            {
            }
            
            public Session Session;
            public uint FileHandle;
            public UInt64 Position;
            public DateTime Deadline;
        }
        /// <summary>
        /// Invokes the GetPosition operation.
        /// </summary>
        public UInt64 GetPosition(uint fileHandle)
        {
            IAsyncResult result = BeginGetPosition(fileHandle, 0, null, null);
            return EndGetPosition(result);
        }
        
        /// <summary>
        /// Invokes the GetPosition operation.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        public UInt64 GetPosition(uint fileHandle, int timeout)
        {
            IAsyncResult result = BeginGetPosition(fileHandle, timeout, null, null);
            return EndGetPosition(result);
        }

        /// <summary> 
        /// Begins an asynchronous invocation of the GetPosition operation.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        /// <param name="callback">The method to call when the operation completes.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>The result which must be passed to the <see cref="EndGetPosition"/> method.</returns>
        public IAsyncResult BeginGetPosition(
            uint fileHandle, 
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {        
            // check timeout.
            if (timeout <= 0)
            {
                timeout = DefaultRequestSettings.OperationTimeout;
            }
            
            // create an async result object to use as user data.
            GetPositionAsyncState asyncResult = new GetPositionAsyncState(callback, callbackData, timeout);
            
            asyncResult.Session   = this.Session;
            asyncResult.FileHandle   = fileHandle;
            asyncResult.Deadline  = DateTime.UtcNow.AddMilliseconds(timeout);
            
            // connect the session.                
            if (!IsConnected)
            {
                BeginConnect(OnGetPositionConnectComplete, asyncResult);
                asyncResult.Session = this.Session;
                return asyncResult;
            }          

            // call the service.
            try
            {            
                // construct the arguments to be passed.
                List<Variant> arguments = new List<Variant>();        
                arguments.Add(asyncResult.FileHandle);
                               
                // call the operation
                ServiceClient.BeginCall(
                    asyncResult.Session, 
                    FileNodeId, 
                    MethodIds.FileType_GetPosition, 
                    arguments,
                    GetRequestSettings(asyncResult.Deadline),
                    OnGetPositionCallComplete,
                    asyncResult);
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
            
            return asyncResult;
        }

        /// <summary> 
        /// Finishes an asynchronous invocation of the GetPosition operation.
        /// </summary>
        /// <param name="result">The result which was returned by the <see cref="BeginGetPosition"/> method.</param>
        public UInt64 EndGetPosition(IAsyncResult result)
        {
            GetPositionAsyncState asyncResult = result as GetPositionAsyncState;
        
            if (asyncResult == null)
            {
                throw new ArgumentNullException("result");
            }
            
            AsyncResultBase.WaitForComplete(asyncResult);
            
            // 0 when the first output argument is not a UInt64, since 0 is the GetValue fallback.
            return asyncResult.Position;
        }

        private void OnGetPositionConnectComplete(IAsyncResult result)
        {
            GetPositionAsyncState asyncResult = result.AsyncState as GetPositionAsyncState;
            
            try
            {
                // complete the connect.
                asyncResult.Session.EndConnect(result);
                
                if (asyncResult.Session != this.Session)
                {
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }          

                // construct the arguments to be passed.
                List<Variant> arguments = new List<Variant>();        
                arguments.Add(asyncResult.FileHandle);
                
                // call the operation
                ServiceClient.BeginCall(
                    asyncResult.Session, 
                    FileNodeId, 
                    MethodIds.FileType_GetPosition, 
                    arguments,
                    GetRequestSettings(asyncResult.Deadline),
                    OnGetPositionCallComplete,
                    asyncResult);
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
        }

        /// <summary>
        /// Completes a GetPosition and stores the returned position.
        /// </summary>
        private void OnGetPositionCallComplete(IAsyncResult result)
        {
            GetPositionAsyncState asyncResult = result.AsyncState as GetPositionAsyncState;
            
            try
            {
                List<StatusCode>    operationResults;
                List<Variant> outputArguments;

                // call completed.
                StatusCode error = ServiceClient.EndCall(
                    asyncResult.Session, 
                    result,
                    out operationResults,
                    out outputArguments);

                if (asyncResult.Session != this.Session)
                {
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }          
                                
                // check for error.
                if (error.IsBad())
                {
                    asyncResult.Fault(error);
                    return;
                }
                
                // check if arguments match what was expected.
                if (outputArguments == null || outputArguments.Count < 1)
                {
                    asyncResult.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }
                
                // extract the result arguments.
                asyncResult.Position = outputArguments[0].GetValue<UInt64>(0ul);

                // operation completed.
                asyncResult.OperationCompleted();
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
        }
        #endregion

        #region SetPosition

        /// <summary>
        /// Per-call state for SetPosition.
        /// </summary>
        private class SetPositionAsyncState : AsyncResultBase
        {
            public SetPositionAsyncState(AsyncCallback callback, object callbackData, int timeout)
            : base(callback, callbackData, timeout)
            {
            }
            
            public Session Session;
            public uint FileHandle;
            public UInt64 Position;
            public DateTime Deadline;
        }
        /// <summary>
        /// Invokes the SetPosition operation.
        /// </summary>
        public void SetPosition(uint fileHandle, UInt64 position)
        {
            IAsyncResult result = BeginSetPosition(fileHandle, position, 0, null, null);
            EndSetPosition(result);
        }
        
        /// <summary>
        /// Invokes the SetPosition operation.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        public void SetPosition(uint fileHandle, UInt64 position, int timeout)
        {
            IAsyncResult result = BeginSetPosition(fileHandle, position, timeout, null, null);
            EndSetPosition(result);
        }

        /// <summary> 
        /// Begins an asynchronous invocation of the SetPosition operation.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        /// <param name="callback">The method to call when the operation completes.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>The result which must be passed to the <see cref="EndSetPosition"/> method.</returns>
        public IAsyncResult BeginSetPosition(
            uint fileHandle, 
            UInt64 position,
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {        
            // check timeout.
            if (timeout <= 0)
            {
                timeout = DefaultRequestSettings.OperationTimeout;
            }
            
            // create an async result object to use as user data.
            SetPositionAsyncState asyncResult = new SetPositionAsyncState(callback, callbackData, timeout);
            
            asyncResult.Session   = this.Session;
            asyncResult.FileHandle   = fileHandle;
            asyncResult.Position = position;
            asyncResult.Deadline  = DateTime.UtcNow.AddMilliseconds(timeout);
            
            // connect the session.                
            if (!IsConnected)
            {
                BeginConnect(OnSetPositionConnectComplete, asyncResult);
                asyncResult.Session = this.Session;
                return asyncResult;
            }          

            // call the service.
            try
            {            
                // construct the arguments to be passed.
                List<Variant> arguments = new List<Variant>();        
                arguments.Add(asyncResult.FileHandle);
                // The handle comes first, then the position. Method arguments are positional, so
                // this order has to match the method's inputs.
                arguments.Add(asyncResult.Position);
                               
                // call the operation
                ServiceClient.BeginCall(
                    asyncResult.Session, 
                    FileNodeId, 
                    MethodIds.FileType_SetPosition, 
                    arguments,
                    GetRequestSettings(asyncResult.Deadline),
                    OnSetPositionCallComplete,
                    asyncResult);
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
            
            return asyncResult;
        }

        /// <summary> 
        /// Finishes an asynchronous invocation of the SetPosition operation.
        /// </summary>
        /// <param name="result">The result which was returned by the <see cref="BeginSetPosition"/> method.</param>
        public void EndSetPosition(IAsyncResult result)
        {
            SetPositionAsyncState asyncResult = result as SetPositionAsyncState;
        
            if (asyncResult == null)
            {
                throw new ArgumentNullException("result");
            }
            
            AsyncResultBase.WaitForComplete(asyncResult);
        }

        private void OnSetPositionConnectComplete(IAsyncResult result)
        {
            SetPositionAsyncState asyncResult = result.AsyncState as SetPositionAsyncState;
            
            try
            {
                // complete the connect.
                asyncResult.Session.EndConnect(result);
                
                if (asyncResult.Session != this.Session)
                {
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }          

                // construct the arguments to be passed.
                List<Variant> arguments = new List<Variant>();        
                arguments.Add(asyncResult.FileHandle);
                // Same argument order as in BeginSetPosition.
                arguments.Add(asyncResult.Position);
                
                // call the operation
                ServiceClient.BeginCall(
                    asyncResult.Session, 
                    FileNodeId, 
                    MethodIds.FileType_SetPosition, 
                    arguments,
                    GetRequestSettings(asyncResult.Deadline),
                    OnSetPositionCallComplete,
                    asyncResult);
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
        }

        /// <summary>
        /// No outputs are expected; only the overall status decides success.
        /// </summary>
        private void OnSetPositionCallComplete(IAsyncResult result)
        {
            SetPositionAsyncState asyncResult = result.AsyncState as SetPositionAsyncState;
            
            try
            {
                List<StatusCode>    operationResults;
                List<Variant> outputArguments;

                // call completed.
                StatusCode error = ServiceClient.EndCall(
                    asyncResult.Session, 
                    result,
                    out operationResults,
                    out outputArguments);

                if (asyncResult.Session != this.Session)
                {
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }          
                                
                // check for error.
                if (error.IsBad())
                {
                    asyncResult.Fault(error);
                    return;
                }


                // operation completed.
                asyncResult.OperationCompleted();
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
        }
        #endregion

        #region Read

        /// <summary>
        /// Per-call state for Read. BytesToRead is sent as an Int32.
        /// </summary>
        private class ReadAsyncState : AsyncResultBase
        {
            public ReadAsyncState(AsyncCallback callback, object callbackData, int timeout)
            : base(callback, callbackData, timeout)
            {
            }
            
            public Session Session;
            public uint FileHandle;
            public Int32 BytesToRead;
            public byte[] BytesRead;
            public DateTime Deadline;
        }
        /// <summary>
        /// Invokes the Read operation.
        /// </summary>
        public byte[] Read(uint fileHandle, Int32 bytesToRead, int timeout)
        {
            // There is no overload without a timeout; 0 or less selects the default.
            IAsyncResult result = BeginRead(fileHandle, bytesToRead, timeout, null, null);
            return EndRead(result);
        }

        /// <summary> 
        /// Begins an asynchronous invocation of the Read operation.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        /// <param name="callback">The method to call when the operation completes.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>The result which must be passed to the <see cref="EndRead"/> method.</returns>
        public IAsyncResult BeginRead(
            uint fileHandle, 
            Int32 bytesToRead,
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {        
            // check timeout.
            if (timeout <= 0)
            {
                timeout = DefaultRequestSettings.OperationTimeout;
            }
            
            // create an async result object to use as user data.
            ReadAsyncState asyncResult = new ReadAsyncState(callback, callbackData, timeout);
            
            asyncResult.Session   = this.Session;
            asyncResult.FileHandle   = fileHandle;
            asyncResult.BytesToRead = bytesToRead;
            asyncResult.Deadline  = DateTime.UtcNow.AddMilliseconds(timeout);
            
            // connect the session.                
            if (!IsConnected)
            {
                BeginConnect(OnReadConnectComplete, asyncResult);
                asyncResult.Session = this.Session;
                return asyncResult;
            }          

            // call the service.
            try
            {            
                // construct the arguments to be passed.
                List<Variant> arguments = new List<Variant>();        
                arguments.Add(asyncResult.FileHandle);
                // Sent after the handle, as an Int32 Variant.
                arguments.Add(asyncResult.BytesToRead);
                               
                // call the operation
                ServiceClient.BeginCall(
                    asyncResult.Session, 
                    FileNodeId, 
                    MethodIds.FileType_Read, 
                    arguments,
                    GetRequestSettings(asyncResult.Deadline),
                    OnReadCallComplete,
                    asyncResult);
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
            
            return asyncResult;
        }

        /// <summary> 
        /// Finishes an asynchronous invocation of the Read operation.
        /// </summary>
        /// <param name="result">The result which was returned by the <see cref="BeginRead"/> method.</param>
        public byte[] EndRead(IAsyncResult result)
        {
            ReadAsyncState asyncResult = result as ReadAsyncState;
        
            if (asyncResult == null)
            {
                throw new ArgumentNullException("result");
            }
            
            AsyncResultBase.WaitForComplete(asyncResult);
            
            // null when the first output argument is not a byte array, since null is the GetValue
            // fallback.
            return asyncResult.BytesRead;
        }

        private void OnReadConnectComplete(IAsyncResult result)
        {
            ReadAsyncState asyncResult = result.AsyncState as ReadAsyncState;
            
            try
            {
                // complete the connect.
                asyncResult.Session.EndConnect(result);
                
                if (asyncResult.Session != this.Session)
                {
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }          

                // construct the arguments to be passed.
                List<Variant> arguments = new List<Variant>();        
                arguments.Add(asyncResult.FileHandle);
                arguments.Add(asyncResult.BytesToRead);
                
                // call the operation
                ServiceClient.BeginCall(
                    asyncResult.Session, 
                    FileNodeId, 
                    MethodIds.FileType_Read, 
                    arguments,
                    GetRequestSettings(asyncResult.Deadline),
                    OnReadCallComplete,
                    asyncResult);
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
        }

        /// <summary>
        /// Completes a Read and stores the returned bytes.
        /// </summary>
        private void OnReadCallComplete(IAsyncResult result)
        {
            ReadAsyncState asyncResult = result.AsyncState as ReadAsyncState;
            
            try
            {
                List<StatusCode>    operationResults;
                List<Variant> outputArguments;

                // call completed.
                StatusCode error = ServiceClient.EndCall(
                    asyncResult.Session, 
                    result,
                    out operationResults,
                    out outputArguments);

                if (asyncResult.Session != this.Session)
                {
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }          
                                
                // check for error.
                if (error.IsBad())
                {
                    asyncResult.Fault(error);
                    return;
                }
                
                // check if arguments match what was expected.
                if (outputArguments == null || outputArguments.Count < 1)
                {
                    asyncResult.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }
                
                // extract the result arguments.
                asyncResult.BytesRead = outputArguments[0].GetValue<byte[]>(null);

                // operation completed.
                asyncResult.OperationCompleted();
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
        }
        #endregion

        #region Write

        /// <summary>
        /// Per-call state for Write. The byte array is sent as a single argument.
        /// </summary>
        private class WriteAsyncState : AsyncResultBase
        {
            public WriteAsyncState(AsyncCallback callback, object callbackData, int timeout)
            : base(callback, callbackData, timeout)
            {
            }
            
            public Session Session;
            public uint FileHandle;
            public byte[] BytesToWrite;
            public DateTime Deadline;
        }
        /// <summary>
        /// Invokes the Write operation.
        /// </summary>
        public void Write(uint fileHandle, byte[] bytesToWrite, int timeout)
        {
            // As with Read, the timeout is required here; 0 or less selects the default.
            IAsyncResult result = BeginWrite(fileHandle, bytesToWrite, timeout, null, null);
            EndWrite(result);
        }

        /// <summary> 
        /// Begins an asynchronous invocation of the Write operation.
        /// </summary>
        /// <param name="timeout">The timeout.</param>
        /// <param name="callback">The method to call when the operation completes.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>The result which must be passed to the <see cref="EndWrite"/> method.</returns>
        public IAsyncResult BeginWrite(
            uint fileHandle, 
            byte[] bytesToWrite,
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {        
            // check timeout.
            if (timeout <= 0)
            {
                timeout = DefaultRequestSettings.OperationTimeout;
            }
            
            // create an async result object to use as user data.
            WriteAsyncState asyncResult = new WriteAsyncState(callback, callbackData, timeout);
            
            asyncResult.Session   = this.Session;
            asyncResult.FileHandle   = fileHandle;
            asyncResult.BytesToWrite = bytesToWrite;
            asyncResult.Deadline  = DateTime.UtcNow.AddMilliseconds(timeout);
            
            // connect the session.                
            if (!IsConnected)
            {
                BeginConnect(OnWriteConnectComplete, asyncResult);
                asyncResult.Session = this.Session;
                return asyncResult;
            }          

            // call the service.
            try
            {            
                // construct the arguments to be passed.
                List<Variant> arguments = new List<Variant>();        
                arguments.Add(asyncResult.FileHandle);
                arguments.Add(asyncResult.BytesToWrite);
                               
                // call the operation
                ServiceClient.BeginCall(
                    asyncResult.Session, 
                    FileNodeId, 
                    MethodIds.FileType_Write, 
                    arguments,
                    GetRequestSettings(asyncResult.Deadline),
                    OnWriteCallComplete,
                    asyncResult);
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
            
            return asyncResult;
        }

        /// <summary> 
        /// Finishes an asynchronous invocation of the Write operation.
        /// </summary>
        /// <param name="result">The result which was returned by the <see cref="BeginWrite"/> method.</param>
        public void EndWrite(IAsyncResult result)
        {
            WriteAsyncState asyncResult = result as WriteAsyncState;
        
            if (asyncResult == null)
            {
                throw new ArgumentNullException("result");
            }
            
            AsyncResultBase.WaitForComplete(asyncResult);
        }

        private void OnWriteConnectComplete(IAsyncResult result)
        {
            WriteAsyncState asyncResult = result.AsyncState as WriteAsyncState;
            
            try
            {
                // complete the connect.
                asyncResult.Session.EndConnect(result);
                
                if (asyncResult.Session != this.Session)
                {
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }          

                // construct the arguments to be passed.
                List<Variant> arguments = new List<Variant>();        
                arguments.Add(asyncResult.FileHandle);
                arguments.Add(asyncResult.BytesToWrite);
                
                // call the operation
                ServiceClient.BeginCall(
                    asyncResult.Session, 
                    FileNodeId, 
                    MethodIds.FileType_Write, 
                    arguments,
                    GetRequestSettings(asyncResult.Deadline),
                    OnWriteCallComplete,
                    asyncResult);
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
        }

        /// <summary>
        /// Completes a Write. Success depends only on the overall status.
        /// </summary>
        private void OnWriteCallComplete(IAsyncResult result)
        {
            WriteAsyncState asyncResult = result.AsyncState as WriteAsyncState;
            
            try
            {
                List<StatusCode>    operationResults;
                List<Variant> outputArguments;

                // call completed.
                StatusCode error = ServiceClient.EndCall(
                    asyncResult.Session, 
                    result,
                    out operationResults,
                    out outputArguments);

                if (asyncResult.Session != this.Session)
                {
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }          
                                
                // check for error.
                if (error.IsBad())
                {
                    asyncResult.Fault(error);
                    return;
                }


                // operation completed.
                asyncResult.OperationCompleted();
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
        }
        #endregion
        #endregion
    }
}
