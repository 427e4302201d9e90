/*
 * Returns every device type from the device type service under GET api/deviceType. It returns 404
 * with a text message when the service gives null or an empty list, and 500 with a plain text body
 * when the service throws.
 */
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;

namespace SolbeRa.Connect.Service.Controllers.API
{
    [Route("api/deviceType")]
    [ApiController]
    public class DeviceTypeAPIModule : ControllerBase
    {
        private readonly IDeviceTypeService _deviceTypeService;
        private static readonly Serilog.ILogger _log = Serilog.Log.ForContext<DeviceTypeAPIModule>();

        public DeviceTypeAPIModule(IDeviceTypeService deviceTypeService)
        {
            _deviceTypeService = deviceTypeService;
        }

        /// <summary>
        /// ActionResult&lt;List&lt;DeviceType&gt;&gt; lets the success path return the list through
        /// Ok, while the other paths return status results with string bodies.
        /// </summary>
        [HttpGet]
        public ActionResult<List<DeviceType>> GetAll()
        {
            try
            {
                _log.Information("GetAll: Fetching all device types.");

                var deviceTypes = _deviceTypeService.GetAll();

                if (deviceTypes == null || deviceTypes.Count == 0)
                {
                    _log.Warning("GetAll: No device types found.");
                    return NotFound("No device types available.");
                }

                _log.Information("GetAll: Retrieved {Count} device types.", deviceTypes.Count);
                return Ok(deviceTypes);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "GetAll: Error while fetching device types.");
                return StatusCode(500, "Internal server error");
            }
        }
    }
}
