/*
 * Minimal lifecycle contract with only Start and Stop, and no arguments.
 */
namespace SolbeRa.Connect.Contracts.Interface
{
    public interface IEventRetainService
    {
        void Start();

        void Stop();
    }
}
