/*
 * Holds a display name, login name and password for one login.
 */
namespace SolbeRa.Connect.Data.Contracts.Model
{
    public class Login
    {
        public string Name { get; set; }

        public string LoginName { get; set; }

        public string Password { get; set; }
    }
}
