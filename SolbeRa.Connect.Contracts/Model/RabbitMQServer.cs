/*
 * Stored record for a RabbitMQ server: name, URL and credentials, plus audit fields for who
 * created or modified it and when.
 */
using System;

namespace SolbeRa.Connect.Contracts.Model
{
    public class RabbitMQServer
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }
        public int ModifiedBy { get; set; }
        public DateTime ModifiedAt { get; set; }
    }
}
