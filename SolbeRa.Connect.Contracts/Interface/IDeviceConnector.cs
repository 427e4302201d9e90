/*
 * Device connection contract: start and stop everything at once. Per machine id, it can restart,
 * start, stop, unlock, and switch locking on or off.
 */
namespace SolbeRa.Connect.Contracts.Interface
{
    public interface IDeviceConnector
    {
        void Start();

        void Stop();

        void Restart(int machineId);

        void StartMachine(int machineId);

        void StopMachine(int machineId);

        void EnableMachineLocking(int machineId);

        void DisableMachineLocking(int machineId);

        void UnlockMachine(int machineId);
    }
}
