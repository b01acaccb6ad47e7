/*
 * Groups public delegate fields that a connection's owner assigns or combines with += to receive
 * its notifications.
 */
namespace Modbus
{
    public class BusCallbacks
    {
        public delegate void LogMessage(string message);
        /// <summary>
        /// Each field here is null until something is assigned, so invoking one directly with no
        /// subscriber throws NullReferenceException.
        /// </summary>
        public LogMessage LogMessageEvent = null;

        public delegate void MessageRecieved(Message report, Message initial);
        public MessageRecieved MessageRecievedEvent;

        public delegate void MessageRecievedError(Message report);
        public MessageRecievedError MessageRecievedErrorEvent;

        public delegate void MessageNonRecieved(Message message);
        public MessageNonRecieved MessageNonRecievedEvent;

        public delegate void ConnectionStatus(bool status);
        public ConnectionStatus ConnectionStatusEvent = null;

        public delegate void CommandsQueueCount(int count);
        public CommandsQueueCount CommandsQueueCountEvent;

        public BusCallbacks()
        {

        }
    }
}
