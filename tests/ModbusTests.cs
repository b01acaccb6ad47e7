/*
 * Checks two parts of the Modbus library without any port: the framing and CRC-16 of Message, and
 * the decoding of a function 17 reply by ReportServerID.
 */
using System.Collections.Generic;
using System.Linq;
using Modbus;
using Xunit;

namespace Tests
{
    public class ModbusTests
    {
        [Fact]
        public void Message_AppendsTheCrcLowByteFirstAndChecksIt()
        {
            var message = new Message(1, 3, new byte[] { 0x00, 0x00, 0x00, 0x0A });

            // The CRC-16 of the six bytes is 0xCDC5, and it is appended low byte first as 0xC5,
            // 0xCD.
            Assert.Equal(new byte[] { 0x01, 0x03, 0x00, 0x00, 0x00, 0x0A, 0xC5, 0xCD }, message.Bytes);
            Assert.True(message.CheckCRC16());

            // Bytes is changed in place, so one flipped bit in the register count must make the
            // check fail.
            message.Bytes[5] ^= 1;
            Assert.False(message.CheckCRC16());
        }

        [Fact]
        public void ReportServerID_ReadsEveryRecordAfterTheByteCount()
        {
            // Each record is an id, a length and a little-endian value: E3 B2 60 A4 reads as
            // 0xA460B2E3, and 46 01 as 326.
            var records = new List<byte>
            {
                128, 1, 3,
                129, 4, 0xE3, 0xB2, 0x60, 0xA4,
                130, 2, 0x46, 0x01,
                131, 2, 0x02, 0x00,
                132, 4, 0x44, 0x33, 0x22, 0x11,
                133, 4, 0x88, 0x77, 0x66, 0x55,
                134, 2, 0x05, 0x00,
            };
            // Device text after the records brings the byte count to 130, the id of VERSION_FW.
            records.AddRange(Enumerable.Repeat((byte)'-', 130 - records.Count));
            // The 33 record bytes plus 97 dashes make 130. The count goes in front, so a parser
            // that started at index 0 rather than after the count would take it for a VERSION_FW
            // record.
            records.Insert(0, (byte)records.Count);

            var report = new ReportServerID(records.ToArray());

            Assert.Equal(3, report.ChanelID);
            Assert.Equal(0xA460B2E3u, report.DeviceID);
            Assert.Equal(326, report.FwVersion);
            Assert.Equal(2, report.HwVersion);
            Assert.Equal(0x11223344u, report.FwCrc);
            Assert.Equal(0x55667788u, report.MetrologCrc);
            Assert.Equal(5u, report.MetrologVersion);
        }
    }
}
