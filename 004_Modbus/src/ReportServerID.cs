/*
 * Decodes a reply's bytes into device identity fields by walking type-length-value records after a
 * leading count byte. Each recognized record sets one property, and properties whose record is
 * absent keep their default of zero.
 */
using System;

namespace Modbus
{
    public class ReportServerID
    {

        internal enum RecordID : byte
        {
            MODBUS_CH = 128,
            DEVICE_ID = 129,
            VERSION_FW = 130,
            VERSION_HW = 131,
            FW_CRC = 132,
            METROLOG_CRC = 133,
            METROLOG_VERSION = 134,
        }

        public int ChanelID { get; set; }
        public UInt32 DeviceID { get; set; }
        public int FwVersion { get; set; }
        public int HwVersion { get; set; }
        public UInt32 FwCrc { get; set; }
        public UInt32 MetrologCrc { get; set; }
        public UInt32 MetrologVersion { get; set; }

        public ReportServerID(byte[] data)
        {
            // data[0] is the byte count of the reply, the records follow it.
            int index = 1;
            // Each record is an id byte, a length byte, then that many value bytes; for {n, 129,
            // 4, b0, b1, b2, b3}, index goes 1 to 2 to 3, DeviceID reads b0 to b3, and index jumps
            // to 7, ending the loop.
            while (index < data.Length)
            {
                RecordID recordID = (RecordID)data[index++];

                byte recordLength;
                // An id that matches no case advances index by only that one byte, so the byte
                // after it is read as another id.
                switch (recordID)
                {
                    case RecordID.MODBUS_CH:
                        recordLength = data[index++];
                        ChanelID = data[index];
                        // Only the first value byte is read here, but index skips the full
                        // declared length so the next record stays aligned.
                        index += recordLength;
                        break;
                    case RecordID.DEVICE_ID:
                        recordLength = data[index++];
                        // BitConverter reads in host byte order; if fewer than four bytes remain
                        // it throws ArgumentException, and a missing length byte throws
                        // IndexOutOfRangeException.
                        DeviceID = BitConverter.ToUInt32(data, index);
                        index += recordLength;
                        break;
                    case RecordID.VERSION_FW:
                        recordLength = data[index++];
                        // Version records are read as 16 bits whatever recordLength says.
                        FwVersion = BitConverter.ToUInt16(data, index);
                        index += recordLength;
                        break;
                    case RecordID.VERSION_HW:
                        recordLength = data[index++];
                        HwVersion = BitConverter.ToUInt16(data, index);
                        index += recordLength;
                        break;
                    case RecordID.FW_CRC:
                        recordLength = data[index++];
                        FwCrc = BitConverter.ToUInt32(data, index);
                        index += recordLength;
                        break;
                    case RecordID.METROLOG_CRC:
                        recordLength = data[index++];
                        MetrologCrc = BitConverter.ToUInt32(data, index);
                        index += recordLength;
                        break;
                    case RecordID.METROLOG_VERSION:
                        recordLength = data[index++];
                        MetrologVersion = BitConverter.ToUInt16(data, index);
                        index += recordLength;
                        break;
                }
            }
        }
    }
}
