using System;
using static HIDDevice.Params.Enums;

namespace HIDDevice
{
    /// <summary>
    /// Одна команда ПИ-002: номер, данные и (в ответе) статус выполнения.
    /// Запрос создаётся методами HIDnnn_*, ответ создаёт Device из принятого отчёта.
    /// </summary>
    public class Command
    {
        public PI002_Commands CommandNumber { get; }
        public PI002_CommandsStatus CommandStatus { get; }
        public byte[] Data { get; }
        /// <summary>
        /// Число байт в Data.
        /// </summary>
        public int DataSize => Data.Length;

        public Command(PI002_Commands cmd, byte[] data)
        {
            CommandNumber = cmd;
            Data = data ?? Array.Empty<byte>();
        }

        internal Command(PI002_Commands cmd, PI002_CommandsStatus status, byte[] data) : this(cmd, data)
        {
            CommandStatus = status;
        }
    }
}
