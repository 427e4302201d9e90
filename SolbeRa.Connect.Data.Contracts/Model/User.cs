/*
 * Holds the id, name, login name and password of one user account.
 */
namespace SolbeRa.Connect.Data.Contracts.Model
{
    public class User
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string LoginName { get; set; }

        public string Password { get; set; }
    }
}
