/*
 * Exposes the local activation record through three endpoints: a POST that activates the customer
 * with the portal and stores the result, a GET that returns the stored record, and a check that
 * reports whether one exists. A non-null record from the repository is what counts as activated,
 * so while a record exists, further activation attempts return Conflict. The portal URL and
 * credentials are read from the application settings service on each request.
 */
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using SolbeRa.Connect.Gateway;
using Microsoft.AspNetCore.Mvc;
using Serilog;
using Serilog.Core;
using System;
using System.Net;

namespace SolbeRa.Connect.Service.Controllers.API
{
    [Route("api/activate")]
    [ApiController]
    public class ActivateAPIModule : ControllerBase
    {
        private readonly IApplicationSettingsService _applicationSettingsService;
        private readonly IActivateRepository _activateRepository;
        private static readonly Serilog.ILogger _log = Serilog.Log.ForContext<ActivateAPIModule>();

        public ActivateAPIModule(IApplicationSettingsService applicationSettingsService, IActivateRepository activateRepository)
        {
            _applicationSettingsService = applicationSettingsService;
            _activateRepository = activateRepository;
        }

        /// <summary>
        /// The already-activated check runs before field validation, so once a record exists, even
        /// an incomplete request gets 409 rather than 400. The record is saved only after the
        /// portal reports success, so a failed portal call leaves nothing stored and a later
        /// attempt passes the Conflict check again. The HttpStatusCode is returned as response
        /// data, not as the HTTP status.
        /// </summary>
        [HttpPost]
        public HttpStatusCode ActivateCustomer(Activate activate)
        {
            try
            {
                var databasePath = _applicationSettingsService.GetDatabasePath();
                var portalGateway = new PortalGateway(_applicationSettingsService.Get<string>("PortalUrl"));

                var activated = _activateRepository.Get(databasePath);
                if (activated != null)
                {
                    _log.Warning("ActivateCustomer: Activation attempt failed - customer is already activated.");
                    return HttpStatusCode.Conflict;
                }

                if (string.IsNullOrEmpty(activate.CustomerCode) || string.IsNullOrEmpty(activate.PlantCode))
                {
                    _log.Warning("ActivateCustomer: Activation attempt failed - missing CustomerCode or PlantCode.");
                    return HttpStatusCode.BadRequest;
                }

                _log.Information("ActivateCustomer: Attempting to activate customer with ConnectorId={ConnectorId}.", activate.ConnectorId);

                // The portal's answer is written onto the incoming object, so the saved record
                // carries IsActivated set to true.
                activate.IsActivated = portalGateway.ActivateCustomer(
                    activate,
                    _applicationSettingsService.Get<string>("PortalAppId"),
                    _applicationSettingsService.Get<string>("PortalAppSecret")
                );

                if (!activate.IsActivated)
                {
                    _log.Error("ActivateCustomer: Activation failed via PortalGateway for ConnectorId={ConnectorId}.", activate.ConnectorId);
                    return HttpStatusCode.InternalServerError;
                }

                _activateRepository.Save(databasePath, activate);
                _log.Information("ActivateCustomer: Customer activated and saved successfully. ConnectorId={ConnectorId}.", activate.ConnectorId);
                return HttpStatusCode.OK;
            }
            catch (Exception ex)
            {
                _log.Error(ex, "ActivateCustomer: Exception occurred during customer activation.");
                return HttpStatusCode.InternalServerError;
            }
        }

        /// <summary>
        /// Returns null both when no record is stored and when the lookup throws, so a caller
        /// cannot tell these two cases apart from the result.
        /// </summary>
        [HttpGet]
        public Activate GetActivatedCustomer()
        {
            try
            {
                Activate Activate = _activateRepository.Get(_applicationSettingsService.GetDatabasePath());

                _log.Information("GetActivatedCustomer: Fetched activated customer data successfully.");
                return Activate;
            }
            catch (Exception ex)
            {
                _log.Error(ex, "GetActivatedCustomer: Error occurred while fetching activated customer.");
                return null;
            }
        }

        /// <summary>
        /// Uses the same rule as the activation guard, where a non-null record means activated; any
        /// error is reported as false.
        /// </summary>
        [HttpGet("check")]
        public bool CheckActivatedCustomer()
        {
            try
            {
                Activate Activate = _activateRepository.Get(_applicationSettingsService.GetDatabasePath());
                _log.Information("CheckActivatedCustomer: Activation check result - IsActivated={IsActivated}.", Activate != null);
                return Activate != null;
            }
            catch (Exception ex)
            {
                _log.Error(ex, "CheckActivatedCustomer: Error occurred while checking activated customer.");
                return false;
            }
        }
    }
}
