/*
 * Checks the HART frame builder and parser, the big-endian converter, packed-string coding, reply
 * status decoding and user correction points against fixed byte sequences. Reply turns a built
 * frame into the parser's input form, a list of byte and parity-error pairs, so the parse tests
 * read back frames the builder made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hart;
using Hart.UniversalCommands;
using Xunit;
using static Hart.UniversalCommands.Enums;

namespace Tests
{
    public class HartTests
    {
        private static readonly byte[] LongAdress = { 0x26, 0x11, 0x22, 0x33, 0x44 };

        // A reply as a slave sends it: the request frame with a slave start byte, on a clean line.
        private static List<Tuple<int, bool>> Reply(Frame frame, byte start)
        {
            frame.Start = start;
            // GetBytes(2) gives two preambles more than GetBytes(0); each byte is paired with
            // false, meaning no parity error.
            return frame.GetBytes(2).Select(b => Tuple.Create((int)b, false)).ToList();
        }

        [Fact]
        public void Frame_BuildsRequestsWithPreambleAndCheckByte()
        {
            // Short frame to address 0: address byte 0x80, no data, eight preambles. The check
            // byte is the XOR of the bytes after the preamble: 0x02 ^ 0x80 = 0x82.
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x02, 0x80, 0x00, 0x00, 0x82 },
                new Frame(0, 0, new List<byte>()).GetBytes(5));

            var frame = new Frame(LongAdress, 18, new List<byte> { 0x01, 0x02 });
            // XOR trace: 0x82^0x26=0xA4, ^0x11=0xB5, ^0x22=0x97, ^0x33=0xA4, ^0x44=0xE0, ^18=0xF2,
            // ^2=0xF0, ^0x01=0xF1, ^0x02=0xF3.
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0x82, 0x26, 0x11, 0x22, 0x33, 0x44, 18, 2, 0x01, 0x02, 0xF3 },
                frame.GetBytes(0));
            Assert.Equal(0xF3, frame.CRC);
        }

        [Fact]
        public void TryParse_ReadsAReplyAndRefusesABadCheckByteOrParity()
        {
            var buf = Reply(new Frame(LongAdress, 1, new List<byte> { 0x00, 0x40, 0x07 }), 0x86);

            Assert.True(Frame.TryParse(buf, out var msg));
            Assert.Equal(Frame.MESSAGE_TYPE.LONG, msg.FrameType);
            Assert.Equal(LongAdress, msg.Adress);
            Assert.Equal(1, msg.Command);
            Assert.Equal(new byte[] { 0x00, 0x40, 0x07 }, msg.Data);

            var badCrc = buf.ToList();
            // Flipping the check byte's lowest bit breaks the XOR match.
            badCrc[badCrc.Count - 1] = Tuple.Create(badCrc[badCrc.Count - 1].Item1 ^ 1, false);
            Assert.False(Frame.TryParse(badCrc, out _));

            var badParity = buf.ToList();
            // The byte value stays; only the parity-error flag on the last data byte is set, and
            // that alone must fail the parse.
            badParity[badParity.Count - 2] = Tuple.Create(badParity[badParity.Count - 2].Item1, true);
            Assert.False(Frame.TryParse(badParity, out _));
        }

        [Fact]
        public void TryParse_ReturnsTheLastOfSeveralFramesInTheBuffer()
        {
            var first = Reply(new Frame(2, 3, new List<byte> { 0x10, 0x20 }), 0x06);
            var second = Reply(new Frame(2, 3, new List<byte> { 0x30, 0x40 }), 0x06);

            // Both frames are valid and the second one comes back, with its one-byte short
            // address.
            Assert.True(Frame.TryParse(first.Concat(second).ToList(), out var msg));
            Assert.Single(msg.Adress);
            Assert.Equal(new byte[] { 0x30, 0x40 }, msg.Data);

            // A reply broken by a parity error, then the good repeat.
            first[first.Count - 3] = Tuple.Create(first[first.Count - 3].Item1, true);
            // Count - 3 is the first frame's first data byte.
            Assert.True(Frame.TryParse(first.Concat(second).ToList(), out msg));
            Assert.Equal(new byte[] { 0x30, 0x40 }, msg.Data);

            var longReply = Reply(new Frame(LongAdress, 0, new List<byte> { 0x05 }), 0x86);
            Assert.True(Frame.TryParse(longReply.Concat(longReply).ToList(), out msg));
            Assert.Equal(LongAdress, msg.Adress);
        }

        [Fact]
        public void Converter_ReadsAndWritesBigEndianValues()
        {
            Assert.Equal(new byte[] { 0x3F, 0x80, 0x00, 0x00 }, Converter.SetFloat(1.0f));
            var buffer = new byte[6];
            Converter.SetFloat(-2.5f, buffer, 1);
            Assert.Equal(-2.5f, Converter.GetFloat(buffer, 1));

            var wire = new byte[] { 0x12, 0x34, 0x56, 0x78 };
            Assert.Equal(0x1234, Converter.GetUint16(wire, 0));
            // NonReverse takes the first byte as the low one: 0x12, 0x34 gives 0x3412.
            Assert.Equal(0x3412, Converter.GetUint16NonReverse(wire, 0));
            Assert.Equal(0x123456u, Converter.GetUint24(wire, 0));
            Assert.Equal(0x12345678u, Converter.GetUint32(wire, 0));
            Assert.Equal(0x78563412u, Converter.GetUint32NonReverse(wire, 0));

            // Only the low three bytes are kept; 0x7F is dropped.
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56 }, Converter.SetUInt24(0x7F123456));
            Assert.Equal(wire, Converter.SetUInt(0x12345678));
            Assert.Equal(wire, Converter.SetInt(0x12345678));
            Assert.Equal(new byte[] { 0xFF, 0xFE }, Converter.SetInt16(-2));
            Assert.Equal(new byte[] { 0x12, 0x34 }, Converter.SetUInt16(0x1234));
            Assert.Equal(Math.PI, Converter.GetDouble(Converter.SetDouble(Math.PI), 0));
        }

        [Fact]
        public void PackedString_PacksFourCharactersIntoThreeBytesAndBack()
        {
            // Text is packed as capitals, each keeping its low six bits: A, B, C, D give 000001
            // 000010 000011 000100, regrouped as 0x04 0x20 0xC4; space, 0, 3, space give 0x83 0x0C
            // 0xE0.
            Assert.Equal(new byte[] { 0x04, 0x20, 0xC4, 0x83, 0x0C, 0xE0 }, new PackedString("abcd 03 ").ToPacked());
            Assert.Equal("ABCD 03 ", new PackedString(new byte[] { 0x04, 0x20, 0xC4, 0x83, 0x0C, 0xE0 }).ToString());
        }

        [Fact]
        public void PackedString_SpacesOutCharactersOutsideTheAlphabet()
        {
            // Braces and the Cyrillic letters pack as spaces.
            Assert.Equal(new PackedString("A  B    ").ToPacked(), new PackedString("A{}BТЕСТ").ToPacked());
        }

        [Fact]
        public void ResponseStatus_TellsACommunicationErrorFromACommandResult()
        {
            // 0x90 has its top bit set and decodes as presence and framing flags with command
            // status 0.
            var error = new ResponseStatus(0x90, 0x40);
            Assert.Equal(CommunicationErrorFlags.Error_Presence | CommunicationErrorFlags.Error_Framing, error.CommunicationStatus);
            Assert.Equal(0, error.CommandStatus);
            Assert.Equal(DeviceStatusFlags.ConfigurationChanged, error.DeviceStatus);

            // 7 has the top bit clear, so it stays a command status; GetDeviceStatus returns the
            // raw 0x81.
            var result = new ResponseStatus(7, 0x81);
            Assert.Equal(CommunicationErrorFlags.None, result.CommunicationStatus);
            Assert.Equal(7, result.CommandStatus);
            Assert.Equal(0x81, result.GetDeviceStatus());
        }

        [Fact]
        public void UserCorrection_ResizesFillsAndSortsItsPoints()
        {
            var correction = new UserCorrection();
            // Four points, Y starting at 10 in steps of 5.
            correction.SetDefault(4, 10, 5);
            Assert.Equal(new[] { 10f, 15f, 20f, 25f }, correction.Points.Select(p => p.Y));

            correction.Points[0].X = 30;
            correction.Count = 2;
            Assert.Equal(2, correction.Points.Count);
            // GetSorted puts the untouched second point (X 15) before the first (X 30), while
            // Points keeps its order.
            Assert.Equal(new[] { 15f, 30f }, correction.GetSorted().Select(p => p.X));
            Assert.Equal(30f, correction.Points[0].X);

            correction.Count = 3;
            // Growing the count adds a point with X 0.
            Assert.Equal(0f, correction.Points[2].X);
        }
    }
}
