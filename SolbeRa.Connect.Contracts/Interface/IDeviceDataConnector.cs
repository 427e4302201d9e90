/*
 * Device contract that takes the Machine model itself rather than an id: start, start
 * communication, lock and unlock. One Stop takes no machine.
 */
using SolbeRa.Connect.Data.Contracts.Model;

namespace SolbeRa.Connect.Contracts.Interface
{
    public interface IDeviceDataConnector
    {
        void Start(Machine machine);

        void StartMachineCommunication(Machine machine);

        void Stop();

        void LockMachine(Machine machine);
        void UnlockMachine(Machine machine);
    }
}
