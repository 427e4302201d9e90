/*
 * Lists and stores raw machine events over HTTP under /api/rawEvent, with a separate store for
 * each machine. Both actions append "\machine\<id>" to the configured database path and call the
 * raw-event repository with that path. Errors are logged and rethrown as a plain Exception that
 * carries only the original message.
 */
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Interface;
using SolbeRa.Connect.Data.Contracts.Model;
using Microsoft.AspNetCore.Mvc;
using Serilog;
using System.Net;

namespace SolbeRa.Connect.Service.Controllers.API
{
    [Route("/api/rawEvent")]
    [ApiController]
    public class RawEventAPIModule : ControllerBase
    {
        /// <summary>
        /// A single static logger is shared by all requests, tagged with this controller as source
        /// context.
        /// </summary>
        private static readonly ILogger _log = Log.ForContext<RawEventAPIModule>();

        private readonly IApplicationSettingsService _applicationSettingsService;
        private readonly IRawEventRepository _eventRepository;

        public RawEventAPIModule(
            IApplicationSettingsService applicationSettingsService,
            IRawEventRepository eventRepository)
        {
            _applicationSettingsService = applicationSettingsService;
            _eventRepository = eventRepository;
        }

        [HttpGet]
        public List<RawEvent> GetRawEvents(int machineId, DateTime from, DateTime to, int pageNumber, int pageSize)
        {
            // A zero page number or page size turns the request into a single page 1 of
            // int.MaxValue events. For example, pageNumber 0 with pageSize 50 returns page 1 with
            // no size limit.
            if (pageSize == 0 || pageNumber == 0)
            {
                pageSize = int.MaxValue;
                pageNumber = 1;
            }

            // Returned as null when machineId is not positive, and ASP.NET Core then answers 204
            // by default.
            List<RawEvent> rawEvents = null;

            try
            {
                if (machineId > 0)
                {
                    string dbPath = _applicationSettingsService.GetDatabasePath() + string.Format(@"\machine\{0}", machineId);

                    _log.Information("GetRawEvents: Fetching raw events for MachineId={MachineId}, From={From}, To={To}, Page={PageNumber}, PageSize={PageSize}.",
                        machineId, from, to, pageNumber, pageSize);

                    // Unlike the processed-event repository, this GetAll also receives the machine
                    // id next to the per-machine path.
                    rawEvents = _eventRepository.GetAll(machineId, dbPath, from, to, pageNumber, pageSize);

                    _log.Information("GetRawEvents: Retrieved {Count} raw events for MachineId={MachineId}.",
                        rawEvents?.Count ?? 0, machineId);
                }
                else
                {
                    _log.Warning("GetRawEvents: Invalid MachineId={MachineId}. Skipping fetch.", machineId);
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, "GetRawEvents: Error occurred while getting raw events for MachineId={MachineId}.", machineId);
                throw new Exception(ex.Message);
            }

            return rawEvents;
        }

        [HttpPost]
        public HttpStatusCode SaveRawEvent(RawEvent rawEvent)
        {
            try
            {
                // The event's own MachineId selects the store, for example 3 gives "<database
                // path>\machine\3". It is not validated before the insert.
                string dbPath = _applicationSettingsService.GetDatabasePath() + string.Format(@"\machine\{0}", rawEvent.MachineId);

                _log.Information("SaveRawEvent: Saving raw event for MachineId={MachineId}.", rawEvent.MachineId);

                _eventRepository.Insert(dbPath, rawEvent);

                _log.Information("SaveRawEvent: Raw event saved successfully for MachineId={MachineId}.", rawEvent.MachineId);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "SaveRawEvent: Error occurred while saving raw event for MachineId={MachineId}.", rawEvent.MachineId);
                throw new Exception(ex.Message);
            }

            return HttpStatusCode.OK;
        }
    }
}
