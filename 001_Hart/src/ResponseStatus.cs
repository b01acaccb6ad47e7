/*
 * Splits the two status bytes of a HART response into a communication error field, a command
 * status byte and device status flags, and exposes them read-only.
 */
namespace Hart
{
    namespace UniversalCommands
    {
        ///<summary>Response communication status field</summary>
        public class ResponseStatus
        {
            protected Enums.CommunicationErrorFlags _communicationError;
            public Enums.CommunicationErrorFlags CommunicationStatus
            {
                get
                {
                    return _communicationError;
                }
            }
            protected byte _commandStatus;
            public byte CommandStatus
            {
                get
                {
                    return _commandStatus;
                }
            }
            protected Enums.DeviceStatusFlags _deviceStatus;
            public Enums.DeviceStatusFlags DeviceStatus
            {
                get
                {
                    return _deviceStatus;
                }
            }

            /// <summary>
            /// Leaves all three fields at their zero value.
            /// </summary>
            public ResponseStatus()
            {

            }

            public ResponseStatus(byte command, byte device)
            {
                // Bit 7 set means the first byte holds communication error flags, so the command
                // status is zeroed. For example, 0x82 is stored as error flags 0x82 with command
                // status 0, while 0x05 gives error None and command status 5.
                if ((command & 0x80) == 0x80)
                {
                    _communicationError = (Enums.CommunicationErrorFlags)((byte)(command & 0xFF));
                    _commandStatus = 0;
                }
                else
                {
                    _communicationError = Enums.CommunicationErrorFlags.None;
                    _commandStatus = command;
                }
                // The device byte is cast unchanged, so GetDeviceStatus returns it as passed.
                _deviceStatus = (Enums.DeviceStatusFlags)(device);
            }
            public override string ToString()
            {
                // Shows only the device flags, not the communication or command status.
                return DeviceStatus.ToString();
            }
            ///<summary>Get device status field byte</summary>
            public byte GetDeviceStatus()
            {
                return (byte)DeviceStatus;
            }
        }
    }
}
