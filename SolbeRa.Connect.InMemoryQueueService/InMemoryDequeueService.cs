/*
 * Passes consumer handlers for one named queue to an in-memory queue manager. The name comes from
 * Start, and each handler is registered through the manager under that name. The handlers are also
 * collected in a private event so that Stop can later remove the registration by name.
 */
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Contracts.Model;
using SolbeRa.Connect.InMemoryQueueService.Interface;
using System.Collections.Generic;

namespace SolbeRa.Connect.InMemoryQueueService
{
    public class InMemoryDequeueService : IDequeueService
    {
        private IInMemoryQueueManager _inMemoryQueueManager;
        System.Threading.Thread dequeueThread;
        private string queueName;
        private readonly object syncObject = new object();

        private readonly Dictionary<string, OnMessageEventHandler> handlers = new Dictionary<string, OnMessageEventHandler>();

        public RabbitMQSettings RabbitMQSettings { get; set; }

        public InMemoryDequeueService(IInMemoryQueueManager inMemoryQueueManager)
        {
            _inMemoryQueueManager = inMemoryQueueManager;
        }

        private event OnMessageEventHandler OnMessageReceived;

        /// <summary>
        /// Only records the queue name. Call it before SubscribeToMessage, or handlers are
        /// registered under a null name.
        /// </summary>
        public virtual void Start(string queue)
        {
            queueName = queue;
        }
        public virtual void Stop()
        {
            if (OnMessageReceived != null)
            {
                _inMemoryQueueManager.UnsubscribeToQueue(queueName, OnMessageReceived);
            }
        }

        /// <summary>
        /// The manager keeps just the first handler stored for a name. A second subscription on the
        /// same queue still joins the local event, but the manager will not call it.
        /// </summary>
        public void SubscribeToMessage(OnMessageEventHandler handler)
        {
            OnMessageReceived += handler;
            _inMemoryQueueManager.SubscribeToQueue(queueName, handler);
        }
    }
}
