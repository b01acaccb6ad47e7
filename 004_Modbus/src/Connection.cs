/*
 * Abstract base for bus connections that holds the state each subclass shares: a one-slot
 * semaphore, a message queue, three timers, retry counters, the message in progress and a
 * BusCallbacks instance. Subclasses supply the connected flag, disconnecting and queue handling.
 */
using System.Collections.Generic;
using System.Threading;
using System.Timers;

namespace Modbus
{
    public abstract class Connection
    {
        protected readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);
        protected Queue<Message> _queueMessages = new Queue<Message>();
        /// <summary>
        /// The timers are created stopped, with no Elapsed handler, and their intervals are in
        /// milliseconds (1, 1 and 2000), so a subclass must subscribe and start them.
        /// </summary>
        protected System.Timers.Timer _queuTimer = new System.Timers.Timer(interval: 1);
        protected System.Timers.Timer _decodeTimer = new System.Timers.Timer(interval: 1);
        protected System.Timers.Timer _timeOutTimer = new System.Timers.Timer(interval: 2000);

        protected int _retryCount = 20;
        protected int _currentRetryCount = 20;

        protected Message _currentMsg;

        public BusCallbacks Callbacks = new BusCallbacks();

        public abstract bool IsConnected { get; }

        protected Connection()
        {
           
        }
        public abstract void Disconnect();

        public abstract void QueueAdd(Message message);

        public abstract void QueueClear();
    }
}
