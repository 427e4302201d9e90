using System.Diagnostics;

namespace SolbeRa.Connect.Tests;

// UseRabbitMQ true: a started machine's events pass through Debian's rabbitmq-server (started by .ci/run on 127.0.0.1
// with the user of appsettings.json): connector -> queue -> processor -> queue -> processed-event database.
public class RabbitMQTests
{
    [Fact]
    public void AStartedMachinesRawAndProcessedEventsPassThroughTheBroker()
    {
        // A random suffix keeps queue names of earlier runs and other tests on the shared broker
        // apart.
        var queue = "SolbeRaConnectTest" + Guid.NewGuid().ToString("N")[..8] + "_";
        using var run = new MTConnectHaasTests.HaasRun(5151, 5251, serviceSettings: s => { s["UseRabbitMQ"] = true; s["QueueName"] = queue; });
        run.WaitRaw("pltnum", "1");
        run.Set("rstat", "ACTIVE");
        run.WaitProcessed(70);

        var list = Process.Start(new ProcessStartInfo("rabbitmqctl", "-q list_queues name consumers") { RedirectStandardOutput = true })!;
        var queues = list.StandardOutput.ReadToEnd();
        list.WaitForExit();
        // The queue names are QueueName followed by "1", "RawEvent_1" and "ProcessEvent_1". Each
        // must have exactly one consumer.
        foreach (var name in new[] { queue + "1", queue + "RawEvent_1", queue + "ProcessEvent_1" })
            Assert.Matches($@"(?m)^{name}\s+1\s*$", queues);
    }

    // A machine started while the broker is down is read by its processor once the broker is back.
    [Fact]
    public void AMachineStartedDuringABrokerOutageDeliversOnceTheBrokerIsBack()
    {
        static void Broker(string command) => Process.Start("rabbitmqctl", "-q " + command)!.WaitForExit();
        var queue = "SolbeRaConnectTest" + Guid.NewGuid().ToString("N")[..8] + "_";
        // The broker is stopped before the service starts. The finally block restarts it so later
        // tests find it running even if this test fails.
        Broker("stop_app");
        try
        {
            using var run = new MTConnectHaasTests.HaasRun(5152, 5252, serviceSettings: s => { s["UseRabbitMQ"] = true; s["QueueName"] = queue; });
            // This gives the service time to start and fail to reach the broker.
            Thread.Sleep(5000);
            Broker("start_app");
            // This blocks until the broker accepts connections again.
            Broker("await_startup");
            run.Set("rstat", "ACTIVE");
            run.WaitProcessed(70, 90);
        }
        finally
        {
            Broker("start_app");
        }
    }
}
