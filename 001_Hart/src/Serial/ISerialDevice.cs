using System;
using System.Collections.Generic;

namespace Hart.Serial
{
    /// <summary>
    /// Serial link the HART engine talks through: SerialDevice opens a port with it, and the
    /// engine writes request bytes and reads reply bytes with their parity-error flags.
    /// </summary>
    public interface ISerialDevice
    {
        string Port { get; set; }
        string Error { get; }
        bool IsOpen { get; }
        bool OpenPort();
        void ClosePort();
        void Write(List<byte> data);
        List<Tuple<int, bool>> Read();
        void DiscardInput();
    }
}
