using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// A wrapper that simplifies calling FileDirectoryType methods.
    /// </summary>
    public class FileDirectoryMethodHelper : SessionMethodHelper
    {
        /// <summary>
        /// Creates the helper using an application instance.
        /// </summary>
        public FileDirectoryMethodHelper(ApplicationInstanceBase application) : base(application)
        {
        }

        /// <summary>
        /// Creates the helper using an existing session.
        /// </summary>
        public FileDirectoryMethodHelper(Session session) : base(session)
        {
        }

        #region CreateDirectory Support

        /// <summary>
        /// Create new directory
        /// </summary>
        public NodeId CreateDirectory(NodeId parentId, string directoryName)
        {
            // create the asynchronous operation.
            IAsyncResult result = BeginCreateDirectory(
                parentId,
                directoryName,
                0,
                null,
                null);

            // wait until operation completes.
            return EndCreateDirectory(result);
        }

        /// <summary>
        /// Begin an asynchronous operation to call the method.
        /// </summary>
        public IAsyncResult BeginCreateDirectory(
            NodeId parentId,
            string directoryName,
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {
            // use the default operation timeout if not provided.
            if (timeout <= 0)
            {
                // The synchronous wrappers pass 0, so they always use the default operation
                // timeout; negative values are treated the same way.
                timeout = DefaultRequestSettings.OperationTimeout;
            }

            // Deadline is fixed here, before any connect, so the timeout covers connecting plus
            // the call. The state object carries everything the connect callback needs to send the
            // call later.
            CreateDirectoryAsyncState result = new CreateDirectoryAsyncState(callback, callbackData, timeout)
            {
                Session = Session,
                ParentId = parentId,
                DirectoryName = directoryName,
                Deadline = DateTime.UtcNow.AddMilliseconds(timeout)
            };

            // connect session if required.
            if (!IsConnected)
            {
                // When not connected, the method call is not sent here.
                // OnCreateDirectoryConnectComplete sends it after the connect finishes, and the
                // result is returned at once for the caller to wait on.
                BeginConnect(OnCreateDirectoryConnectComplete, result);

                // save session since it might change on connect.
                result.Session = Session;
                return result;
            }

            // Exceptions from building or sending the request, including the deadline check, are
            // stored in the result instead of being thrown to the caller of the Begin method.
            try
            {
                // The call is made on the parent directory object; the node to delete is the only
                // input.
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(directoryName);

                // async call.
                ServiceClient.BeginCall(
                    result.Session,
                    parentId,
                    MethodIds.FileDirectoryType_CreateDirectory,
                    inputArguments,
                    GetRequestSettings(result.Deadline),
                    OnCreateDirectoryCallComplete,
                    result);
            }
            catch (Exception e)
            {
                // clean up and return error.
                result.Fault(e);
            }

            // return result.
            return result;
        }

        /// <summary>
        /// Finishes an asynchronous operation to call the method.
        /// </summary>
        public NodeId EndCreateDirectory(IAsyncResult result)
        {
            CreateDirectoryAsyncState operation = result as CreateDirectoryAsyncState;

            // Rejects null and any result not created by BeginCreateDirectory.
            if (result is not CreateDirectoryAsyncState)
            {
                throw new ArgumentNullException("result");
            }

            // NewNodeId is read only after this wait, since OnCreateDirectoryCallComplete sets it
            // before completing the operation.
            AsyncResultBase.WaitForComplete(operation);

            return operation.NewNodeId;
        }
        #endregion

        #region CreateDirectory AsyncState Class
        /// <summary>
        /// Holds the state of an asynchronous operation to call the method.
        /// </summary>
        private class CreateDirectoryAsyncState : AsyncResultBase
        {
            /// <summary>
            /// Session captured when the operation began. The callbacks compare it with the
            /// helper's current Session and abandon the operation if they differ.
            /// </summary>
            public Session Session;
            public NodeId ParentId;
            public string DirectoryName;
            /// <summary>
            /// Set only on success; stays null on any fault.
            /// </summary>
            public NodeId NewNodeId;
            public DateTime Deadline;

            /// <summary>
            /// The relative timeout goes to the base class, while the absolute Deadline kept here
            /// limits each request.
            /// </summary>
            public CreateDirectoryAsyncState(AsyncCallback callback, object callbackData, int timeout) : base(callback, callbackData, timeout)
            {
            }
        }
        #endregion

        #region CreateDirectory Event Handlers
        /// <summary>
        /// Completes the call to the method.
        /// </summary>
        private void OnCreateDirectoryConnectComplete(IAsyncResult result)
        {
            // The state object was passed as callback data to BeginConnect and comes back as
            // AsyncState.
            CreateDirectoryAsyncState operation = (CreateDirectoryAsyncState)result.AsyncState;

            try
            {
                // Connect failures are caught below and fault the operation, so no call is sent.
                operation.Session.EndConnect(result);

                // check if connect returned the default session.
                if (operation.Session != Session)
                {
                    // The helper's session was replaced while connecting, so the call is not sent
                    // on a session other than the one captured for this operation.
                    operation.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // Same single input as in BeginCreateDirectory; keep both paths in step.
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(operation.DirectoryName);

                // async call.
                ServiceClient.BeginCall(
                    operation.Session,
                    operation.ParentId,
                    MethodIds.FileDirectoryType_CreateDirectory,
                    inputArguments,
                    GetRequestSettings(operation.Deadline),
                    OnCreateDirectoryCallComplete,
                    operation);
            }
            catch (Exception e)
            {
                // clean up and return error.
                operation.Fault(e);
            }
        }

        /// <summary>
        /// Completes the call to the method.
        /// </summary>
        private void OnCreateDirectoryCallComplete(IAsyncResult result)
        {
            CreateDirectoryAsyncState operation = (CreateDirectoryAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> diagnosticInfos = null;
                List<Variant> outputArguments = null;

                // Ends the call on the captured session, the same one the call was sent on.
                StatusCode error = ServiceClient.EndCall(
                    operation.Session,
                    result,
                    out diagnosticInfos,
                    out outputArguments);

                // check if the session has changed.
                if (operation.Session != Session)
                {
                    // Results that arrive after the session was replaced are dropped, even when
                    // the call itself succeeded.
                    operation.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check the error code.
                if (error.IsBad())
                {
                    // A bad status from the server becomes the operation's fault as is.
                    operation.Fault(error);
                    return;
                }

                // extract any output parameters.
                if (outputArguments == null || outputArguments.Count < 1)
                {
                    operation.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }

                // Only the first output is read; null is supplied as the default value.
                operation.NewNodeId = outputArguments[0].GetValue<NodeId>(null);

                // operation has completed.
                operation.OperationCompleted();
            }
            catch (Exception e)
            {
                // clean up and return error.
                operation.Fault(e);
            }
        }
        #endregion

        #region Misc Support

        /// <summary>
        /// Returns the request settings to use. It ensures the operation timeout is still correct.
        /// </summary>
        private RequestSettings GetRequestSettings(DateTime deadline)
        {
            // Remaining time, not the original timeout, goes into the request, so the time spent
            // connecting comes out of the same budget. Example: a 10000 ms timeout with 3500 ms
            // spent connecting leaves 6500 ms for the call; the cast drops any fraction of a
            // millisecond.
            double operationTimeout = (deadline - DateTime.UtcNow).TotalMilliseconds;

            if (operationTimeout <= 0)
            {
                // Every caller reaches this inside its try block, so an expired deadline faults
                // the operation rather than escaping from the Begin method or the callback.
                throw new TimeoutException();
            }

            // return settings.
            return new RequestSettings()
            {
                OperationTimeout = (int)operationTimeout,
                DiagnosticsMasks = DefaultRequestSettings.DiagnosticsMasks,
                MaxOperationsPerRequest = DefaultRequestSettings.MaxOperationsPerRequest
            };
        }

        #endregion

        #region CreateFile Support

        /// <summary>
        /// Create new file
        /// </summary>
        public NodeId CreateFile(NodeId parentId, string fileName)
        {
            // Exists only to receive the out parameter. With openFile false no file is opened, and
            // the handle is not passed back to the caller.
            UInt32 fileHandle = 0;
            // create the asynchronous operation.
            IAsyncResult result = BeginCreateFile(
                parentId,
                fileName,
                false,
                0,
                null,
                null);

            // wait until operation completes.
            return EndCreateFile(result, out fileHandle);
        }

        /// <summary>
        /// Create new file
        /// </summary>
        public NodeId CreateFile(NodeId parentId, string fileName, bool openFile, int timeout, out UInt32 fileHandle)
        {
            // create the asynchronous operation.
            IAsyncResult result = BeginCreateFile(
                parentId,
                fileName,
                openFile,
                timeout,
                null,
                null);

            // wait until operation completes.
            return EndCreateFile(result, out fileHandle);
        }

        /// <summary>
        /// Begin an asynchronous operation to call the method.
        /// </summary>
        public IAsyncResult BeginCreateFile(
            NodeId parentId,
            string fileName,
            bool openFile,
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {
            // use the default operation timeout if not provided.
            if (timeout <= 0)
            {
                timeout = DefaultRequestSettings.OperationTimeout;
            }

            CreateFileAsyncState result = new CreateFileAsyncState(callback, callbackData, timeout)
            {
                Session = Session,
                ParentId = parentId,
                FileName = fileName,
                OpenFile = openFile,
                Deadline = DateTime.UtcNow.AddMilliseconds(timeout)
            };

            // connect session if required.
            if (!IsConnected)
            {
                // Same deferred path as CreateDirectory: OnCreateFileConnectComplete sends the
                // call once connected.
                BeginConnect(OnCreateFileConnectComplete, result);

                // save session since it might change on connect.
                result.Session = Session;
                return result;
            }

            try
            {
                // File name first, then the open flag, in the order of the CreateFile method's
                // inputs.
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(fileName);
                inputArguments.Add(openFile);

                // async call.
                ServiceClient.BeginCall(
                    result.Session,
                    parentId,
                    MethodIds.FileDirectoryType_CreateFile,
                    inputArguments,
                    GetRequestSettings(result.Deadline),
                    OnCreateFileCallComplete,
                    result);
            }
            catch (Exception e)
            {
                // clean up and return error.
                result.Fault(e);
            }

            // return result.
            return result;
        }

        /// <summary>
        /// Finishes an asynchronous operation to call the method.
        /// </summary>
        public NodeId EndCreateFile(IAsyncResult result, out UInt32 fileHandle)
        {
            fileHandle = 0;

            CreateFileAsyncState operation = result as CreateFileAsyncState;

            // Null and a result created by another Begin method both end here.
            if (operation == null)
            {
                throw new ArgumentNullException("result");
            }

            AsyncResultBase.WaitForComplete(operation);

            // Both values are set by OnCreateFileCallComplete before it completes the operation,
            // so they are read only after the wait.
            fileHandle = operation.FileHandle;

            return operation.NewNodeId;
        }
        #endregion

        #region CreateFile AsyncState Class
        /// <summary>
        /// Holds the state of an asynchronous operation to call the method.
        /// </summary>
        private class CreateFileAsyncState : AsyncResultBase
        {
            public Session Session;
            public NodeId ParentId;
            public string FileName;
            public bool OpenFile;
            public NodeId NewNodeId;
            /// <summary>
            /// Stays 0 unless the call completes with two outputs.
            /// </summary>
            public UInt32 FileHandle;
            public DateTime Deadline;

            public CreateFileAsyncState(AsyncCallback callback, object callbackData, int timeout) : base(callback, callbackData, timeout)
            {
            }
        }
        #endregion

        #region CreateFile Event Handlers
        /// <summary>
        /// Completes the call to the method.
        /// </summary>
        private void OnCreateFileConnectComplete(IAsyncResult result)
        {
            CreateFileAsyncState operation = (CreateFileAsyncState)result.AsyncState;

            try
            {
                operation.Session.EndConnect(result);

                // check if connect returned the default session.
                if (operation.Session != Session)
                {
                    operation.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // Same arguments and order as in BeginCreateFile; keep both paths in step.
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(operation.FileName);
                inputArguments.Add(operation.OpenFile);

                // async call.
                ServiceClient.BeginCall(
                    operation.Session,
                    operation.ParentId,
                    MethodIds.FileDirectoryType_CreateFile,
                    inputArguments,
                    GetRequestSettings(operation.Deadline),
                    OnCreateFileCallComplete,
                    operation);
            }
            catch (Exception e)
            {
                // clean up and return error.
                operation.Fault(e);
            }
        }

        /// <summary>
        /// Completes the call to the method.
        /// </summary>
        private void OnCreateFileCallComplete(IAsyncResult result)
        {
            CreateFileAsyncState operation = (CreateFileAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> diagnosticInfos = null;
                List<Variant> outputArguments = null;

                StatusCode error = ServiceClient.EndCall(
                    operation.Session,
                    result,
                    out diagnosticInfos,
                    out outputArguments);

                // check if the session has changed.
                if (operation.Session != Session)
                {
                    // A new node id and handle that arrive after the session was replaced are
                    // dropped along with the rest of the output, not returned.
                    operation.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check the error code.
                if (error.IsBad())
                {
                    operation.Fault(error);
                    return;
                }

                // extract any output parameters.
                if (outputArguments == null || outputArguments.Count < 2)
                {
                    operation.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }

                operation.NewNodeId = outputArguments[0].GetValue<NodeId>(null);
                // The second output is the file handle; 0 is supplied as the default value.
                operation.FileHandle = outputArguments[1].GetValue((UInt32)0);

                // operation has completed.
                operation.OperationCompleted();
            }
            catch (Exception e)
            {
                // clean up and return error.
                operation.Fault(e);
            }
        }
        #endregion

        #region Delete Support

        /// <summary>
        /// Delete file or directory
        /// </summary>
        public void Delete(NodeId parentId, NodeId fileOrDirectoryId)
        {
            // create the asynchronous operation.
            IAsyncResult result = BeginDelete(
                parentId,
                fileOrDirectoryId,
                0,
                null,
                null);

            // wait until operation completes.
            EndDelete(result);
        }

        /// <summary>
        /// Begin an asynchronous operation to call the method.
        /// </summary>
        public IAsyncResult BeginDelete(
            NodeId parentId,
            NodeId fileOrDirectoryId,
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {
            // use the default operation timeout if not provided.
            if (timeout <= 0)
            {
                timeout = DefaultRequestSettings.OperationTimeout;
            }

            DeleteAsyncState result = new DeleteAsyncState(callback, callbackData, timeout)
            {
                Session = Session,
                ParentId = parentId,
                FileOrDirectoryId = fileOrDirectoryId,
                Deadline = DateTime.UtcNow.AddMilliseconds(timeout)
            };

            // connect session if required.
            if (!IsConnected)
            {
                BeginConnect(OnDeleteConnectComplete, result);

                // save session since it might change on connect.
                result.Session = Session;
                return result;
            }

            try
            {
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(fileOrDirectoryId);

                // async call.
                ServiceClient.BeginCall(
                    result.Session,
                    parentId,
                    MethodIds.FileDirectoryType_DeleteFileSystemObject,
                    inputArguments,
                    GetRequestSettings(result.Deadline),
                    OnDeleteCallComplete,
                    result);
            }
            catch (Exception e)
            {
                // clean up and return error.
                result.Fault(e);
            }

            // return result.
            return result;
        }

        /// <summary>
        /// Finishes an asynchronous operation to call the method.
        /// </summary>
        public void EndDelete(IAsyncResult result)
        {
            DeleteAsyncState operation = result as DeleteAsyncState;

            if (result is not DeleteAsyncState)
            {
                throw new ArgumentNullException("result");
            }

            AsyncResultBase.WaitForComplete(operation);
        }
        #endregion

        #region Delete AsyncState Class
        /// <summary>
        /// Holds the state of an asynchronous operation to call the method.
        /// </summary>
        private class DeleteAsyncState : AsyncResultBase
        {
            public Session Session;
            public NodeId ParentId;
            public NodeId FileOrDirectoryId;
            public DateTime Deadline;

            public DeleteAsyncState(AsyncCallback callback, object callbackData, int timeout) : base(callback, callbackData, timeout)
            {
            }
        }
        #endregion

        #region Delete Event Handlers
        /// <summary>
        /// Completes the call to the method.
        /// </summary>
        private void OnDeleteConnectComplete(IAsyncResult result)
        {
            DeleteAsyncState operation = (DeleteAsyncState)result.AsyncState;

            try
            {
                operation.Session.EndConnect(result);

                // check if connect returned the default session.
                if (operation.Session != Session)
                {
                    operation.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // Same single input as in BeginDelete; keep both paths in step.
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(operation.FileOrDirectoryId);

                // async call.
                ServiceClient.BeginCall(
                    operation.Session,
                    operation.ParentId,
                    MethodIds.FileDirectoryType_DeleteFileSystemObject,
                    inputArguments,
                    GetRequestSettings(operation.Deadline),
                    OnDeleteCallComplete,
                    operation);
            }
            catch (Exception e)
            {
                // clean up and return error.
                operation.Fault(e);
            }
        }

        /// <summary>
        /// Completes the call to the method.
        /// </summary>
        private void OnDeleteCallComplete(IAsyncResult result)
        {
            DeleteAsyncState operation = (DeleteAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> diagnosticInfos = null;
                List<Variant> outputArguments = null;

                StatusCode error = ServiceClient.EndCall(
                    operation.Session,
                    result,
                    out diagnosticInfos,
                    out outputArguments);

                // check if the session has changed.
                if (operation.Session != Session)
                {
                    operation.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check the error code.
                if (error.IsBad())
                {
                    operation.Fault(error);
                    return;
                }

                // operation has completed.
                operation.OperationCompleted();
            }
            catch (Exception e)
            {
                // clean up and return error.
                operation.Fault(e);
            }
        }
        #endregion

        #region MoveOrCopy Support

        /// <summary>
        /// Move or copy a file or directory
        /// </summary>
        public NodeId MoveOrCopy(NodeId parentId, NodeId fileToMove, NodeId targetDirectory, string newName, bool createCopy)
        {
            // create the asynchronous operation.
            IAsyncResult result = BeginMoveOrCopy(
                parentId,
                fileToMove,
                targetDirectory,
                newName,
                createCopy,
                0,
                null,
                null);

            // wait until operation completes.
            return EndMoveOrCopy(result);
        }

        /// <summary>
        /// Begin an asynchronous operation to call the method.
        /// </summary>
        public IAsyncResult BeginMoveOrCopy(
            NodeId parentId,
            NodeId fileToMove,
            NodeId targetDirectory,
            string newName,
            bool createCopy,
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {
            // use the default operation timeout if not provided.
            if (timeout <= 0)
            {
                timeout = DefaultRequestSettings.OperationTimeout;
            }

            // CopyFile holds createCopy: true copies the object, false moves it.
            MoveOrCopyAsyncState result = new MoveOrCopyAsyncState(callback, callbackData, timeout)
            {
                Session = Session,
                ParentId = parentId,
                FileToMove = fileToMove,
                TargetDirectory = targetDirectory,
                NewName = newName,
                CopyFile = createCopy,
                Deadline = DateTime.UtcNow.AddMilliseconds(timeout)
            };

            // connect session if required.
            if (!IsConnected)
            {
                BeginConnect(OnMoveOrCopyConnectComplete, result);

                // save session since it might change on connect.
                result.Session = Session;
                return result;
            }

            try
            {
                // Order must follow the inputs of the MoveOrCopy method: object to move, target
                // directory, copy flag, new name. This differs from the field order in the state
                // class.
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(result.FileToMove);
                inputArguments.Add(result.TargetDirectory);
                inputArguments.Add(result.CopyFile);
                inputArguments.Add(result.NewName);

                // async call.
                ServiceClient.BeginCall(
                    result.Session,
                    parentId,
                    MethodIds.FileDirectoryType_MoveOrCopy,
                    inputArguments,
                    GetRequestSettings(result.Deadline),
                    OnMoveOrCopyCallComplete,
                    result);
            }
            catch (Exception e)
            {
                // clean up and return error.
                result.Fault(e);
            }

            // return result.
            return result;
        }

        /// <summary>
        /// Finishes an asynchronous operation to call the method.
        /// </summary>
        public NodeId EndMoveOrCopy(IAsyncResult result)
        {
            MoveOrCopyAsyncState operation = result as MoveOrCopyAsyncState;

            if (result is not MoveOrCopyAsyncState)
            {
                throw new ArgumentNullException("result");
            }

            AsyncResultBase.WaitForComplete(operation);

            return operation.NewNodeId;
        }
        #endregion

        #region MoveOrCopy AsyncState Class
        /// <summary>
        /// Holds the state of an asynchronous operation to call the method.
        /// </summary>
        private class MoveOrCopyAsyncState : AsyncResultBase
        {
            public Session Session;
            public NodeId ParentId;
            public NodeId FileToMove;
            public NodeId TargetDirectory;
            public string NewName;
            public bool CopyFile;
            /// <summary>
            /// Set only on success; stays null on any fault.
            /// </summary>
            public NodeId NewNodeId;
            public DateTime Deadline;

            public MoveOrCopyAsyncState(AsyncCallback callback, object callbackData, int timeout) : base(callback, callbackData, timeout)
            {
            }
        }
        #endregion

        #region MoveOrCopy Event Handlers
        /// <summary>
        /// Completes the call to the method.
        /// </summary>
        private void OnMoveOrCopyConnectComplete(IAsyncResult result)
        {
            MoveOrCopyAsyncState operation = (MoveOrCopyAsyncState)result.AsyncState;

            try
            {
                operation.Session.EndConnect(result);

                // check if connect returned the default session.
                if (operation.Session != Session)
                {
                    operation.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // Same arguments and order as in BeginMoveOrCopy; the direct path and the connect
                // path must stay in step.
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(operation.FileToMove);
                inputArguments.Add(operation.TargetDirectory);
                inputArguments.Add(operation.CopyFile);
                inputArguments.Add(operation.NewName);

                // async call.
                ServiceClient.BeginCall(
                    operation.Session,
                    operation.ParentId,
                    MethodIds.FileDirectoryType_MoveOrCopy,
                    inputArguments,
                    GetRequestSettings(operation.Deadline),
                    OnMoveOrCopyCallComplete,
                    operation);
            }
            catch (Exception e)
            {
                // clean up and return error.
                operation.Fault(e);
            }
        }

        /// <summary>
        /// Completes the call to the method.
        /// </summary>
        private void OnMoveOrCopyCallComplete(IAsyncResult result)
        {
            MoveOrCopyAsyncState operation = (MoveOrCopyAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> diagnosticInfos = null;
                List<Variant> outputArguments = null;

                StatusCode error = ServiceClient.EndCall(
                    operation.Session,
                    result,
                    out diagnosticInfos,
                    out outputArguments);

                // check if the session has changed.
                if (operation.Session != Session)
                {
                    operation.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check the error code.
                if (error.IsBad())
                {
                    operation.Fault(error);
                    return;
                }

                // extract any output parameters.
                if (outputArguments == null || outputArguments.Count < 1)
                {
                    operation.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }

                // The first output is the node id the server reports for the moved or copied
                // object.
                operation.NewNodeId = outputArguments[0].GetValue<NodeId>(null);

                // operation has completed.
                operation.OperationCompleted();
            }
            catch (Exception e)
            {
                // clean up and return error.
                operation.Fault(e);
            }
        }
        #endregion
    }
}
