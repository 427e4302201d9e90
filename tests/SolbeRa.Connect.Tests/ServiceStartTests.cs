using System.Net;
using SolbeRa.Connect.Tests.Support;

namespace SolbeRa.Connect.Tests;

public class ServiceStartTests
{
    [Fact]
    public void ServiceStartsItsPipelineAndRedirectsTheRootToLiteIndex()
    {
        using var service = ServiceProcess.Start(5301);
        var response = service.Http.GetAsync("/").Result;
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Assert.Equal("/Account/LiteIndex", response.Headers.Location!.OriginalString);
        Thread.Sleep(1000);
        var logs = service.Logs();
        Assert.Contains("All pipeline modules started successfully", logs);
        Assert.DoesNotContain("[Error]", logs);
    }
}
