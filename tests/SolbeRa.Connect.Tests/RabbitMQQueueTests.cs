using System.Diagnostics;
using SolbeRa.Connect.Common;
using SolbeRa.Connect.Contracts.Model;
using SolbeRa.Connect.Data.Contracts.Model;
using SolbeRa.Connect.RabbitMQService;

namespace SolbeRa.Connect.Tests;

// The RabbitMQ queues as BaseDeviceConnector and RawEventSaveService create them, on Debian's rabbitmq-server
// (started by .ci/run on 127.0.0.1 with the user of appsettings.json).
public class RabbitMQQueueTests
{
    private static RabbitMQSettings Settings() => new(new RabbitMQServer { Url = "localhost", UserName = "solbera", Password = "solbera" });

    private static RawEvent Receive(string queue, Action send)
    {
        var received = new TaskCompletionSource<RawEvent>();
        var dequeue = new RabbitMQDequeueService { RabbitMQSettings = Settings() };
        dequeue.Start(queue);
        dequeue.SubscribeToMessage((_, e) => received.TrySetResult(SerializationHelper.FromByteArray<RawEvent>(e.Data)));
        try
        {
            send();
            return received.Task.Wait(TimeSpan.FromSeconds(30)) ? received.Task.Result : null;
        }
        finally { dequeue.Stop(); }
    }

    private static void Broker(string action) => Process.Start("rabbitmqctl", action)!.WaitForExit();

    [Fact]
    public void AnEventIsCarriedFromTheEnqueueToTheDequeueService()
    {
        var queue = "SolbeRaConnect_test_" + Guid.NewGuid().ToString("N");
        var enqueue = new RabbitMQEnqueueService { RabbitMQSettings = Settings() };
        enqueue.Start(queue);
        var got = Receive(queue, () => enqueue.Enqueue(new RawEvent { MachineId = 7, DataReceived = "spindle on" }));
        enqueue.Stop();
        Assert.Equal(7, got.MachineId);
        Assert.Equal("spindle on", got.DataReceived);
    }

    [Fact]
    public void WithTheBrokerStoppedEnqueueFailsAndCarriesAgainOnceItIsBack()
    {
        var queue = "SolbeRaConnect_test_" + Guid.NewGuid().ToString("N");
        Broker("stop_app");
        try
        {
            var down = new RabbitMQEnqueueService { RabbitMQSettings = Settings() };
            down.Start(queue);
            var error = Assert.Throws<ApplicationException>(() => down.Enqueue(new RawEvent { MachineId = 1 }));
            Assert.Equal("Unable to establish connection to RabbitMQ", error.Message);
        }
        finally { Broker("start_app"); }

        var enqueue = new RabbitMQEnqueueService { RabbitMQSettings = Settings() };
        enqueue.Start(queue);
        Assert.Equal("back", Receive(queue, () => enqueue.Enqueue(new RawEvent { DataReceived = "back" })).DataReceived);
        enqueue.Stop();
    }
}
