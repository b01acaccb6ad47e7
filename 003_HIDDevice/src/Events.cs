namespace HIDDevice
{
    /// <summary>
    /// Callback slots left null until a subscriber sets them, shaped like Hart.Events.
    /// </summary>
    public class Events
    {
        public delegate void ErrorMessageHandler(string msg);

        /// <summary>
        /// num carries a command number and state its outcome, as supplied by the raiser.
        /// </summary>
        public delegate void CommandRecievedHandler(int num, bool state);

        public delegate void DeviceDisconnectedHandler();

        public ErrorMessageHandler ErrorMessage;

        public CommandRecievedHandler CommandRecieved;

        public DeviceDisconnectedHandler DeviceDisconnected;
    }
}
