/*
 * Serves configuration pages: each parameterless action logs its name and renders the view that
 * shares the action's name. GetParameter turns a page file name such as PlcEvent.html into a
 * redirect to the matching action. The screen value must equal the action name plus .html,
 * compared case-sensitively; anything else, including a missing value, gives 404. Adding a page
 * takes a new action, its view, and a new branch in GetParameter.
 */
using SolbeRa.Connect.Connector;
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using RestSharp;
using Serilog;
using System.Management;
using System.Net.NetworkInformation;


namespace SolbeRa.Connect.Service.Controllers
{
    /// <summary>
    /// Derives from Controller rather than ControllerBase, so its actions can render Razor views
    /// through View().
    /// </summary>
    public class SettingsController : Controller
    {
        private static readonly Serilog.ILogger _log = Serilog.Log.ForContext<SettingsController>();

        /// <summary>
        /// View() with no name resolves the view by the current action name, so renaming this
        /// method also changes which view is rendered and which redirect target GetParameter must
        /// use.
        /// </summary>
        public IActionResult fanucFocas()
        {
            _log.Information("fanucFocas: Returning fanucFocas view.");
            return View();
        }

        public IActionResult fanucFocasIHM()
        {
            _log.Information("fanucFocasIHM: Returning fanucFocasIHM view.");
            return View();
        }

        /// <summary>
        /// Like every action here, this one takes no input and changes no state; it only logs and
        /// renders.
        /// </summary>
        public IActionResult MachineEvent()
        {
            _log.Information("MachineEvent: Returning MachineEvent view.");
            return View();
        }

        public IActionResult AdamEvents()
        {
            _log.Information("AdamEvents: Returning AdamEvents view.");
            return View();
        }

        public IActionResult MTConnect()
        {
            _log.Information("MTConnect: Returning MTConnect view.");
            return View();
        }

        public IActionResult WiseEvent()
        {
            _log.Information("WiseEvent: Returning WiseEvent view.");
            return View();
        }

        public IActionResult haasEvents()
        {
            _log.Information("haasEvents: Returning haasEvents view.");
            return View();
        }

        public IActionResult opcEvent()
        {
            _log.Information("opcEvent: Returning opcEvent view.");
            return View();
        }

        public IActionResult PlcEvent()
        {
            _log.Information("PlcEvent: Returning PlcEvent view.");
            return View();
        }

        public IActionResult ModbusSerialPort()
        {
            _log.Information("ModbusSerialPort: Returning ModbusSerialPort view.");
            return View();
        }

        /// <summary>
        /// ModbusTcpIp and ModbusTcpIpEvent are separate actions with separate views, each reached
        /// by its own screen string.
        /// </summary>
        public IActionResult ModbusTcpIp()
        {
            _log.Information("ModbusTcpIp: Returning ModbusTcpIp view.");
            return View();
        }

        public IActionResult ModbusTcpIpEvent()
        {
            _log.Information("ModbusTcpIpEvent: Returning ModbusTcpIpEvent view.");
            return View();
        }

        /// <summary>
        /// Reached from GetParameter only through the exact screen string MitsubushiEvent.html.
        /// </summary>
        public IActionResult MitsubushiEvent()
        {
            _log.Information("MitsubushiEvent: Returning MitsubushiEvent view.");
            return View();
        }

        public IActionResult DeltaDvpSeEvent()
        {
            _log.Information("DeltaDvpSeEvent: Returning DeltaDvpSeEvent view.");
            return View();
        }

        /// <summary>
        /// This name differs in letter case from DeltaDvpSeEvent, and GetParameter matches each
        /// screen string with its exact casing.
        /// </summary>
        public IActionResult DeltaDvpseEventTelemetry()
        {
            _log.Information("DeltaDvpseEventTelemetry: Returning DeltaDvpseEventTelemetry view.");
            return View();
        }

        public IActionResult BrotherHTTPEvents()
        {
            _log.Information("BrotherHTTPEvents: Returning BrotherHTTPEvents view.");
            return View();
        }

        public IActionResult MTConnectHucro()
        {
            _log.Information("MTConnectHucro: Returning MTConnectHucro view.");
            return View();
        }

        public IActionResult MTConnectHaas()
        {
            _log.Information("MTConnectHaas: Returning MTConnectHaas view.");
            return View();
        }

        public IActionResult MTConnectClient()
        {
            _log.Information("MTConnectClient: Returning MTConnectClient view.");
            return View();
        }

