/*
 * Consumes messages from a durable RabbitMQ queue on a background task and passes each message
 * body to the subscribed handlers. Start needs RabbitMQSettings set first. It makes one round of
 * connect attempts and, if that fails, a loop retries every 30 seconds until it connects or Stop
 * is called. Once connected, ReadFromQueue registers a consumer that acknowledges each message
 * after the handlers run. When that consumer shuts down, the connection state is cleared under a
 * static lock and the retry loop restarts on a new task.
 */
using SolbeRa.Connect.Contracts.Interface;
using SolbeRa.Connect.Contracts.Model;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using RabbitMQ.Client.Exceptions;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SolbeRa.Connect.RabbitMQService
{
    public  class RabbitMQDequeueService : IDequeueService
    {
        #region Private Fields
        /// <summary>
        /// Number of connect attempts per ConnectToRabbitMq call, copied from the settings at
        /// Start.
        /// </summary>
        private int retryCount;
        private CancellationTokenSource observerThread;
        /// <summary>
        /// Set by Stop and checked only by the TryConnectToQueue loop, so a ConnectToRabbitMq call
        /// already running still finishes its attempts.
        /// </summary>
        private bool stopService;
        #endregion
        #region Properties
        public string QueueName { get; set; }
        public RabbitMQSettings RabbitMQSettings { get; set; }
        #endregion
        #region Events
        private event OnMessageEventHandler OnMessageReceived;
        #endregion
        /// <summary>
        /// Static, so this lock is shared by every instance of the class, not held per service.
        /// </summary>
        public static object syncObject = new object();
        public virtual void Start(string queue)
        {
            // RabbitMQSettings must be assigned before Start, or this line throws.
            retryCount = RabbitMQSettings.RetryCount;
            QueueName = queue;
            observerThread = new CancellationTokenSource();
            Task.Run(() =>
            {
                InternalStart(observerThread.Token);
            }, observerThread.Token);
        }

        public virtual void Stop()
        {
            stopService = true;
            if (Connection == null)
                return;
            // Disposing the connection fires the consumer's Shutdown handler. The reconnect loop
            // that handler starts exits at once because stopService is already true.
            if (Connection.IsOpen)
            {
                Connection.Dispose();
            }
        }

        private void InternalStart(CancellationToken token)
        {
            try
            {
                if (ConnectToRabbitMq())
                    ReadFromQueue();
                else
                    TryConnectToQueue(token);
            }
            catch (Exception)
            {
                // Any exception here, including one from ReadFromQueue, leads into the retry loop.
                TryConnectToQueue(token);
            }
        }

        #region Rabbit
        private IModel Channel { get; set; }
        public IConnection Connection { get; set; }
        public bool ConnectToRabbitMq()
        {
            // With retryCount 3 there are up to three attempts, each failed one followed by a
            // 10-second sleep, so about 30 seconds in all. With zero or less there is no attempt
            // and the result is false.
            for (int i = 0; i < retryCount; i++)
            {
                try
                {
                    //If we have a connection lets clear it up first
                    Cleanup();
                    ConnectionFactory factory = new ConnectionFactory
                    {
                        HostName = RabbitMQSettings.QueueHost,
                        UserName = RabbitMQSettings.QueueUser,
                        Password = RabbitMQSettings.QueuePassword
                    };
                    Connection = factory.CreateConnection();
                    Channel = Connection.CreateModel();
                    Channel.QueueDeclare(queue: QueueName,
                                                 durable: true,
                                                 exclusive: false,
                                                 autoDelete: false,
                                                 arguments: null);
                    // A prefetch of one lets the broker deliver only one unacknowledged message at
                    // a time, so handlers see messages one after another.
                    Channel.BasicQos(prefetchSize: 0, prefetchCount: Convert.ToUInt16("1"), global: false);
                    return true;
                }
                catch (EndOfStreamException)
                {
                    // An unreachable broker or a broken stream ends the round at once without the
                    // 10-second wait. Other exceptions fall through to the sleep and the next
                    // attempt.
                    return false;
                }
                catch (BrokerUnreachableException)
                {
                    return false;
                }
                catch (Exception)
                {

                }   
                Thread.Sleep(10000);
            }
            if (Connection != null)
                Connection.Dispose();
            return false;
        }

        private void TryConnectToQueue(CancellationToken token)
        {
            var connected = false;
            while (!connected && !stopService)
            {
                connected = ConnectToRabbitMq();
                if (connected)
                {
                    ReadFromQueue();
                    return;
                }
                // Each failed round of ConnectToRabbitMq is followed by a 30-second wait before
                // the next round.
                Thread.Sleep(30000);
            }
        }
        public void SubscribeToMessage(OnMessageEventHandler handler)
        {
            OnMessageReceived += handler;
        }
        #endregion
        public virtual void ReadFromQueue()
        {
            var consumer = new EventingBasicConsumer(model: Channel);
            consumer.Received += (model, ea) =>
            {
                try
                {
                    if (OnMessageReceived != null)
                    {
                        OnMessageReceived(this, new OnMessageEventArgs { Data = ea.Body.ToArray() });  
                    }
                }
                catch (Exception)
                {

                }

                // The ack is sent after the handlers even when one threw, so a failing message is
                // removed rather than redelivered.
                Channel.BasicAck(deliveryTag: ea.DeliveryTag, multiple: false);
            };
            //attempt to reconnect to subscription as it was broken
            consumer.Shutdown +=(o, e) =>
            {
                lock (syncObject)
                {
                    //checking for null here prevents multiple connections from attempting to reset connection at the same time.
                    //so this block of code is thread protected.
                    //its within reason to assume if multiple connections shutdown i dont need to restart a 2nd time after they have explored here.
                    if (consumer == null)
                        return;
                    // Clearing the captured consumer makes a repeated Shutdown for this consumer
                    // return early, so it starts only one reconnect task.
                    consumer = null;
                    Connection = null;
                    Channel = null;
                }
                observerThread = new CancellationTokenSource();
                Task.Run(() =>
                {
                    TryConnectToQueue(observerThread.Token);
                }, observerThread.Token);
            };
            // Channel can already be null if a Shutdown cleared it, and then no consume is
            // registered.
            if (Channel != null)
                Channel.BasicConsume(
                queue: QueueName,
                autoAck: false,
                consumerTag: "",
                false,
                false,
                 arguments: null,
                consumer: consumer);
        }
        public void Cleanup()
        {
            if (Channel is not null)
                Channel.Close();
            if (Connection is not null)
                Connection.Close();
        }
    }

}
