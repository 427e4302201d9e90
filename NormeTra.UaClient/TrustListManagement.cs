using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.IO;

using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// A client side interface for the trust list management defined in OPC UA.
    /// </summary>
    public class TrustListManagement : SessionMethodHelper
    {
        #region Constructors

        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        /// <param name="application"></param>
        public TrustListManagement(ApplicationInstanceBase application) : base(application)
        {
            // Each Read or Write call moves 4096 bytes unless the caller passes a positive block
            // size.
            DefaultBlockSize = 4096;
            // Defaults to the default application group's trust list. The callbacks read this
            // property on every call, so it must not change while an operation is in progress.
            TrustListId = ObjectIds.ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustList;
        }

        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        /// <param name="session"></param>
        public TrustListManagement(Session session) : base(session)
        {
            DefaultBlockSize = 4096;
            TrustListId = ObjectIds.ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustList;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Identifies the trust list being managed.
        /// </summary>
        public NodeId TrustListId { get; set; }

        /// <summary>
        /// Gets or sets the default block size used when transferring files.
        /// </summary>
        /// <value>The size of the default block.</value>
        public int DefaultBlockSize { get; set; }

        #endregion

        #region Public Methods
        /// <summary>
        /// Reads the specified trust list.
        /// </summary>
        /// <param name="masks">A bit mask identifying which parts of the trust list to return.</param>
        /// <param name="blockSize">The number of bytes to read per call. Zero indicates that the <see cref="DefaultBlockSize"/> should be used.</param>
        /// <returns>The trust list.</returns>
        public TrustListDataType Read(TrustListMasks masks, int blockSize)
        {
            // Blocks the calling thread until the whole read, including the close, has finished.
            IAsyncResult result = BeginRead(masks, blockSize, null, null);

            return EndRead(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to read the trust list.
        /// </summary>
        /// <param name="masks">The masks.</param>
        /// <param name="blockSize">The number of bytes to read per call. Zero indicates that the <see cref="DefaultBlockSize"/> should be used.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns>The result which must be passed to the EndRead function.</returns>
        public IAsyncResult BeginRead(
            TrustListMasks masks,
            int blockSize,
            AsyncCallback callback,
            object callbackData)
        {
            ReadAsyncState result = new ReadAsyncState(callback, callbackData, DefaultTimeout)
            {
                Session = Session,
                Masks = masks,
                BlockSize = (blockSize > 0)?blockSize:DefaultBlockSize,
                Stream = new MemoryStream()
            };
            
            // When not connected, the open is deferred to OnReadConnectComplete, which issues the
            // same OpenWithMasks call once the connect ends.
            if (!IsConnected)
            {
                BeginConnect(OnReadConnectComplete, result);
                // Read again after BeginConnect, so the session checks in the callbacks compare
                // against the session this operation connects with.
                result.Session = Session;
                return result;
            }

            try
            {
                List<Variant> inputArguments = new List<Variant>();
                // The mask enum is sent as a UInt32, the argument type OpenWithMasks takes.
                inputArguments.Add((uint)masks);
                
                ServiceClient.BeginCall(
                    result.Session, 
                    TrustListId, 
                    MethodIds.TrustListType_OpenWithMasks, 
                    inputArguments,
                    null,
                    OnReadCallComplete,
                    result);
            }
            catch (Exception e)
            {
                result.Fault(e);
            }

            return result;
        }

        /// <summary>
        /// Waits for a read operation to complete and returns the result.
        /// </summary>
        /// <param name="result">A object containing the result of the read operation.</param>
        /// <returns>
        /// The downloaded trust list.
        /// </returns>
        public TrustListDataType EndRead(IAsyncResult result)
        {
            // A null result and a result from another Begin method both end in
            // ArgumentNullException.
            ReadAsyncState ar = result as TrustListManagement.ReadAsyncState;

            if (ar == null)
            {
                throw new ArgumentNullException(nameof(result));
            }

            try
            {
                AsyncResultBase.WaitForComplete(ar);

                // The read callbacks leave the position at the end of the appended data, so it is
                // rewound before decoding.
                ar.Stream.Position = 0;

                BinaryDecoder decoder = new BinaryDecoder(ar.Stream, Session.MessageContext);

                TrustListDataType trustList = new TrustListDataType();

                trustList.Decode(decoder);

                // all done.
                return trustList;
            }
            finally
            {
                // This is true only while a handle from OpenWithMasks has not yet been handed to
                // Close. It runs whether decoding succeeds or throws.
                if (ar.CloseRequired)
                {
                    CloseOnFault(ar.Session, ar.FileHandle);
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Carries one read through open, the repeated reads and close. Stream collects the
        /// downloaded blocks in the order they arrive.
        /// </summary>
        private class ReadAsyncState : AsyncResultBase
        {
            #region Public Fields
            public Session Session;
            public TrustListMasks Masks;
            public int BlockSize;
            public MemoryStream Stream;
            public uint FileHandle;
            public bool CloseRequired;
            #endregion

            #region Constructors
            /// <summary>
            /// Initializes an instance of the class.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="callbackData">The callback data.</param>
            /// <param name="timeout"></param>
            public ReadAsyncState(AsyncCallback callback, object callbackData, int timeout) : base(callback, callbackData, timeout)
            {
            }
            #endregion
        }

        /// <summary>
        /// Called when the connection to the server completes.
        /// </summary>
        /// <param name="result"></param>
        private void OnReadConnectComplete(IAsyncResult result)
        {
            // AsyncState is the state object that was passed to BeginConnect.
            ReadAsyncState ar = (ReadAsyncState)result.AsyncState;

            try
            {
                ar.Session.EndConnect(result);

                // verify that the session did not change unexpectedly.
                if (!Object.ReferenceEquals(ar.Session, Session))
                {
                    // The helper's Session differs from the one this operation started with, so
                    // the operation is abandoned instead of continuing on another session.
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add((uint)ar.Masks);

                ServiceClient.BeginCall(
                    ar.Session,
                    TrustListId,
                    MethodIds.TrustListType_OpenWithMasks,
                    inputArguments,
                    null,
                    OnReadCallComplete,
                    ar);
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
        }

        /// <summary>
        /// Called when the call to the method complete.
        /// </summary>
        /// <param name="result"></param>
        private void OnReadCallComplete(IAsyncResult result)
        {
            ReadAsyncState ar = (ReadAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> operationResults;
                List<Variant> outputArguments;

                // complete the call.
                StatusCode error = ServiceClient.EndCall(
                    ar.Session,
                    result,
                    out operationResults,
                    out outputArguments);

                // verify that the session did not change unexpectedly.
                if (!Object.ReferenceEquals(ar.Session, Session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check for error.
                if (error.IsBad())
                {
                    ar.Fault(error);
                    return;
                }

                // OpenWithMasks must return the file handle. A missing output is treated as an
                // unknown response.
                if (outputArguments == null || outputArguments.Count < 1)
                {
                    ar.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }

                // The first output argument is the file handle. A value that is not a uint reads
                // as 0.
                ar.FileHandle = outputArguments[0].GetValue<uint>(0);
                // From here on the server holds an open handle for this operation, so any later
                // fault makes EndRead close it synchronously in its finally block.
                ar.CloseRequired = true;

                // read the data.
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(ar.FileHandle);
                // Each Read asks for at most BlockSize bytes.
                inputArguments.Add(ar.BlockSize);

                // call the server.
                ServiceClient.BeginCall(
                    ar.Session,
                    TrustListId,
                    MethodIds.FileType_Read,
                    inputArguments,
                    null,
                    OnReadDataComplete,
                    ar);
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
        }

        /// <summary>
        /// Called when async operation to read the data complete.
        /// </summary>
        /// <param name="result"></param>
        private void OnReadDataComplete(IAsyncResult result)
        {
            ReadAsyncState ar = (ReadAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> operationResults;
                List<Variant> outputArguments;

                // complete the call.
                StatusCode error = ServiceClient.EndCall(
                    ar.Session,
                    result,
                    out operationResults,
                    out outputArguments);

                // verify that the session did not change unexpectedly.
                if (!Object.ReferenceEquals(ar.Session, Session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check for error.
                if (error.IsBad())
                {
                    ar.Fault(error);
                    return;
                }

                // Each Read must return the data block as its first output. A missing output is
                // treated as an unknown response.
                if (outputArguments == null || outputArguments.Count < 1)
                {
                    ar.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }

                List<Variant> inputArguments = new List<Variant>();
                byte[] data = outputArguments[0].ToByteString();
                ar.Stream.Write(data, 0, data.Length);

                // check if all bytes were are transferred.
                if (ar.BlockSize != data.Length)
                {
                    // Cleared before Close is sent so that EndRead does not send a second close
                    // for a handle this path is already closing.
                    ar.CloseRequired = false;

                    inputArguments.Add(ar.FileHandle);
                    result = ServiceClient.BeginCall(
                        ar.Session,
                        TrustListId,
                        MethodIds.FileType_Close,
                        inputArguments,
                        null,
                        OnReadCloseComplete,
                        ar);

                    return;
                }

                // read the data.
                inputArguments.Add(ar.FileHandle);
                inputArguments.Add(ar.BlockSize);

                // call the server.
                ServiceClient.BeginCall(
                    ar.Session,
                    TrustListId,
                    MethodIds.FileType_Read,
                    inputArguments,
                    null,
                    OnReadDataComplete,
                    ar);
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
        }

        /// <summary>
        /// Called when the call to close the file completes.
        /// </summary>
        private void OnReadCloseComplete(IAsyncResult result)
        {
            ReadAsyncState ar = (ReadAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> operationResults;
                List<Variant> outputArguments;

                // complete the call.
                StatusCode error = ServiceClient.EndCall(
                    ar.Session,
                    result,
                    out operationResults,
                    out outputArguments);

                // verify that the session did not change unexpectedly.
                if (!Object.ReferenceEquals(ar.Session, Session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check for error.
                if (error.IsBad())
                {
                    ar.Fault(error);
                    return;
                }

                // The read completes only after Close has succeeded. The buffered bytes are
                // decoded later, in EndRead.
                ar.OperationCompleted();
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
        }

        /// <summary>
        /// Closes the file after an error has been detected.
        /// </summary>
        private void CloseOnFault(Session session, uint fileHandle)
        {
            try
            {
                List<Variant> inputArguments = new List<Variant>();
                List<StatusCode> operationResults;
                List<Variant> outputArguments;

                inputArguments.Add(fileHandle);

                // A synchronous call. It runs from the finally blocks of EndRead and EndWrite,
                // after the asynchronous operation has finished.
                ServiceClient.Call(
                    session,
                    TrustListId,
                    MethodIds.FileType_Close,
                    inputArguments,
                    null,
                    out operationResults,
                    out outputArguments);
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so an exception already leaving EndRead or
                // EndWrite is not replaced by the close failure.
                TraceClientModule.Error(e, "Unexpected error closing trust list file.");
            }
        }
        #endregion
        
        #region Downloading Methods
        /// <summary>
        /// Writes the specified trust list.
        /// </summary>
        /// <param name="trustList">The data to write.</param>
        /// <param name="blockSize">The number of bytes to write per call. Zero indicates that the <see cref="DefaultBlockSize"/> should be used.</param>
        /// <returns>
        /// True if the server needed to restart to apply the trust list change.
        /// </returns>
        public bool Write(TrustListDataType trustList, int blockSize)
        {
            // Blocks the calling thread until CloseAndUpdate has completed or the operation has
            // faulted.
            IAsyncResult result = BeginWrite(trustList, blockSize, null, null);
            
            return EndWrite(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to write the trust list.
        /// </summary>
        /// <param name="trustList">The data to write.</param>
        /// <param name="blockSize">The number of bytes to write per call. Zero indicates that the <see cref="DefaultBlockSize"/> should be used.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns></returns>
        public IAsyncResult BeginWrite(
            TrustListDataType trustList,
            int blockSize,
            AsyncCallback callback,
            object callbackData)
        {
            WriteAsyncState result = new WriteAsyncState(callback, callbackData, DefaultTimeout)
            {
                Session = Session,
                TrustList = trustList,
                BlockSize = (blockSize > 0)?blockSize:DefaultBlockSize,
                Stream = new MemoryStream(),
            };

            if (!IsConnected)
            {
                BeginConnect(OnWriteConnectComplete, result);
                // Read again after BeginConnect, so the session checks in the callbacks compare
                // against the session this operation connects with.
                result.Session = Session;
                return result;
            }

            try
            {
                // The whole trust list is encoded into memory before the file is opened. An
                // encoding error therefore faults the operation before any server handle exists,
                // and CloseRequired stays false.
                new BinaryEncoder(result.Stream, Session.MessageContext).WriteEncodeable(null, trustList, null);
                // Encoding leaves the position at the end of the stream. Rewind it so the block
                // reads start from the first byte.
                result.Stream.Position = 0;
                // One buffer of BlockSize bytes is allocated per operation and reused for every
                // block.
                result.Buffer = new byte[result.BlockSize];

                List<Variant> inputArguments = new List<Variant>();
                // Write combined with EraseExisting replaces the file contents on the server. The
                // mode argument is sent as a byte.
                inputArguments.Add((byte)(OpenFileMode.Write | OpenFileMode.EraseExisting));
                
                ServiceClient.BeginCall(
                    result.Session, 
                    TrustListId, 
                    MethodIds.FileType_Open, 
                    inputArguments,
                    null,
                    OnWriteCallComplete,
                    result);
            }
            catch (Exception e)
            {
                result.Fault(e);
            }

            return result;
        }
        
        /// <summary>
        /// Waits for a write operation to complete and returns the result.
        /// </summary>
        /// <param name="result">A object containing the result of the write operation.</param>
        /// <returns>
        /// True if the server needed to restart to apply the trust list change.
        /// </returns>
        public bool EndWrite(IAsyncResult result)
        {
            // A null result and a result from another Begin method both end in
            // ArgumentNullException.
            WriteAsyncState ar = result as TrustListManagement.WriteAsyncState;

            if (ar == null)
            {
                throw new ArgumentNullException(nameof(result));
            }

            try
            {
                AsyncResultBase.WaitForComplete(ar);
                
                return ar.RestartRequired;
            }
            finally
            {
                // This is true only while a handle from Open has not been closed by a successful
                // CloseAndUpdate.
                if (ar.CloseRequired)
                {
                    CloseOnFault(ar.Session, ar.FileHandle);
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Carries one write through open, the block writes and CloseAndUpdate. Stream holds the
        /// encoded trust list, and Buffer holds the current block.
        /// </summary>
        private class WriteAsyncState : AsyncResultBase
        {
            #region Public Fields
            public Session Session;
            public TrustListDataType TrustList;
            public int BlockSize;
            public MemoryStream Stream;
            public uint FileHandle;
            public byte[] Buffer;
            public bool CloseRequired;
            public bool RestartRequired;
            #endregion

            #region Constructors
            /// <summary>
            /// Initializes an instance of the class.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="callbackData">The callback data.</param>
            /// <param name="timeout"></param>
            public WriteAsyncState(AsyncCallback callback, object callbackData, int timeout) : base(callback, callbackData, timeout)
            {
            }
            #endregion
        }

        /// <summary>
        /// Called when the connection to the server completes.
        /// </summary>
        /// <param name="result"></param>
        private void OnWriteConnectComplete(IAsyncResult result)
        {
            WriteAsyncState ar = (WriteAsyncState)result.AsyncState;

            try
            {
                ar.Session.EndConnect(result);

                // verify that the session did not change unexpectedly.
                if (!Object.ReferenceEquals(ar.Session, Session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // Encoding waits until the connection has completed because it uses the Session's
                // message context.
                new BinaryEncoder(ar.Stream, Session.MessageContext).WriteEncodeable(null, ar.TrustList, null);

                ar.Stream.Position = 0;
                ar.Buffer = new byte[ar.BlockSize];

                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add((byte)(OpenFileMode.Write | OpenFileMode.EraseExisting));

                ServiceClient.BeginCall(
                    ar.Session,
                    TrustListId,
                    MethodIds.FileType_Open,
                    inputArguments,
                    null,
                    OnWriteCallComplete,
                    ar);
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
        }

        /// <summary>
        /// Called when the call to the method complete.
        /// </summary>
        /// <param name="result"></param>
        private void OnWriteCallComplete(IAsyncResult result)
        {
            WriteAsyncState ar = (WriteAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> operationResults;
                List<Variant> outputArguments;

                // complete the call.
                StatusCode error = ServiceClient.EndCall(
                    ar.Session,
                    result,
                    out operationResults,
                    out outputArguments);

                // verify that the session did not change unexpectedly.
                if (!Object.ReferenceEquals(ar.Session, Session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check for error.
                if (error.IsBad())
                {
                    ar.Fault(error);
                    return;
                }

                if (outputArguments == null || outputArguments.Count < 1)
                {
                    ar.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }

                ar.FileHandle = outputArguments[0].GetValue<uint>(0);
                // From here on any fault makes EndWrite send a plain FileType Close for this
                // handle, rather than CloseAndUpdate.
                ar.CloseRequired = true;

                // This starts the block loop. BeginWrite itself has no try block, so exceptions it
                // throws are caught here and fault the operation.
                BeginWrite(ar);
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
        }

        /// <summary>
        /// Called when the call to the method complete.
        /// </summary>
        /// <param name="result"></param>
        private void OnWriteDataComplete(IAsyncResult result)
        {
            WriteAsyncState ar = (WriteAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> operationResults;
                List<Variant> outputArguments;

                // complete the call.
                StatusCode error = ServiceClient.EndCall(
                    ar.Session,
                    result,
                    out operationResults,
                    out outputArguments);

                // verify that the session did not change unexpectedly.
                if (!Object.ReferenceEquals(ar.Session, Session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check for error.
                if (error.IsBad())
                {
                    ar.Fault(error);
                    return;
                }

                // FileType Write returns no output arguments, so only the status is checked before
                // the next block is sent.
                BeginWrite(ar);
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
        }

        /// <summary>
        /// Begins the asynchronous write of the next block.
        /// </summary>
        /// <param name="ar">The ar.</param>
        private void BeginWrite(WriteAsyncState ar)
        {
            // assign buffer.
            byte[] data = ar.Buffer;

            // read the data.
            List<Variant> inputArguments = new List<Variant>();

            // Stream.Read returns 0 only once all encoded bytes have been sent. That triggers
            // CloseAndUpdate instead of another Write.
            int bytesRead = ar.Stream.Read(data, 0, data.Length);

            if (bytesRead == 0)
            {
                inputArguments.Add(ar.FileHandle);

                // call the server.
                ServiceClient.BeginCall(
                    ar.Session,
                    TrustListId,
                    MethodIds.TrustListType_CloseAndUpdate,
                    inputArguments,
                    null,
                    OnWriteCloseComplete,
                    ar);
            }
            else
            {
                // check if all bytes were are transferred.
                if (bytesRead != ar.Buffer.Length)
                {
                    // The short final block is copied into an exact-size array, so the server
                    // receives only the bytes read and not the stale tail of the reused buffer.
                    // For example, 10000 bytes with BlockSize 4096 end with a 1808-byte block.
                    byte[] buffer = new byte[bytesRead];
                    Buffer.BlockCopy(data, 0, buffer, 0, bytesRead);
                    data = buffer;
                }

                inputArguments.Add(ar.FileHandle);
                inputArguments.Add(data);

                // call the server.
                ServiceClient.BeginCall(
                    ar.Session,
                    TrustListId,
                    MethodIds.FileType_Write,
                    inputArguments,
                    null,
                    OnWriteDataComplete,
                    ar);
            }
        }

        /// <summary>
        /// Called when the call to end the write complete.
        /// </summary>
        private void OnWriteCloseComplete(IAsyncResult result)
        {
            WriteAsyncState ar = (WriteAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> operationResults;
                List<Variant> outputArguments;

                // complete the call.
                StatusCode error = ServiceClient.EndCall(
                    ar.Session,
                    result,
                    out operationResults,
                    out outputArguments);

                // verify that the session did not change unexpectedly.
                if (!Object.ReferenceEquals(ar.Session, Session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check for error.
                if (error.IsBad())
                {
                    ar.Fault(error);
                    return;
                }

                if (outputArguments == null || outputArguments.Count < 1)
                {
                    ar.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }

                // Cleared only after CloseAndUpdate has succeeded. If it fails, the flag stays set
                // and EndWrite closes the handle.
                ar.CloseRequired = false;
                // The first output argument tells whether the server must restart to apply the
                // change. A value that is not a bool reads as false.
                ar.RestartRequired = outputArguments[0].GetValue<bool>(false);
                ar.OperationCompleted();
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
        }
        #endregion
        
        #region AddCertificate Methods
        /// <summary>
        /// Adds the specified certificate to the trust list.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <param name="isTrustedCertificate">True if the certificate should be added to the trusted certificates.</param>
        public void AddCertificate(byte[] certificate, bool isTrustedCertificate)
        {
            IAsyncResult result = BeginAddCertificate(certificate, isTrustedCertificate, null, null);

            EndAddCertificate(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to adds the specified certificate to the trust list.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <param name="isTrustedCertificate">True if the certificate should be added to the trusted certificates.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        public IAsyncResult BeginAddCertificate(
            byte[] certificate,
            bool isTrustedCertificate,
            AsyncCallback callback,
            object callbackData)
        {
            AddCertificateAsyncState result = new AddCertificateAsyncState(callback, callbackData, DefaultTimeout)
            {
                Session = Session,
                Certificate = certificate,
                IsTrustedCertificate = isTrustedCertificate
            };

            if (!IsConnected)
            {
                BeginConnect(OnAddCertificateConnectComplete, result);
                result.Session = Session;
                return result;
            }

            try
            {
                List<Variant> inputArguments = new List<Variant>();
                // The certificate bytes and the trusted flag are sent in the order AddCertificate
                // expects.
                inputArguments.Add(result.Certificate);
                inputArguments.Add(result.IsTrustedCertificate);

                ServiceClient.BeginCall(
                    result.Session,
                    TrustListId,
                    MethodIds.TrustListType_AddCertificate,
                    inputArguments,
                    null,
                    OnAddCertificateCallComplete,
                    result);
            }
            catch (Exception e)
            {
                result.Fault(e);
            }

            return result;
        }

        /// <summary>
        /// Waits for the add to complete.
        /// </summary>
        /// <param name="result">A object containing the result of the add operation.</param>
        public void EndAddCertificate(IAsyncResult result)
        {
            AddCertificateAsyncState ar = result as AddCertificateAsyncState;

            // This is also thrown when result is non-null but comes from a different Begin method.
            if (!(result is AddCertificateAsyncState))
            {
                throw new ArgumentNullException(nameof(result));
            }

            AsyncResultBase.WaitForComplete(ar);
        }

        private class AddCertificateAsyncState : AsyncResultBase
        {
            #region Public Fields
            public Session Session;
            public byte[] Certificate;
            public bool IsTrustedCertificate;
            #endregion

            #region Constructors
            /// <summary>
            /// Initializes an instance of the class.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="callbackData">The callback data.</param>
            /// <param name="timeout"></param>
            public AddCertificateAsyncState(AsyncCallback callback, object callbackData, int timeout) : base(callback, callbackData, timeout)
            {
            }
            #endregion
        }

        /// <summary>
        /// Called when the connection to the server completes.
        /// </summary>
        private void OnAddCertificateConnectComplete(IAsyncResult result)
        {
            AddCertificateAsyncState ar = (AddCertificateAsyncState)result.AsyncState;

            try
            {
                ar.Session.EndConnect(result);

                // verify that the session did not change unexpectedly.
                if (!Object.ReferenceEquals(ar.Session, Session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(ar.Certificate);
                inputArguments.Add(ar.IsTrustedCertificate);

                ServiceClient.BeginCall(
                    ar.Session,
                    TrustListId,
                    MethodIds.TrustListType_AddCertificate,
                    inputArguments,
                    null,
                    OnAddCertificateCallComplete,
                    ar);
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
        }

        /// <summary>
        /// Called when the call to the method complete.
        /// </summary>
        private void OnAddCertificateCallComplete(IAsyncResult result)
        {
            AddCertificateAsyncState ar = (AddCertificateAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> operationResults;
                List<Variant> outputArguments;

                // complete the call.
                StatusCode error = ServiceClient.EndCall(
                    ar.Session,
                    result,
                    out operationResults,
                    out outputArguments);

                // verify that the session did not change unexpectedly.
                if (!Object.ReferenceEquals(ar.Session, Session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check for error.
                if (error.IsBad())
                {
                    ar.Fault(error);
                    return;
                }

                // AddCertificate returns no outputs, so a good status completes the operation.
                ar.OperationCompleted();
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
        }
        #endregion

        #region RemoveCertificate Methods
        /// <summary>
        /// Removes a certificate from the trust list.
        /// </summary>
        /// <param name="thumbprint">The thumbprint of the certificate to remove.</param>
        /// <param name="isTrustedCertificate">True if the certificate should be removed from the trusted certificates.</param>
        public void RemoveCertificate(string thumbprint, bool isTrustedCertificate)
        {
            IAsyncResult result = BeginRemoveCertificate(thumbprint, isTrustedCertificate, null, null);

            EndRemoveCertificate(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to remove a certificate from the trust list.
        /// </summary>
        /// <param name="thumbprint">The thumbprint.</param>
        /// <param name="isTrustedCertificate">True if the certificate should be removed from the trusted certificates.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        public IAsyncResult BeginRemoveCertificate(
            string thumbprint,
            bool isTrustedCertificate,
            AsyncCallback callback,
            object callbackData)
        {
            RemoveCertificateAsyncState result = new RemoveCertificateAsyncState(callback, callbackData, DefaultTimeout)
            {
                Session = Session,
                Thumbprint = thumbprint,
                IsTrustedCertificate = isTrustedCertificate
            };

            if (!IsConnected)
            {
                BeginConnect(OnRemoveCertificateConnectComplete, result);
                result.Session = Session;
                return result;
            }

            try
            {
                List<Variant> inputArguments = new List<Variant>();
                // The certificate is removed by thumbprint, not by its bytes. The flag selects the
                // trusted or the issuer part of the list.
                inputArguments.Add(result.Thumbprint);
                inputArguments.Add(result.IsTrustedCertificate);

                ServiceClient.BeginCall(
                    result.Session,
                    TrustListId,
                    MethodIds.TrustListType_RemoveCertificate,
                    inputArguments,
                    null,
                    OnRemoveCertificateCallComplete,
                    result);
            }
            catch (Exception e)
            {
                result.Fault(e);
            }

            return result;
        }

        /// <summary>
        /// Waits for the operation to complete.
        /// </summary>
        /// <param name="result">A object containing the result of the operation.</param>
        public void EndRemoveCertificate(IAsyncResult result)
        {
            RemoveCertificateAsyncState ar = result as RemoveCertificateAsyncState;

            // This is also thrown when result is non-null but comes from a different Begin method.
            if (!(result is RemoveCertificateAsyncState))
            {
                throw new ArgumentNullException(nameof(result));
            }

            AsyncResultBase.WaitForComplete(ar);
        }

        private class RemoveCertificateAsyncState : AsyncResultBase
        {
            #region Public Fields
            public Session Session;
            public string Thumbprint;
            public bool IsTrustedCertificate;
            #endregion

            #region Constructors
            /// <summary>
            /// Initializes an instance of the class.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="callbackData">The callback data.</param>
            /// <param name="timeout"></param>
            public RemoveCertificateAsyncState(AsyncCallback callback, object callbackData, int timeout) : base(callback, callbackData, timeout)
            {
            }
            #endregion
        }

        /// <summary>
        /// Called when the connection to the server completes.
        /// </summary>
        private void OnRemoveCertificateConnectComplete(IAsyncResult result)
        {
            RemoveCertificateAsyncState ar = (RemoveCertificateAsyncState)result.AsyncState;

            try
            {
                ar.Session.EndConnect(result);

                // verify that the session did not change unexpectedly.
                if (!Object.ReferenceEquals(ar.Session, Session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(ar.Thumbprint);
                inputArguments.Add(ar.IsTrustedCertificate);

                ServiceClient.BeginCall(
                    ar.Session,
                    TrustListId,
                    MethodIds.TrustListType_RemoveCertificate,
                    inputArguments,
                    null,
                    OnRemoveCertificateCallComplete,
                    ar);
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
        }

        /// <summary>
        /// Called when the call to the method complete.
        /// </summary>
        private void OnRemoveCertificateCallComplete(IAsyncResult result)
        {
            RemoveCertificateAsyncState ar = (RemoveCertificateAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> operationResults;
                List<Variant> outputArguments;

                // complete the call.
                StatusCode error = ServiceClient.EndCall(
                    ar.Session,
                    result,
                    out operationResults,
                    out outputArguments);

                // verify that the session did not change unexpectedly.
                if (!Object.ReferenceEquals(ar.Session, Session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check for error.
                if (error.IsBad())
                {
                    ar.Fault(error);
                    return;
                }

                ar.OperationCompleted();
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
        }
        #endregion
        
        #region Task-based Async Methods

        /// <summary>
        /// Asynchronously read the trust list.
        /// </summary>
        /// <param name="masks">A bit mask identifying which parts of the trust list to return.</param>
        /// <param name="blockSize">The number of bytes to read per call. Zero indicates that the <see cref="DefaultBlockSize"/> should be used.</param>
        public Task<TrustListDataType> ReadAsync(TrustListMasks masks, int blockSize)
        {
            // FromAsync supplies the callback and a null state. The task ends when the operation
            // invokes its callback.
            return Task.Factory.FromAsync<TrustListMasks, int, TrustListDataType>(BeginRead, EndRead, masks, blockSize, null);
        }

        /// <summary>
        /// Asynchronous write the trust list.
        /// </summary>
        /// <param name="trustList">The data to write.</param>
        /// <param name="blockSize">The number of bytes to write per call. Zero indicates that the <see cref="DefaultBlockSize"/> should be used.</param>
        /// <returns>
        /// True if the server needed to restart to apply the trust list change.
        /// </returns>
        public Task<bool> WriteAsync(TrustListDataType trustList, int blockSize)
        {
            return Task.Factory.FromAsync<TrustListDataType, int, bool>(BeginWrite, EndWrite, trustList, blockSize, null);
        }
        
        /// <summary>
        /// Asynchronously adds the specified certificate to the trust list.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <param name="isTrustedCertificate">True if the certificate should be added to the trusted certificates.</param>
        /// <returns>A task which does not return a result.</returns>
        public Task AddCertificateAsync(byte[] certificate, bool isTrustedCertificate)
        {
            return Task.Factory.FromAsync<byte[], bool>(BeginAddCertificate, EndAddCertificate, certificate, isTrustedCertificate, null);
        }

        /// <summary>
        /// Asynchronously removes a certificate from the trust list.
        /// </summary>
        /// <param name="thumbprint">The thumbprint of the certificate to remove.</param>
        /// <param name="isTrustedCertificate">True if the certificate should be removed from the trusted certificates.</param>
        /// <returns>A task which does not return a result.</returns>
        public Task RemoveCertificateAsync(string thumbprint, bool isTrustedCertificate)
        {
            return Task.Factory.FromAsync<string, bool>(BeginRemoveCertificate, EndRemoveCertificate, thumbprint, isTrustedCertificate, null);
        }
        #endregion
    }
}
