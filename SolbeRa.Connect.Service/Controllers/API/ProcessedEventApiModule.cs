/*
 * Lists and stores processed events over HTTP under api/processedEvent, keeping a separate store
 * for each machine. Both actions build that store's path by appending "\machine\<id>" to the
 * configured database path and pass it to the processed-event repository. Failures are logged and
 * rethrown as a plain Exception that carries only the original message.
 */
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using Microsoft.AspNetCore.Mvc;
using Serilog;
using System.Net;

namespace SolbeRa.Connect.Service.Controllers.API
{
    [Route("api/processedEvent")]
    [ApiController]
    public class ProcessedEventAPIModule : ControllerBase
    {
        /// <summary>
        /// A single static logger is shared by all requests, tagged with this controller as source
        /// context.
        /// </summary>
        private static readonly ILogger _log = Log.ForContext<ProcessedEventAPIModule>();

        public IApplicationSettingsService _applicationSettingsService;
        public IProcessedEventRepository _processedEventRepository;

        public ProcessedEventAPIModule(IApplicationSettingsService applicationSettingsService, IProcessedEventRepository processedEventRepository)
        {
            _applicationSettingsService = applicationSettingsService;
            _processedEventRepository = processedEventRepository;
        }

        [HttpGet]
        public List<ProcessedEvent> GetProcessedEvent(int machineId, DateTime from, DateTime to, int pageNumber, int pageSize)
        {
            // If either paging value is zero, the request is treated as unpaged and becomes page 1
            // with int.MaxValue as the size. For example, pageNumber 3 with pageSize 0 still
            // becomes page 1.
            if (pageSize == 0 || pageNumber == 0)
            {
                pageSize = int.MaxValue;
                pageNumber = 1;
            }

            // Stays null when machineId is zero or negative, so the caller gets a null body, which
            // ASP.NET Core sends as 204 by default.
            List<ProcessedEvent> processedEvents = null;

            try
            {
                if (machineId > 0)
                {
                    // For machine 7 this gives "<database path>\machine\7". The backslash is
                    // written literally, not taken from the platform's separator.
                    string dbPath = _applicationSettingsService.GetDatabasePath() + string.Format(@"\machine\{0}", machineId);

                    _log.Information("GetProcessedEvent: Fetching events for MachineId={MachineId}, From={From}, To={To}, Page={PageNumber}, PageSize={PageSize}.",
                        machineId, from, to, pageNumber, pageSize);

                    processedEvents = _processedEventRepository.GetAll(dbPath, from, to, pageNumber, pageSize);

                    _log.Information("GetProcessedEvent: Retrieved {Count} events for MachineId={MachineId}.",
                        processedEvents?.Count ?? 0, machineId);
                }
                else
                {
                    _log.Warning("GetProcessedEvent: Invalid MachineId={MachineId}. Skipping fetch.", machineId);
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, "GetProcessedEvent: Error occurred while getting processed events for MachineId={MachineId}.", machineId);
                throw new Exception(ex.Message);
            }

            return processedEvents;
        }

        [HttpPost]
        public HttpStatusCode SaveProcessedEvent(ProcessedEvent processedEvent)
        {
            try
            {
                // The MachineId on the posted event picks the store. It is not checked here, so
                // zero or a negative id still builds a path.
                string dbPath = _applicationSettingsService.GetDatabasePath() + string.Format(@"\machine\{0}", processedEvent.MachineId);

                _log.Information("SaveProcessedEvent: Saving processed event for MachineId={MachineId}.", processedEvent.MachineId);

                _processedEventRepository.Insert(dbPath, processedEvent);

                _log.Information("SaveProcessedEvent: Processed event saved successfully for MachineId={MachineId}.", processedEvent.MachineId);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "SaveProcessedEvent: Error occurred while saving processed event for MachineId={MachineId}.", processedEvent.MachineId);
                throw new Exception(ex.Message);
            }

            return HttpStatusCode.OK;
        }
    }
}
