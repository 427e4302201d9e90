/*
 * Lets the queue services publish bytes and subscribe handlers by queue name without depending on
 * the concrete manager.
 */
using SolbeRa.Connect.Contracts.Model;

namespace SolbeRa.Connect.InMemoryQueueService.Interface
{ 
    public interface IInMemoryQueueManager
    {
        void Start();
        void Stop();
        void AddToQueue( string queueName, byte[] data);
        void SubscribeToQueue(string queueName,  OnMessageEventHandler handler);
        void UnsubscribeToQueue(string queueName, OnMessageEventHandler handler);
    }
}
