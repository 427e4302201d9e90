/*
 * Queue consumer contract: it holds RabbitMQ settings, takes a handler for incoming messages, and
 * starts or stops reading a named queue.
 */
using SolbeRa.Connect.Contracts.Model;

namespace SolbeRa.Connect.Contracts.Interface
{
    public interface IDequeueService
    {
        RabbitMQSettings RabbitMQSettings { get; set; }

        void SubscribeToMessage(OnMessageEventHandler handler);
        void Start(string queue);
        void Stop();
    }
}
