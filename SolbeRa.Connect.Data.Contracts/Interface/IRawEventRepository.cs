/*
 * Contract for the RawEvent store at dbPath, with setup, paged time-range reads, single or batch
 * inserts, CSV import and deletion by retained days, but no update or sync query.
 */
using SolbeRa.Connect.Data.Contracts.Model;

namespace SolbeRa.Connect.Data.Contracts.Interface
{
    public interface IRawEventRepository
    {
        void InitDatabase(string dbPath);
        /// <summary>
        /// Unlike the other repositories, machineId comes before dbPath here, so callers passing
        /// arguments by position must keep this order.
        /// </summary>
        List<RawEvent> GetAll(int machineId, string dbPath, DateTime from, DateTime to, int pagenumber, int pagesize);

        void Insert(string dbPath, RawEvent rawEvent);

        void Insert(string dbPath, List<RawEvent> rawEvents);
        
        void Import(string dbPath, string csvFile);

        void Delete(string dbPath, int retainDays);
    }
}
