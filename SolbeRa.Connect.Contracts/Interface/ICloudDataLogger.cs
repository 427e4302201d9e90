/*
 * Lifecycle contract: start and stop as a whole, plus restart or start for one machine id.
 */
using SolbeRa.Connect.Data.Contracts.Model;

namespace SolbeRa.Connect.Contracts.Interface
{
    public interface ICloudDataLogger
    {
        void Start();
        void Stop();
        void Restart(int machineId);
        void StartMachine(int machineId);
    }
}
