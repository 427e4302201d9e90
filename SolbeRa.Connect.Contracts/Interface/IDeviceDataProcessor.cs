/*
 * Processing contract started for one Machine and stopped without arguments.
 */
using SolbeRa.Connect.Data.Contracts.Model;

namespace SolbeRa.Connect.Contracts.Interface
{
    public interface IDeviceDataProcessor
    {
        void Start(Machine machine);

        void Stop();
    }
}
