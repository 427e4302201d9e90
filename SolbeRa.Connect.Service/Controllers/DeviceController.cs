/*
 * Gives the device pages, each through a parameterless action that logs its own name and returns
 * the view of the same name. LiteMachine is where AccountController's Login sends users after
 * portal sync.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using Serilog;

namespace SolbeRa.Connect.Service.Controllers
{
    public class DeviceController : Controller
    {
        private static readonly ILogger _log = Log.ForContext<DeviceController>();

        public ActionResult Machine()
        {
            _log.Information("Machine: Returning Machine view.");
            return View();
        }

        public ActionResult LiteMachine()
        {
            _log.Information("LiteMachine: Returning LiteMachine view.");
            return View();
        }

        public ActionResult Create()
        {
            _log.Information("Create: Returning Create view.");
            return View();
        }

        /// <summary>
        /// Despite its name, Save takes no input and stores nothing here; it only renders the Save
        /// view.
        /// </summary>
        public ActionResult Save()
        {
            _log.Information("Save: Returning Save view.");
            return View();
        }

        public ActionResult LiteEdit()
        {
            _log.Information("LiteEdit: Returning LiteEdit view.");
            return View();
        }

        public ActionResult ChangePass()
        {
            _log.Information("ChangePass: Returning ChangePass view.");
            return View();
        }
    }
}
