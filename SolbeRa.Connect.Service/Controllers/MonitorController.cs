/*
 * Serves the Monitor view through its single action and logs each request through a logger bound
 * to this controller.
 */
using Microsoft.AspNetCore.Mvc;
using Serilog;

namespace SolbeRa.Connect.Service.Controllers
{
    public class MonitorController : Controller
    {
        private static readonly ILogger _log = Log.ForContext<MonitorController>();

        public IActionResult Monitor()
        {
            _log.Information("Monitor: Returning Monitor view.");
            return View();
        }
    }
}