        public IActionResult MTConnectDMG()
        {
            _log.Information("MTConnectDMG: Returning MTConnectDMG view.");
            return View();
        }

        public IActionResult BrotheropcEvent()
        {
            _log.Information("BrotheropcEvent: Returning BrotheropcEvent view.");
            return View();
        }

        public IActionResult MTConnectMitsubushi()
        {
            _log.Information("MTConnectMitsubushi: Returning MTConnectMitsubushi view.");
            return View();
        }

        /// <summary>
        /// The last of the view actions; each one has a matching branch in GetParameter below.
        /// </summary>
        public IActionResult opcFoundation()
        {
            _log.Information("MTConnectMitsubushi: Returning opcFoundation view.");
            return View();
        }

      

        /// <summary>
        /// Attribute routing places this action at GET settings, and screen is bound from the
        /// request, typically the query string. For example, settings?screen=PlcEvent.html returns
        /// a redirect to the PlcEvent action, whose URL the routing system builds.
        /// </summary>
        [Route("settings")]
        [HttpGet]
        public IActionResult GetParameter(string screen)
        {
            _log.Information("GetParameter: Received screen={Screen}.", screen);

            // Each branch is an exact, ordinal comparison against one file name; branch order does
            // not affect the result because no two names are equal.
            if (screen == "fanucFocas.html")
            {
                return RedirectToAction("fanucFocas", "Settings");
            }
            else if (screen == "fanucFocasIHM.html")
            {
                return RedirectToAction("fanucFocasIHM", "Settings");
            }
            else if (screen == "MachineEvent.html")
            {
                return RedirectToAction("MachineEvent", "Settings");
            }
            else if (screen == "AdamEvents.html")
            {
                return RedirectToAction("AdamEvents", "Settings");
            }
            else if (screen == "MTConnect.html")
            {
                return RedirectToAction("MTConnect", "Settings");
            }
            else if (screen == "WiseEvent.html")
            {
                return RedirectToAction("WiseEvent", "Settings");
            }
            else if (screen == "haasEvents.html")
            {
                return RedirectToAction("haasEvents", "Settings");
            }
            else if (screen == "opcEvent.html")
            {
                return RedirectToAction("opcEvent", "Settings");
            }
            else if (screen == "PlcEvent.html")
            {
                return RedirectToAction("PlcEvent", "Settings");
            }
            else if (screen == "ModbusSerialPort.html")
            {
                return RedirectToAction("ModbusSerialPort", "Settings");
            }
            else if (screen == "BrotheropcEvent.html")
            {
                return RedirectToAction("BrotheropcEvent", "Settings");
            }
            else if (screen == "ModbusTcpIp.html")
            {
                return RedirectToAction("ModbusTcpIp", "Settings");
            }
            else if (screen == "ModbusTcpIpEvent.html")
            {
                return RedirectToAction("ModbusTcpIpEvent", "Settings");
            }
            else if (screen == "MitsubushiEvent.html")
            {
                return RedirectToAction("MitsubushiEvent", "Settings");
            }
            else if (screen == "DeltaDvpSeEvent.html")
            {
                return RedirectToAction("DeltaDvpSeEvent", "Settings");
            }
            else if (screen == "DeltaDvpseEventTelemetry.html")
            {
                return RedirectToAction("DeltaDvpseEventTelemetry", "Settings");
            }
            else if (screen == "BrotherHTTPEvents.html")
            {
                return RedirectToAction("BrotherHTTPEvents", "Settings");
            }
            else if (screen == "MTConnectHucro.html")
            {
                return RedirectToAction("MTConnectHucro", "Settings");
            }
            else if (screen == "MTConnectHaas.html")
            {
                return RedirectToAction("MTConnectHaas", "Settings");
            }
            else if (screen == "MTConnectClient.html")
            {
                return RedirectToAction("MTConnectClient", "Settings");
            }
            else if (screen == "MTConnectDMG.html")
            {
                return RedirectToAction("MTConnectDMG", "Settings");
            }
            else if (screen == "MTConnectMitsubushi.html")
            {
                return RedirectToAction("MTConnectMitsubushi", "Settings");
            }
            else if (screen == "opcFoundation.html")
            {
                return RedirectToAction("opcFoundation", "Settings");
            }

            else
            {
                // Reached for any unlisted name, for a name that differs only in letter case, and
                // for a null screen.
                _log.Warning("GetParameter: No matching screen found for Screen={Screen}.", screen);
                return NotFound();
            }
        }
    }

}
