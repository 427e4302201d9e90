/*
 * Routes the site root by whether the machine-level connector id environment variable is set. It
 * also serves the privacy page and an error page that shows the current request id.
 */
using SolbeRa.Connect.Service.Models;
using Microsoft.AspNetCore.Mvc;
using Serilog;
using System.Diagnostics;

namespace SolbeRa.Connect.Service.Controllers
{
    public class HomeController : Controller
    {
        private static readonly ILogger _log = Log.ForContext<HomeController>();

        public IActionResult Index()
        {
            ViewBag.BuildType = "lite_release";
            // This is the same machine-scope variable that AccountController's Login sends to the
            // portal. A non-empty value leads to the account Login form, and null or empty leads
            // to LiteIndex.
            var LWConnectorId = Environment.GetEnvironmentVariable("LWConnectorID", EnvironmentVariableTarget.Machine);
            if (!string.IsNullOrEmpty(LWConnectorId))
            {
                _log.Information("Index: ConnectorId found. Redirecting to Login. ConnectorId={ConnectorId}.", LWConnectorId);
                return RedirectToAction("Login", "Account");
            }
            else
            {
                _log.Warning("Index: ConnectorId not set. Redirecting to LiteIndex.");
                return RedirectToAction("LiteIndex", "Account");
            }
        }

        public IActionResult Privacy()
        {
            _log.Information("Privacy: Returning Privacy view.");
            return View();
        }

        /// <summary>
        /// Caching is disabled so each error page shows the id of the request that failed.
        /// </summary>
        [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
        public IActionResult Error()
        {
            // Uses the current Activity id when tracing is active, and otherwise the trace
            // identifier ASP.NET Core assigns to the request.
            _log.Error("Error: An error occurred. RequestId={RequestId}.", Activity.Current?.Id ?? HttpContext.TraceIdentifier);
            return View(new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier });
        }
    }
}
