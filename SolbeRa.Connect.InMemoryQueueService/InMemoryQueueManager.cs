/*
 * Holds byte messages in per-name queues and calls at most one handler per queue name. AddToQueue
 * calls the registered handler directly, on the caller's thread and inside the lock, and only
 * stores the message when no handler exists. The publisher and consumer services share this
 * instance, and Start or the first lazy call creates the dictionaries. ReadFromQueue drains stored
 * messages one at a time, but it is not part of the interface.
 */
using SolbeRa.Connect.Contracts.Model;
using SolbeRa.Connect.InMemoryQueueService.Interface;
using System.Collections.Generic;

namespace SolbeRa.Connect.InMemoryQueueService
{ 
    public class InMemoryQueueManager: IInMemoryQueueManager
    {
        /// <summary>
        /// This lock is static, so every instance shares it, while each instance has its own
        /// dictionaries.
        /// </summary>
        private static object syncObject = new object();
        private Dictionary<string, Queue<byte[]>> queue;
        private Dictionary<string, OnMessageEventHandler> handlers;

        public void Start()
        {
            if (queue == null)
            {
                queue = new Dictionary<string, Queue<byte[]>>();
            }

            if (handlers == null)
            {
                handlers = new Dictionary<string, OnMessageEventHandler>();
            }
        }

        public void Stop() 
        {
        }

        /// <summary>
        /// Dictionary.Add runs outside the lock and throws ArgumentException if the name is already
        /// present in either dictionary.
        /// </summary>
        public void ConnectToQueue(string queueName, OnMessageEventHandler handler)
        {

            lock (syncObject)
            {
                if (queue == null)
                {
                    queue = new Dictionary<string, Queue<byte[]>>();
                }

                if (handlers == null)
                {
                    handlers = new Dictionary<string, OnMessageEventHandler>();
                }
            }


            queue.Add(queueName, new Queue<byte[]>());
            handlers.Add(queueName, handler);
        }


        public void AddToQueue( string queueName, byte[] data)
        {
            lock (syncObject)
            {
                if (queue == null)
                {
                    queue = new Dictionary<string, Queue<byte[]>>();
                }

                if (!queue.ContainsKey(queueName))
                {
                    queue.Add(queueName, new Queue<byte[]>());
                }

                // When a handler exists, the message is delivered and never stored. Otherwise it
                // waits in the queue until ReadFromQueue takes it.
                if (handlers != null && handlers.ContainsKey(queueName))
                {
                    var handler = handlers[queueName];
                    handler?.Invoke(this, new OnMessageEventArgs { Data = data });
                }
                else
                {
                    queue[queueName].Enqueue(data);
                }
            }

        }

        /// <summary>
        /// Start makes sure the dictionaries exist. A name that already has a handler keeps its
        /// first one.
        /// </summary>
        public void SubscribeToQueue(string queueName, OnMessageEventHandler handler)
        {
            lock (syncObject)
            {
                Start();
                if (handlers != null)
                {
                    if (!handlers.ContainsKey(queueName))
                    {
                        handlers.Add(queueName, handler);
                    }

                }
            }
        }

        /// <summary>
        /// Removes by queue name only, whichever handler is stored. This throws if handlers was
        /// never created.
        /// </summary>
        public void UnsubscribeToQueue(string queueName, OnMessageEventHandler handler)
        {
            lock (syncObject)
            {
                if (handlers.ContainsKey(queueName))
                {
                    handlers.Remove(queueName);
                }
            }

        }

        /// <summary>
        /// Dequeue throws InvalidOperationException on an empty queue, and the handler lookup
        /// throws KeyNotFoundException when no handler is registered.
        /// </summary>
        public void ReadFromQueue(string queueName)
        {
            var data = queue[queueName].Dequeue();
            var eventArgs = new OnMessageEventArgs { Data = data };
            OnProcessCompleted(this, eventArgs, queueName);
        }


        protected virtual void OnProcessCompleted(object sender,  OnMessageEventArgs eventArgs, string queueName)
        {
            handlers[queueName]?.Invoke(this, eventArgs);
        }
    }
}
