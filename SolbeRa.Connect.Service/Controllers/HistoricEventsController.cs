/*
 * Serves the HistoricEvent view through its single action and logs each request through a logger
 * bound to this controller.
 */
using Microsoft.AspNetCore.Mvc;
using Serilog;

namespace SolbeRa.Connect.Service.Controllers
{
    public class HistoricEventsController : Controller
    {
        private static readonly ILogger _log = Log.ForContext<HistoricEventsController>();

        public IActionResult HistoricEvent()
        {
            _log.Information("HistoricEvent: Returning HistoricEvent view.");
            return View();
        }
    }
}
