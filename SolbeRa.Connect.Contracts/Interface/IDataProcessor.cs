/*
 * Processor lifecycle contract: start and stop as a whole, and restart, start, stop or unlock a
 * single machine by id.
 */
namespace SolbeRa.Connect.Contracts.Interface
{
    public interface IDataProcessor
    {
        void Start();

        void Stop();

        void Restart(int machineId);

        void StartMachine(int machineId);

        void StopMachine(int machineId);

        void UnlockMachine(int machineId);
    }
}
