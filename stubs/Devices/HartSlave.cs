/*
 * Stand-in for a HART field device (slave), used by the tests in place of an instrument. It sits on
 * the master side of a pseudo-terminal pair (openpty from libc); the program opens PortName (the
 * /dev/pts/N slave path) as its serial port. It reads request frames (preambles, delimiter 0x02 or
 * 0x82, short or long address, command, byte count, data, XOR check byte), answers the ones
 * addressed to it from its own state by the rules of the universal commands (and 34, 35, 103 of
 * the common-practice ones), and builds the reply frame with its two status bytes and check byte.
 * Commands are entries of Commands (number -> handler of the request data returning the reply
 * data), so a test or a subclass can add device-specific ones; command 31 carries 16-bit numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Devices
{
    public class HartSlave : IDisposable
    {
        [DllImport("libc", SetLastError = true)]
        private static extern int openpty(out int master, out int slave, IntPtr name, IntPtr termios, IntPtr winsize);
        [DllImport("libc")]
        private static extern IntPtr ttyname(int fd);
        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr read(int fd, byte[] buf, IntPtr count);
        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr write(int fd, byte[] buf, IntPtr count);
        [DllImport("libc")]
        private static extern int close(int fd);
        [DllImport("libc")]
        private static extern int poll(ref PollFd fds, uint nfds, int timeout);

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd { public int Fd; public short Events; public short Revents; }

        private readonly int _master, _slave;
        private readonly Thread _thread;
        private volatile bool _run = true;
        private readonly List<byte> _input = new List<byte>();

        /// <summary>Path the program opens as its serial port.</summary>
        public string PortName { get; }

        // Identity (command 0)
        public byte PollingAddress = 0;
        public byte HartRevision = 7;
        public ushort DeviceType = 0xE356;
        public ushort ManufacturerId = 0x60B2;
        public int DeviceId = 0x123456;
        public byte DeviceRevision = 4, SoftwareRevision = 3, HardwareRevision = 0x08, Preambles = 5;

        // Process values and configuration
        public byte UnitsCode = 12; // kPa
        public float PV = 62.5f;
        public float UpperRange = 100f, LowerRange = 0f, Damping = 0.5f;
        public byte AlarmCode = 0, TransferFunction = 0, LoopCurrentMode = 1;
        public byte[] TagPacked = Pack("PT-101", 8);
        public byte[] DescriptorPacked = Pack("PRESSURE LINE 1", 16);
        public byte[] MessagePacked = Pack("HELLO FROM THE FIELD", 32);
        public byte Day = 18, Month = 12, Year = 126;
        public byte[] LongTag = Encoding.Latin1.GetBytes("Pressure line 1, room 12".PadRight(32, '\0'));
        public byte BurstMessage;
        public uint BurstPeriod, BurstMaxPeriod; // 1/32 ms
        public byte DeviceStatus = 0;

        /// <summary>Command number -> response code to answer with instead of carrying it out.</summary>
        public Dictionary<int, byte> FailWith = new Dictionary<int, byte>();
        /// <summary>Commands the device hears and does not answer.</summary>
        public HashSet<int> Silent = new HashSet<int>();
        /// <summary>Number of requests addressed to this device, by command number.</summary>
        public Dictionary<int, int> Received = new Dictionary<int, int>();

        /// <summary>Command number -> handler taking the request data and giving the reply data.</summary>
        public Dictionary<int, Func<List<byte>, List<byte>>> Commands;

        public HartSlave()
        {
            Commands = new Dictionary<int, Func<List<byte>, List<byte>>>
            {
                [0] = d => Identity(),
                [1] = d => Concat(new[] { UnitsCode }, Float(PV)),
                [2] = d => Concat(Float(Current), Float(Percent)),
                [3] = d => Concat(Float(Current), new[] { UnitsCode }, Float(PV)),
                [6] = d => { PollingAddress = d[0]; if (d.Count > 1) LoopCurrentMode = d[1]; return new List<byte> { PollingAddress, LoopCurrentMode }; },
                [7] = d => new List<byte> { PollingAddress, LoopCurrentMode },
                [12] = d => MessagePacked.ToList(),
                [13] = d => Concat(TagPacked, DescriptorPacked, new[] { Day, Month, Year }),
                [15] = d => Concat(new[] { AlarmCode, TransferFunction, UnitsCode }, Float(UpperRange), Float(LowerRange), Float(Damping), new byte[] { 0, 250, 0 }),
                [17] = d => { MessagePacked = d.Take(24).ToArray(); return Commands[12](d); },
                [18] = d => { TagPacked = d.Take(6).ToArray(); DescriptorPacked = d.Skip(6).Take(12).ToArray(); Day = d[18]; Month = d[19]; Year = d[20]; return Commands[13](d); },
                [20] = d => LongTag.ToList(),
                [22] = d => { LongTag = d.Take(32).ToArray(); return LongTag.ToList(); },
                [34] = d => { Damping = GetFloat(d, 0); return Float(Damping).ToList(); },
                [35] = d => { UnitsCode = d[0]; UpperRange = GetFloat(d, 1); LowerRange = GetFloat(d, 5); return Concat(new[] { UnitsCode }, Float(UpperRange), Float(LowerRange)); },
                [48] = d => new List<byte>(new byte[9]),
                [103] = d => { BurstMessage = d[0]; BurstPeriod = GetUInt(d, 1); BurstMaxPeriod = GetUInt(d, 5); return d.Take(9).ToList(); },
            };
            // Minimum request data per command; less gives response code 5.
            _minData = new Dictionary<int, int> { [6] = 1, [17] = 24, [18] = 21, [22] = 32, [31] = 2, [34] = 4, [35] = 9, [103] = 9 };

            if (openpty(out _master, out _slave, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero) != 0)
                throw new InvalidOperationException("openpty failed: " + Marshal.GetLastWin32Error());
            PortName = Marshal.PtrToStringAnsi(ttyname(_slave));
            _thread = new Thread(Run) { IsBackground = true };
            _thread.Start();
        }

        private readonly Dictionary<int, int> _minData;

        /// <summary>Loop current from PV and the range: 4 mA at the lower value, 20 mA at the upper.</summary>
        public float Current => 4f + 16f * Percent / 100f;
        public float Percent => (PV - LowerRange) / (UpperRange - LowerRange) * 100f;

        public string Tag => Unpack(TagPacked);
        public string Descriptor => Unpack(DescriptorPacked);
        public string Message => Unpack(MessagePacked);

        private List<byte> Identity()
        {
            var id = new List<byte> { 254 };
            if (HartRevision >= 7) id.AddRange(new[] { (byte)(DeviceType >> 8), (byte)DeviceType });
            else id.AddRange(new[] { (byte)ManufacturerId, (byte)DeviceType });
            id.AddRange(new[] { Preambles, HartRevision, DeviceRevision, SoftwareRevision, HardwareRevision, (byte)0 });
            id.AddRange(UInt24(DeviceId));
            if (HartRevision >= 7)
                id.AddRange(new byte[] { Preambles, 4, 0, 1, 0, (byte)(ManufacturerId >> 8), (byte)ManufacturerId, (byte)(ManufacturerId >> 8), (byte)ManufacturerId, 1 });
            return id;
        }

        /// <summary>The 5-byte long address without the master and burst bits.</summary>
        private byte[] LongAddress()
        {
            byte first = HartRevision >= 7 ? (byte)(DeviceType >> 8) : (byte)ManufacturerId;
            return Concat(new[] { (byte)(first & 0x3F), (byte)DeviceType }, UInt24(DeviceId)).ToArray();
        }

        private void Run()
        {
            var buf = new byte[256];
            var pfd = new PollFd { Fd = _master, Events = 1 };
            while (_run)
            {
                pfd.Revents = 0;
                if (poll(ref pfd, 1, 50) <= 0 || (pfd.Revents & 1) == 0) continue;
                int n = (int)read(_master, buf, (IntPtr)buf.Length);
                if (n <= 0) continue;
                _input.AddRange(buf.Take(n));
                while (TryTakeRequest(out byte delimiter, out byte[] address, out int command, out List<byte> data))
                    Answer(delimiter, address, command, data);
            }
        }

        /// <summary>Finds a whole request frame after at least two preambles and removes it from the input.</summary>
        private bool TryTakeRequest(out byte delimiter, out byte[] address, out int command, out List<byte> data)
        {
            delimiter = 0; address = null; command = 0; data = null;
            for (int i = 2; i < _input.Count; i++)
            {
                if ((_input[i] != 0x02 && _input[i] != 0x82) || _input[i - 1] != 0xFF || _input[i - 2] != 0xFF) continue;
                int addrLen = _input[i] == 0x82 ? 5 : 1;
                int countAt = i + addrLen + 2;
                if (countAt >= _input.Count) return false;
                int end = countAt + _input[countAt] + 1;
                if (end >= _input.Count) return false;
                byte check = 0;
                for (int k = i; k < end; k++) check ^= _input[k];
                if (check != _input[end]) continue;
                delimiter = _input[i];
                address = _input.GetRange(i + 1, addrLen).ToArray();
                command = _input[i + addrLen + 1];
                data = _input.GetRange(countAt + 1, _input[countAt]);
                _input.RemoveRange(0, end + 1);
                return true;
            }
            return false;
        }

        private void Answer(byte delimiter, byte[] address, int command, List<byte> data)
        {
            bool broadcast = address.Length == 5 && address.Skip(1).All(b => b == 0) && (address[0] & 0x3F) == 0;
            bool mine = address.Length == 1 ? (address[0] & 0x3F) == PollingAddress
                : broadcast ? command == 0 || (command == 11 && data.Take(6).SequenceEqual(TagPacked))
                : address.Select((b, k) => k == 0 ? (byte)(b & 0x3F) : b).SequenceEqual(LongAddress());
            if (!mine) return;
            int number = command == 31 && data.Count >= 2 ? (data[0] << 8) | data[1] : command;
            Received[number] = Received.TryGetValue(number, out int c) ? c + 1 : 1;
            if (Silent.Contains(number)) return;

            byte code = 0;
            List<byte> reply = new List<byte>();
            var request = command == 31 ? data.Skip(2).ToList() : data;
            if (FailWith.TryGetValue(number, out byte fail)) code = fail;
            else if (!Commands.ContainsKey(number == 11 ? 0 : number)) code = 64;
            else if (_minData.TryGetValue(command, out int min) && data.Count < min) code = 5;
            else reply = Commands[number == 11 ? 0 : number](request);
            if (command == 31) reply.InsertRange(0, new[] { data[0], data[1] });

            var frame = new List<byte>();
            frame.Add((byte)(delimiter == 0x82 ? 0x86 : 0x06));
            if (address.Length == 1) frame.Add((byte)((address[0] & 0x80) | PollingAddress));
            else frame.AddRange(Concat(new[] { (byte)((address[0] & 0x80) | LongAddress()[0]) }, LongAddress().Skip(1)));
            frame.Add((byte)command);
            frame.Add((byte)(reply.Count + 2));
            frame.Add(code);
            frame.Add(DeviceStatus);
            frame.AddRange(reply);
            byte check = 0;
            foreach (var b in frame) check ^= b;
            frame.Add(check);
            frame.InsertRange(0, Enumerable.Repeat((byte)0xFF, Preambles));
            write(_master, frame.ToArray(), (IntPtr)frame.Count);
        }

        public static List<byte> Concat(params IEnumerable<byte>[] parts) => parts.SelectMany(p => p).ToList();
        public static byte[] Float(float v) => BitConverter.GetBytes(v).Reverse().ToArray();
        public static float GetFloat(List<byte> d, int i) => BitConverter.ToSingle(d.Skip(i).Take(4).Reverse().ToArray(), 0);
        public static uint GetUInt(List<byte> d, int i) => (uint)((d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3]);
        public static byte[] UInt24(int v) => new[] { (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        /// <summary>HART packed ASCII: 6 bits per character, filled with spaces on the right.</summary>
        public static byte[] Pack(string text, int chars)
        {
            var codes = text.ToUpperInvariant().PadRight(chars).Take(chars).Select(ch => ch >= 0x20 && ch < 0x60 ? ch & 0x3F : 0x20).ToArray();
            var res = new List<byte>();
            for (int i = 0; i < codes.Length; i += 4)
            {
                int v = (codes[i] << 18) | (codes[i + 1] << 12) | (codes[i + 2] << 6) | codes[i + 3];
                res.AddRange(new[] { (byte)(v >> 16), (byte)(v >> 8), (byte)v });
            }
            return res.ToArray();
        }

        public static string Unpack(byte[] packed)
        {
            var sb = new StringBuilder();
            for (int i = 0; i + 2 < packed.Length; i += 3)
            {
                int v = (packed[i] << 16) | (packed[i + 1] << 8) | packed[i + 2];
                for (int s = 18; s >= 0; s -= 6)
                {
                    int c = (v >> s) & 0x3F;
                    sb.Append((char)(c < 0x20 ? c + 0x40 : c));
                }
            }
            return sb.ToString().TrimEnd();
        }

        public void Dispose()
        {
            _run = false;
            _thread.Join();
            close(_slave);
            close(_master);
        }
    }
}
