/*
 * Holds activation data as one record: customer and plant codes, app id and secret, connector id
 * and an IsActivated flag.
 */
namespace SolbeRa.Connect.Data.Contracts.Model
{
    public class Activate
    {
        public int Id { get; set; }

        public string CustomerCode { get; set; }

        public string PlantCode { get; set; }

        public string AppId { get; set; }

        public string AppSecret { get; set; }

        public string ConnectorId { get; set; }

        public bool IsActivated { get; set; }
    }
}
