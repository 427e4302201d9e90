/*
 * Contract for User records at dbPath: create, fetch by login name, list, update, delete by id,
 * and set a new password by user name.
 */
using SolbeRa.Connect.Data.Contracts.Model;

namespace SolbeRa.Connect.Data.Contracts.Interface
{
    public interface IUserRepository
    {
        void Create(string dbPath, User user);

        User Get(string dbPath,string loginName);

        void Update(string dbPath, User user);

        void Resetpassword(string dbPath, string userName,string newpassword);

        List<User> GetAll(string dbPath);

        void Delete(string dbPath, int id);
    }
}
