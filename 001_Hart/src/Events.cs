/*
 * Holds callback slots for error, info and debug text and for numbered command results; each
 * public delegate field stays null until a caller assigns it.
 */
namespace Hart
{
    public class Events
    {
        public delegate void ErrorMessageHandler(string msg);

        public delegate void InfoMessageHandler(string msg);

        public delegate void DebugMessageHandler(string msg);

        public delegate void CommandRecievedHandler(int num, bool state);

        public delegate void CommandNonRecievedHandler(int num);

        public ErrorMessageHandler ErrorMessage;

        public InfoMessageHandler InfoMessage;

        public DebugMessageHandler DebugMessage;

        public CommandRecievedHandler CommandRecieved;

        public CommandNonRecievedHandler CommandNonRecieved;
    }
}
