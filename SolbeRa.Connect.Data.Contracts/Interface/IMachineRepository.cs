/*
 * Contract for Machine records at dbPath: lookup by id, filtered listing, insert, update and
 * delete, plus narrower updates for registration, processing state and control-panel locking.
 */
using SolbeRa.Connect.Data.Contracts.Model;

namespace SolbeRa.Connect.Data.Contracts.Interface
{
    public interface IMachineRepository
    {
        /// <summary>
        /// name defaults to null, so callers may leave it out and get the listing without a name
        /// argument.
        /// </summary>
        List<Machine> GetAll(string dbPath, string  name = null);

        int Insert(string dbPath, Machine machine);

        void Delete(string dbPath, int machineId);

        void Update(string dbPath, Machine machine);

        Machine Get(string dbPath,int id);

        void RegisterMachine(string dbPath, Machine machine);

        void SetIsProcessing(string dbPath, Machine machine);

        void LockMachineContolPanel(string dbPath, Machine machines);
    }
}
