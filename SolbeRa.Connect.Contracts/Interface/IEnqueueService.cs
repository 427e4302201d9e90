/*
 * Queue producer contract: it holds RabbitMQ settings, starts on a named queue, and enqueues
 * messages of any type T.
 */
using SolbeRa.Connect.Contracts.Model;

namespace SolbeRa.Connect.Contracts.Interface
{
    public interface IEnqueueService
    {
        RabbitMQSettings RabbitMQSettings { get; set; }
        void Start(string queueName);

        void Stop();

        void Enqueue<T>(T message);
    }
}
