/*
 * Contract for reading typed settings by key, and for getting a database path.
 */
namespace SolbeRa.Connect.Contracts.Interface
{
    public interface IApplicationSettingsService
    {
        T Get<T>(string key);

        string GetDatabasePath();
    }
}
