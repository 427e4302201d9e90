/*
 * Publishes events to a named in-memory queue. Each event is serialized to JSON and encoded as
 * UTF-8 bytes before it goes to the shared queue manager. Start must run first, because it sets
 * the queue name and creates the manager's dictionaries.
 */
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Contracts.Model;
using SolbeRa.Connect.InMemoryQueueService.Interface;
using Newtonsoft.Json;
using System;
using System.Text;

namespace SolbeRa.Connect.InMemoryQueueService
{ 
    public class InMemoryEnqueueService : IEnqueueService
    {
        private IInMemoryQueueManager _inMemoryQueueManager;
        private string queueName;

        public RabbitMQSettings RabbitMQSettings { get; set; }

        public InMemoryEnqueueService(IInMemoryQueueManager inMemoryQueueManager)
        {
            _inMemoryQueueManager = inMemoryQueueManager;
        }

        public void Start(string queue)
        {
            queueName = queue;
            _inMemoryQueueManager.Start();
        }

        public void Stop()
        {
            _inMemoryQueueManager.Stop();
        }

        /// <summary>
        /// For example, an object { A = 1 } becomes the bytes of {"A":1}. AddToQueue either passes
        /// them to the queue's handler at once or stores them.
        /// </summary>
        public void Enqueue<T>(T rawEvent)
        {
            try
            {
                var data = JsonConvert.SerializeObject(rawEvent);
                _inMemoryQueueManager.AddToQueue(queueName, Encoding.UTF8.GetBytes(data));
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
