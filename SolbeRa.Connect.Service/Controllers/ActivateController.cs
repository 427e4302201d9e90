/*
 * Serves the Activate view through its one action and logs each request with a logger bound to
 * this controller.
 */
using Microsoft.AspNetCore.Mvc;
using Serilog;

namespace SolbeRa.Connect.Service.Controllers
{
    public class ActivateController : Controller
    {
        private static readonly ILogger _log = Log.ForContext<ActivateController>();

        public IActionResult Activate()
        {
            _log.Information("Activate: Returning Activate view.");
            return View();
        }
    }
}
