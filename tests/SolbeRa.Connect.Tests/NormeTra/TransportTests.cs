using System.Net;
using System.Net.Sockets;
using NormeTra.UaBase;

namespace SolbeRa.Connect.Tests.NormeTra;

// The socket layer under DefaultTransportChannel/DefaultSecureChannel: chunking of encoded messages and UA TCP framing.
public class TransportTests
{
    [Fact]
    public void BufferStream_splits_a_message_into_chunks_with_room_for_header_and_padding_and_reads_it_back()
    {
        var data = Enumerable.Range(0, 210).Select(i => (byte)i).ToArray();
        var stream = new BufferStream(new BufferManager("test", 100), 100, 3, 24, 6);
        stream.Write(data, 0, data.Length);

        Assert.Equal(new[] { 70, 70, 70 }, stream.Buffers.Select(b => b.Count));
        Assert.All(stream.Buffers, b => Assert.Equal(24, b.Offset));
        var read = new byte[300];
        Assert.Equal(210, new BufferStream(stream.Buffers).Read(read, 0, read.Length));
        Assert.Equal(data, read.Take(210));

        var error = Assert.Throws<StatusException>(() => stream.Write(data, 0, 1));
        Assert.Equal(StatusCodes.BadEncodingLimitsExceeded, error.StatusCode.Code);
    }

    [Fact]
    public void TapTcpListener_delivers_whole_messages_and_closes_a_connection_that_announces_too_large_a_chunk()
    {
        using var listener = new TapTcpListener(new TcpProtocolListenerSettings { NetworkInterface = IPAddress.Loopback, Port = 4854, MaxMessageChunkSize = 64 });
        var received = new List<byte[]>();
        var closed = new TaskCompletionSource<StatusCode>();
        listener.MessageReceived += (_, e) => { lock (received) received.Add(e.Message.Body.ToArray()); };
        listener.ConnectionClosed += (_, e) => closed.TrySetResult(e.Error);
        listener.ListenAsync(CancellationToken.None).Wait();

        using var client = new TcpClient();
        client.Connect(IPAddress.Loopback, 4854);
        var socket = client.Client;
        byte[] message = [(byte)'M', (byte)'S', (byte)'G', (byte)'F', 12, 0, 0, 0, 1, 2, 3, 4];
        socket.Send(message, 0, 5, SocketFlags.None);
        Thread.Sleep(100);
        socket.Send(message, 5, 7, SocketFlags.None);
        socket.Send([(byte)'M', (byte)'S', (byte)'G', (byte)'F', 65, 0, 0, 0]);

        Assert.True(closed.Task.Wait(5000));
        Assert.Equal(StatusCodes.BadTcpMessageTooLarge, closed.Task.Result.Code);
        Assert.Equal(message, Assert.Single(received));
    }
}
