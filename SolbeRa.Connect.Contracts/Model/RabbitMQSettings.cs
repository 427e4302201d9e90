/*
 * RabbitMQ connection settings, built from a RabbitMQServer record.
 */
namespace SolbeRa.Connect.Contracts.Model
{
    public class RabbitMQSettings
    {
        public string QueueHost { get; set; }
        public string QueueUser { get; set; }
        public string QueuePassword { get; set; }
        public int RetryCount { get; set; }

        /// <summary>
        /// Declaring this constructor removes the parameterless one, so every instance starts from
        /// a server record. A null server throws on the first property read, and RetryCount starts
        /// at 3.
        /// </summary>
        public RabbitMQSettings(RabbitMQServer rabbitMQServer) 
        {
            this.QueueHost = rabbitMQServer.Url;
            this.QueueUser = rabbitMQServer.UserName;
            this.QueuePassword = rabbitMQServer.Password;
            this.RetryCount = 3;
        }
    }
}
