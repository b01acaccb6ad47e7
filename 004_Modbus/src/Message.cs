/*
 * Builds Modbus RTU frames: the data constructor lays out slave id, command, data and the CRC-16
 * into Bytes, and CheckCRC16 recomputes the checksum over all but the last two bytes and compares
 * it with Crc16.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Modbus
{
    public class Message
    { 
        private ushort _crc16;
        private byte[] _bytes;

        public byte SlaveId { get; set; }
        public byte Command { get; set; }
        public byte[] Data { get; set; }
        public ushort Crc16
        {
            get { return _crc16; }
            set { _crc16 = value; }
        }
        public byte[] Bytes
        {
            get { return _bytes; }
            set { _bytes = value; }
        }

        public Message()
        {

        }

        public Message(byte slaveId, byte command, byte[] data)
        {
            SlaveId = slaveId;
            Command = command;
            // With null data, Data and Bytes stay null and Crc16 stays 0, so CheckCRC16 then
            // returns false.
            if (data != null)
            {
                Data = data;

                var bytesList = new List<byte>()
                {
                    SlaveId,
                    Command
                };

                bytesList.AddRange(data);

                Crc16 = CalculateCrc16(bytesList.ToArray());

                // BitConverter uses host byte order, so on a little-endian machine the low CRC
                // byte comes first, as Modbus RTU sends it.
                var bytesCRC16 = BitConverter.GetBytes(Crc16);

                bytesList.AddRange(bytesCRC16);

                Bytes = bytesList.ToArray();
            }
        }

        public bool CheckCRC16()
        {
            if (Bytes == null || Bytes.Length < 2) return false;

            var buf = new byte[Bytes.Length - 2];
            Array.Copy(Bytes, buf, Bytes.Length - 2);

            // Compares with the Crc16 property, not with the trailing two bytes of Bytes, so Crc16
            // must hold the expected value before calling.
            if (CalculateCrc16(buf) == Crc16) return true;

            return false;
        }

        private ushort CalculateCrc16(byte[] bytes)
        {
            // Standard Modbus CRC-16: start at 0xFFFF, shift right once per bit, and XOR with the
            // reflected polynomial 0xA001 whenever the bit shifted out is 1.
            ushort crc = 0xFFFF;

            for (int j=0; j < bytes.Length; j++)
            {
                crc=(ushort)(crc ^ bytes[j]);
                for (int i = 0; i < 8; i++)
                {
                    if ((ushort)(crc & 1) == 1)
                        crc = (ushort)((crc >> 1) ^ 0xA001);
                    else crc >>= 1;
                }
            }
            return crc;
        }
    }
}
