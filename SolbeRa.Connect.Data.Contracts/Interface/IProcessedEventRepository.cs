/*
 * Contract for the ProcessedEvent store at dbPath: setup through InitDatabase, paged reads over a
 * time range, single or batch inserts, updates, CSV import, a query for events not yet synced, and
 * deletion by retained days. Every member takes dbPath, so one implementation can serve several
 * database files.
 */
using SolbeRa.Connect.Data.Contracts.Model;

namespace SolbeRa.Connect.Data.Contracts.Interface
{
    public interface IProcessedEventRepository
    {
        void InitDatabase(string dbPath);
        /// <summary>
        /// from and to bound the time range, while pagenumber and pagesize pick one page of the
        /// result.
        /// </summary>
        List<ProcessedEvent> GetAll(string dbPath, DateTime from, DateTime to, int pagenumber, int pagesize);

        void Insert(string dbPath, ProcessedEvent processedevent);

        void Insert(string dbPath, List<ProcessedEvent> processedevents);

        void Update(string dbPath, ProcessedEvent processedEvent);

        List<ProcessedEvent> GetNotSyncEvents(string dbPath);

        void Import(string dbPath, string csvFile);

        void Delete(string dbPath, int daysToRetainEvent);
    }
}
