/*
 * Holds a register block descriptor: an id, a start address and a size, each a 16-bit unsigned
 * value; no range or overlap checks are made, so any 0 to 65535 values are accepted.
 */
namespace Modbus
{
    public class RegInfo
    {
        private ushort _id = 0;
        private ushort _startAddress;
        private ushort _size;

        public ushort Id { get { return _id; } set { _id = value; } }
        public ushort StartAddress { get { return _startAddress; } set { _startAddress = value; } }
        public ushort Size { get { return _size; } set { _size = value; } }

        public RegInfo(ushort id, ushort startAddress, ushort size)
        {
            Id = id;
            StartAddress = startAddress;
            Size = size;
        }

        /// <summary>
        /// Shorter form for blocks whose start address is 0.
        /// </summary>
        public RegInfo(ushort id, ushort size)
        {
            Id = id;
            StartAddress = 0;
            Size = size;
        }
    }
}
