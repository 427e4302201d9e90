#region Using Directives

using System;
using System.IO;

using NormeTra.UaBase;
#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// Provides access to methods defined in the OPC UA File type.
    /// </summary>
    /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Constructor[(count(Parameter) = 1) and (Parameter[@name='model' and @type='NormeTra.UaClient.FileMethodHelper']) and (@access='public') and not(contains(@exclude,'.NETStandard'))]/*" />
    /// <exclude />
    public class FileObjectStream : System.IO.Stream
    {
        #region Private Fields
        /// <summary>
        /// Null once the stream is disposed. Every public member checks this field and throws
        /// ObjectDisposedException when it is null.
        /// </summary>
        private FileMethodHelper m_file;
        /// <summary>
        /// 0 means no server handle yet. The first position, seek, read or write opens the file and
        /// stores the handle here. A handle passed to the constructor is used as is, and this
        /// stream never opens the file itself.
        /// </summary>
        private uint m_fileHandle;
        /// <summary>
        /// Mode used when the file is opened lazily. Before the first open, BeginWrite may add the
        /// Write flag here, which also turns CanWrite on.
        /// </summary>
        private FileAccessModes m_accessMode;
        #endregion

        #region Constructors
        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Constructor[(count(Parameter) = 1) and (Parameter[@name='model' and @type='NormeTra.UaClient.FileMethodHelper']) and (@access='public') and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public FileObjectStream(FileMethodHelper model) : this(model, FileAccessModes.Read)
        {
        }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Constructor[(count(Parameter) = 2) and (Parameter[@name='model' and @type='NormeTra.UaClient.FileMethodHelper']) and (position() = 2 and @access='public') and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public FileObjectStream(FileMethodHelper model, FileAccessModes accessMode)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            m_file = model;
            m_accessMode = accessMode;
        }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Constructor[(count(Parameter) = 3) and (Parameter[@name='application' and @type='NormeTra.UaBase.ApplicationInstanceBase']) and (position() = 2 and @access='public') and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public FileObjectStream(ApplicationInstanceBase application, string endpointUrl, NodeId fileId) : this(application, endpointUrl, fileId, FileAccessModes.Read)
        {
        }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Constructor[(count(Parameter) = 4) and (Parameter[@name='application' and @type='NormeTra.UaBase.ApplicationInstanceBase']) and (position() = 2 and @access='public') and (position() = 4 and @access='public') and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public FileObjectStream(ApplicationInstanceBase application, string endpointUrl, NodeId fileId, FileAccessModes accessMode)
        {
            if (application == null)
            {
                throw new ArgumentNullException("application");
            }

            m_file = new FileMethodHelper(application) { EndpointUrl = endpointUrl, FileNodeId = fileId };
            m_accessMode = accessMode;
        }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Constructor[(count(Parameter) = 2) and (Parameter[@name='session' and @type='NormeTra.UaClient.Session']) and (position() = 2 and @access='public') and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public FileObjectStream(Session session, NodeId fileId) : this(session, fileId, FileAccessModes.Read)
        {
        }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Constructor[(count(Parameter) = 3) and (Parameter[@name='session' and @type='NormeTra.UaClient.Session']) and (position() = 2 and @access='public') and (position() = 3 and @access='public') and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public FileObjectStream(Session session, NodeId fileId, uint fileHandle) : this(session, fileId, FileAccessModes.Read)
        {
            // 0 is the "not yet opened" marker, so it cannot be accepted as a real handle. The
            // access mode stays Read, so CanWrite reports false even though writes go through this
            // handle.
            if (fileHandle == 0)
            {
                throw new ArgumentException("fileHandle must not be 0", "fileHandle");
            }

            m_fileHandle = fileHandle;
        }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Constructor[(count(Parameter) = 3) and (Parameter[@name='session' and @type='NormeTra.UaClient.Session']) and (position() = 2 and @access='public') and (position() = 3 and @access='public') and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public FileObjectStream(Session session, NodeId fileId, FileAccessModes accessMode)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            m_file = new FileMethodHelper(session) { FileNodeId = fileId };
            m_accessMode = accessMode;
        }
        #endregion

        #region Protected Properties
        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Property[@name='File' and @access='protected' and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        protected FileMethodHelper File
        {
            get { return m_file; }
        }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Property[@name='FileHandle' and @access='protected' and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        protected uint FileHandle
        {
            get { return m_fileHandle; }
        }
        #endregion

        #region Stream Implementation
        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Property[@name='CanRead' and @access='public' and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public override bool CanRead
        {
            // Reported as true whatever the access mode is; reading is always attempted through
            // the server.
            get { return true; }
        }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Property[@name='CanSeek' and @access='public' and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public override bool CanSeek
        {
            get { return true; }
        }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Property[@name='CanTimeout' and @access='public' and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public override bool CanTimeout
        {
            get { return true; }
        }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Property[@name='CanWrite' and @access='public' and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public override bool CanWrite
        {
            // Taken from the flag, so it becomes true once the first BeginWrite on an unopened
            // stream adds Write to the mode.
            get { return (m_accessMode & FileAccessModes.Write) != 0; }
        }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Property[@name='Length' and @access='public' and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public override long Length
        {
            // Each access is a server round trip; the length is not cached.
            get { return GetLength(); }
        }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Property[@name='Position' and @access='public' and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public override long Position
        {
            get { return GetPosition(); }
            // Both the getter and the setter open the file on first use and are server calls
            // bounded by ReadTimeout.
            set { SetPosition(value); }
        }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Property[@name='ReadTimeout' and @access='public' and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public override int ReadTimeout { get; set; }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Property[@name='WriteTimeout' and @access='public' and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public override int WriteTimeout { get; set; }

        #region Private Methods
        /// <summary>
        /// Returns the length of the file.
        /// </summary>
        /// <returns>The length in bytes.</returns>
        private long GetLength()
        {
            if (m_file == null)
            {
                throw new ObjectDisposedException("FileObjectStream");
            }

            // The length needs no open handle, unlike the position.
            return m_file.GetLength(ReadTimeout);
        }

        /// <summary>
        /// Returns the position.
        /// </summary>
        /// <returns>The position in bytes.</returns>
        private long GetPosition()
        {
            if (m_file == null)
            {
                throw new ObjectDisposedException("FileObjectStream");
            }

            if (m_fileHandle == 0)
            {
                // Lazy synchronous open with the stream's access mode.
                m_fileHandle = m_file.Open(m_accessMode);
            }

            return (long)m_file.GetPosition(m_fileHandle, ReadTimeout);
        }

        /// <summary>
        /// Sets the position.
        /// </summary>
        /// <param name="position">The position in bytes.</param>
        private void SetPosition(long position)
        {
            if (m_file == null)
            {
                throw new ObjectDisposedException("FileObjectStream");
            }

            if (m_fileHandle == 0)
            {
                m_fileHandle = m_file.Open(m_accessMode);
            }

            m_file.SetPosition(m_fileHandle, (ulong)position, ReadTimeout);
        }
        #endregion

        #region Public Methods
        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Method[@name='Read' and @access='public' and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public override int Read(byte[] buffer, int offset, int count)
        {
            // A synchronous read is BeginRead followed by a blocking EndRead on the same state
            // object.
            IAsyncResult result = BeginRead(buffer, offset, count, null, null);
            return EndRead(result);
        }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Method[@name='BeginRead' and @access='public' and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, System.AsyncCallback callback, object state)
        {
            if (m_file == null)
            {
                throw new ObjectDisposedException("FileObjectStream");
            }

            if (buffer == null || buffer.Length == 0)
            {
                throw new ArgumentNullException("buffer");
            }

            if (offset > buffer.Length || offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset");
            }

            if (count > buffer.Length - offset || count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }

            // check timeout.
            int timeout = ReadTimeout;

            // Zero or a negative value means no per-stream timeout, so the helper's default
            // operation timeout applies.
            if (timeout <= 0)
            {
                timeout = m_file.DefaultRequestSettings.OperationTimeout;
            }

            // save operation state.
            ReadAsyncState state2 = new ReadAsyncState(callback, state, timeout);
            state2.Buffer = buffer;
            state2.Offset = offset;
            state2.BytesToRead = count;
            // One deadline covers both the open and the read, and the open callback passes on only
            // the time that is left. Example: with a 5000 ms timeout and an open that finishes
            // after 1200 ms, the read gets 3800 ms.
            state2.Deadline = DateTime.UtcNow.AddMilliseconds(timeout);

            // open file.
            if (m_fileHandle == 0)
            {
                // The read starts in OnReadOpenComplete once the handle is known. The same state
                // object is returned, so EndRead waits for the whole open-then-read chain.
                m_file.BeginOpen(m_accessMode, timeout, OnReadOpenComplete, state2);
                return state2;
            }

            // read file.
            try
            {
                m_file.BeginRead(m_fileHandle, state2.BytesToRead, timeout, OnReadDataComplete, state2);
            }
            catch (Exception e)
            {
                // A failure to start the request is recorded on the async result instead of being
                // thrown from BeginRead. The argument checks above still throw directly.
                state2.Fault(e);
            }

            return state2;
        }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Method[@name='EndRead' and @access='public' and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public override int EndRead(IAsyncResult asyncResult)
        {
            ReadAsyncState state = asyncResult as ReadAsyncState;

            if (asyncResult is not ReadAsyncState)
            {
                throw new ArgumentNullException("asyncResult");
            }

            // wait for the operation to complete.
            AsyncResultBase.WaitForComplete(state);

            // Stays 0 when the server returned no data.
            return state.BytesRead;
        }

        /// <summary>
        /// Completes the open operation and starts reading.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnReadOpenComplete(IAsyncResult result)
        {
            // get result.
            ReadAsyncState state = (ReadAsyncState)result.AsyncState;

            try
            {
                // The handle is stored before the timeout check, so later calls reuse it even if
                // this read then times out.
                m_fileHandle = m_file.EndOpen(result);

                // check for timeout.
                double timeout = (state.Deadline - DateTime.UtcNow).TotalMilliseconds;

                if (timeout <= 0)
                {
                    // The deadline already passed during the open. The operation faults here
                    // rather than starting a read with a non-positive timeout.
                    throw new System.TimeoutException();
                }

                // read file.
                m_file.BeginRead(m_fileHandle, state.BytesToRead, (int)timeout, OnReadDataComplete, state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }

        /// <summary>
        /// Completes the read operation.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnReadDataComplete(IAsyncResult result)
        {
            // get result.
            ReadAsyncState state = (ReadAsyncState)result.AsyncState;

            // complete operation.
            try
            {
                byte[] data = m_file.EndRead(result);

                if (data != null)
                {
                    // At most BytesToRead bytes are copied into the caller's buffer, starting at
                    // Offset.
                    System.Buffer.BlockCopy(data, 0, state.Buffer, state.Offset, (data.Length > state.BytesToRead)?state.BytesToRead:data.Length);

                    state.BytesRead = data.Length;
                }

                // complete the operation.
                state.OperationCompleted();
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Method[@name='Write' and @access='public' and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public override void Write(byte[] buffer, int offset, int count)
        {
            IAsyncResult result = BeginWrite(buffer, offset, count, null, null);
            EndWrite(result);
        }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Method[@name='BeginWrite' and @access='public' and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, System.AsyncCallback callback, object state)
        {
            if (m_file == null)
            {
                throw new ObjectDisposedException("FileObjectStream");
            }

            if (buffer == null || buffer.Length == 0)
            {
                throw new ArgumentNullException("buffer");
            }

            if (offset > buffer.Length || offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset");
            }

            if (count > buffer.Length - offset || count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }

            // extract bytes to be written.
            byte[] data = new byte[count];
            // The bytes are copied so the caller may reuse or change its buffer as soon as
            // BeginWrite returns. The copy holds exactly count bytes.
            System.Buffer.BlockCopy(buffer, offset, data, 0, count);

            // check timeout.
            int timeout = WriteTimeout;

            if (timeout <= 0)
            {
                timeout = m_file.DefaultRequestSettings.OperationTimeout;
            }

            // save operation state.
            WriteAsyncState state2 = new WriteAsyncState(callback, state, timeout);
            state2.Buffer = data;
            state2.BytesToWrite = count;
            // As with reads, one deadline covers both the open and the write.
            state2.Deadline = DateTime.UtcNow.AddMilliseconds(timeout);

            // open file.
            if (m_fileHandle == 0)
            {
                // This only affects a stream that has not opened the file yet. A handle that is
                // already open keeps the mode it was opened with.
                if ((m_accessMode & FileAccessModes.Write) == 0)
                {
                    m_accessMode |= FileAccessModes.Write;
                }

                m_file.BeginOpen(m_accessMode, timeout, OnWriteOpenComplete, state2);
                return state2;
            }

            // write file.
            try
            {
                m_file.BeginWrite(m_fileHandle, state2.Buffer, timeout, OnWriteDataComplete, state2);
            }
            catch (Exception e)
            {
                state2.Fault(e);
            }

            return state2;
        }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Method[@name='EndWrite' and @access='public' and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public override void EndWrite(IAsyncResult asyncResult)
        {
            WriteAsyncState state = asyncResult as WriteAsyncState;

            if (asyncResult is not WriteAsyncState)
            {
                throw new ArgumentNullException("asyncResult");
            }

            // wait for the operation to complete.
            AsyncResultBase.WaitForComplete(state);
        }

        /// <summary>
        /// Completes the open operation and starts writing.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnWriteOpenComplete(IAsyncResult result)
        {
            // get result.
            WriteAsyncState state = (WriteAsyncState)result.AsyncState;

            try
            {
                // The handle is kept even if the deadline check below faults the write.
                m_fileHandle = m_file.EndOpen(result);

                // check for timeout.
                double timeout = (state.Deadline - DateTime.UtcNow).TotalMilliseconds;

                if (timeout <= 0)
                {
                    throw new System.TimeoutException();
                }

                // write file.
                m_file.BeginWrite(m_fileHandle, state.Buffer, (int)timeout, OnWriteDataComplete, state);
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }

        /// <summary>
        /// Completes the write operation.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnWriteDataComplete(IAsyncResult result)
        {
            // get result.
            WriteAsyncState state = (WriteAsyncState)result.AsyncState;

            // complete operation.
            try
            {
                m_file.EndWrite(result);

                // An EndWrite that returns without an exception is taken as the whole buffer
                // written.
                state.BytesWritten = state.BytesToWrite;

                // complete the operation.
                state.OperationCompleted();
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Method[@name='Close' and @access='public' and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public override void Close()
        {
            // The server handle is closed before Dispose drops the helper, because the helper is
            // needed to issue the Close call.
            if (m_file != null && m_fileHandle != 0)
            {
                m_file.Close(m_fileHandle);
            }

            Dispose(true);
        }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Method[@name='Dispose' and @access='protected' and (count(Parameter) = 1) and (Parameter[@name='disposing' and @type='System.Boolean']) and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_file != null)
                {
                    // Setting the field to null is what marks the stream as disposed for all other
                    // members.
                    m_file.Dispose();
                    m_file = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Method[@name='Flush' and @access='public' and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public override void Flush()
        {
            // Nothing is buffered locally, so Flush only checks for disposal.
            if (m_file == null)
            {
                throw new ObjectDisposedException("FileObjectStream");
            }
        }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Method[@name='Seek' and @access='public' and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            if (m_file == null)
            {
                throw new ObjectDisposedException("FileObjectStream");
            }

            int timeout = ReadTimeout;

            if (timeout <= 0)
            {
                timeout = m_file.DefaultRequestSettings.OperationTimeout;
            }

            if (m_fileHandle == 0)
            {
                // Seek opens the file with the resolved timeout, unlike the lazy opens in
                // GetPosition and SetPosition.
                m_fileHandle = m_file.Open(m_accessMode, timeout);
            }

            // set absolute position from start.
            if (origin == System.IO.SeekOrigin.Begin)
            {
                if (offset < 0)
                {
                    throw new ArgumentOutOfRangeException("offset");
                }

                // The value returned is read back from the server, not the requested offset.
                m_file.SetPosition(m_fileHandle, (ulong)offset, timeout);
                return (long)m_file.GetPosition(m_fileHandle);
            }

            // set absolute position to be relative to and before the end of date.
            if (origin == System.IO.SeekOrigin.End)
            {
                if (offset > 0)
                {
                    throw new ArgumentOutOfRangeException("offset");
                }

                // Asks for the largest possible position and relies on the server placing it at
                // end of file, then reads that position back as the length. Example: for a
                // 100-byte file with offset -30, the final position is 70.
                m_file.SetPosition(m_fileHandle, (ulong)UInt64.MaxValue, timeout);
                long position = (long)m_file.GetPosition(m_fileHandle);

                // offset must be less than zero.
                position += offset;

                // position cannot be negative.
                if (position < 0)
                {
                    // Example: length 100 with offset -150 gives -50, which is clamped to 0.
                    position = 0;
                }

                m_file.SetPosition(m_fileHandle, (ulong)position, timeout);
                return (long)m_file.GetPosition(m_fileHandle);
            }

            // set absolute position to be relative to the current position.
            if (origin == System.IO.SeekOrigin.Current)
            {
                long position = (long)m_file.GetPosition(m_fileHandle);

                // Example: at position 10, an offset of -25 gives -15, which is clamped to 0.
                position += offset;

                // position cannot be negative.
                if (position < 0)
                {
                    position = 0;
                }

                m_file.SetPosition(m_fileHandle, (ulong)position, timeout);
                return (long)m_file.GetPosition(m_fileHandle);
            }

            // Only Begin, End and Current are handled.
            throw new ArgumentException("origin");
        }

        /// <include file="../CommonSetup.cs.xml" path="CommonSetup/Classes/Class[@name='FileObjectStream']/Method[@name='SetLength' and @access='public' and not(contains(@exclude,'.NETStandard'))]/*" />
        /// <exclude />
        public override void SetLength(long value)
        {
            if (m_file == null)
            {
                throw new ObjectDisposedException("FileObjectStream");
            }

            // The length cannot be changed through this stream. The disposal check comes first, so
            // a disposed stream reports that instead.
            throw new NotSupportedException();
        }
        #endregion
        #endregion

        #region ReadAsyncState Class
        /// <summary>
        /// State for one read: where the caller's bytes go, and the deadline shared by the open and
        /// the read.
        /// </summary>
        private class ReadAsyncState : AsyncResultBase
        {
            public DateTime Deadline;
            public int BytesToRead;
            public byte[] Buffer;
            public int Offset;
            public int BytesRead;

            public ReadAsyncState(System.AsyncCallback callback, object callbackData, int timeout) : base(callback, callbackData, timeout)
            {
            }
        }
        #endregion

        #region WriteAsyncState Class
        /// <summary>
        /// State for one write: a private copy of the data, and the deadline shared by the open and
        /// the write.
        /// </summary>
        private class WriteAsyncState : AsyncResultBase
        {
            public DateTime Deadline;
            public int BytesToWrite;
            public byte[] Buffer;
            public int BytesWritten;

            public WriteAsyncState(System.AsyncCallback callback, object callbackData, int timeout) : base(callback, callbackData, timeout)
            {
            }
        }
        #endregion
    }
}
