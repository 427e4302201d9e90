/*
 * Contract for updating Login records at dbPath, listing them by login name, and reading one
 * without a key.
 */
using SolbeRa.Connect.Data.Contracts.Model;

namespace SolbeRa.Connect.Data.Contracts.Interface
{
    public interface ILoginRepository
    {
        public void Update(string dbPath,Login login);

        public List<Login> GetAll(string dbPath, string loginName );

        public Login Get (string dbPath);
    }
}
