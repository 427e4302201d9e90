/*
 * Publishes objects as persistent messages to a named durable RabbitMQ queue. Start begins
 * connecting on a background task. If no open channel exists yet, Enqueue waits for that task and
 * then makes one more synchronous connection round, throwing if there is still no channel. Stop
 * closes and clears the channel and connection, so the next Enqueue reconnects.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SolbeRa.Connect.Common;
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Contracts.Model;
using RabbitMQ.Client;
using RabbitMQ.Client.Exceptions;

namespace SolbeRa.Connect.RabbitMQService
{
    public class RabbitMQEnqueueService: IEnqueueService
    {
        private int retryCount;
        private IConnection connection;
        private IModel channel;
        private Task _diTask;
        private Task _communicationTask;
        private CancellationTokenSource _Cts;
        private CancellationTokenSource _diCts;
        public RabbitMQSettings? RabbitMQSettings { get; set; }
        private string queueName { get; set; }

        public void Start(string queue)
        {
            // RabbitMQSettings must be assigned before Start, since it is read here and again on
            // each connection attempt.
            retryCount = RabbitMQSettings.RetryCount;
            queueName = queue;
            _diCts = new CancellationTokenSource();
            _diTask = Task.Run(ConnectToRabbitMQ); 
        }

        public void Stop()
        {
            if (channel != null && channel.IsOpen)
            {
                channel.Close();
                channel.Dispose();
            }
            channel = null;
            if (connection != null && connection.IsOpen)
            {
                connection.Close();
                connection.Dispose();
            }
            connection = null;
        }

        public void Enqueue<T>(T t)
        {
            try
            {
                // Waiting on the startup task first avoids opening a second connection while the
                // first is still being made; a failure of that task is swallowed and a direct
                // attempt follows.
                if (channel == null || channel?.IsOpen == false)
                {
                    try
                    {
                        _diTask?.Wait();
                    }
                    catch (AggregateException)
                    {
                    }
                    // ConnectToRabbitMQ contains no await, so calling it without awaiting still
                    // runs every attempt before returning; an exception it rethrows is stored in
                    // the returned task and is not seen here.
                    if (channel == null || channel?.IsOpen == false)
                        ConnectToRabbitMQ();
                }
                if (channel == null)
                    throw new ApplicationException("Unable to establish connection to RabbitMQ");

                var properties = channel.CreateBasicProperties();
                properties.Persistent = true;
                // The default exchange routes by queue name, so the message goes straight to
                // queueName; Persistent asks the broker to store it on disk in the durable queue.
                channel.BasicPublish(exchange: string.Empty,
                    routingKey: queueName,
                    basicProperties: properties,
                    body: SerializationHelper.ToByteArray(t));
            }
            catch (Exception)
            {
                throw;
            }
        }

        private async Task ConnectToRabbitMQ()
        {
            // Only end-of-stream and unreachable-broker errors are retried, with a 1-second pause;
            // with RetryCount 3 that is at most three attempts and about three seconds of waiting.
            for (int i = 0; i < retryCount; i++)
            {
                try
                {
                    ConnectionFactory factory = new ConnectionFactory
                    {
                        HostName = RabbitMQSettings.QueueHost,
                        UserName = RabbitMQSettings.QueueUser,
                        Password = RabbitMQSettings.QueuePassword
                    };
                    connection = factory.CreateConnection();
                    channel = connection.CreateModel();
                    channel.QueueDeclare(queue: queueName,
                        durable: true,
                        exclusive: false,
                        autoDelete: false,
                        arguments: null);
                    break;
                }
                catch (EndOfStreamException)
                {
                }
                catch (BrokerUnreachableException)
                {
                }
                catch (Exception)
                {
                    throw;
                }
                Thread.Sleep(1000);
            }
        }
    }
}
