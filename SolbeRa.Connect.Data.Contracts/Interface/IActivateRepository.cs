/*
 * Contract for saving the Activate record at dbPath; Get takes no key and returns one Activate.
 */
using SolbeRa.Connect.Data.Contracts.Model;

namespace SolbeRa.Connect.Data.Contracts.Interface
{
    public interface IActivateRepository
    {
        public void Save(string dbPath, Activate activate);

        public Activate Get(string dbPath);
    }
}
