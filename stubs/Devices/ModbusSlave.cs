// Stand-in for a Modbus-RTU slave (the instruments of 002_MainApp/src/ModbusDevices), for tests.
// It sits on the master side of a pseudo-terminal pair (openpty from libc); the program's serial
// transport opens PortName. Requests are framed by their CRC; replies are computed from the
// registers and packets it holds: FC3 reads, FC16 writes, FC17 identification records, FC 0x41
// (the modem's received-packet buffer, one packet per request, a 0 byte when empty). Other codes
// get exception 1, registers outside the map exception 2. The CRC is the Modbus CRC-16.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace Devices
{
    public class ModbusSlave : IDisposable
    {
        public byte Address = 1;
        public uint DeviceId;
        public ushort FwVersion;
        public ushort HwVersion;
        public readonly ushort[] Registers = new ushort[1024];
        /// <summary>Packets the modem holds, each a 38-byte record, handed out by FC 0x41.</summary>
        public readonly Queue<byte[]> Packets = new Queue<byte[]>();
        /// <summary>Requests to leave unanswered.</summary>
        public int DropNext;
        /// <summary>Replies to send with a spoiled CRC.</summary>
        public int CorruptNext;
        public int ReplyDelayMs;
        /// <summary>Every request frame received, answered or not.</summary>
        public readonly List<byte[]> Requests = new List<byte[]>();

        public string PortName { get; }

        readonly int _master, _slave;
        readonly Thread _thread;
        volatile bool _run = true;

        public ModbusSlave()
        {
            if (openpty(out _master, out _slave, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero) != 0)
                throw new InvalidOperationException("openpty failed");
            PortName = Marshal.PtrToStringAnsi(ttyname(_slave));
            _thread = new Thread(Loop) { IsBackground = true };
            _thread.Start();
        }

        public int RequestCount { get { lock (Requests) return Requests.Count; } }

        void Loop()
        {
            var frame = new List<byte>();
            var buf = new byte[512];
            var fds = new PollFd[] { new PollFd { fd = _master, events = 1 } };
            while (_run)
            {
                if (poll(fds, 1, 20) <= 0 || (fds[0].revents & 1) == 0)
                {
                    if (fds[0].revents != 0) Thread.Sleep(5); // no reader on the far side yet
                    continue;
                }
                int n = (int)read(_master, buf, (IntPtr)buf.Length);
                if (n <= 0) continue;
                for (int i = 0; i < n; i++) frame.Add(buf[i]);
                byte[] req = frame.ToArray();
                if (req.Length < 4 || Crc(req, req.Length - 2) != (req[req.Length - 2] | req[req.Length - 1] << 8))
                    continue;
                frame.Clear();
                lock (Requests) Requests.Add(req);
                // Broadcast frames (address 0) are skipped here too: a slave following the Modbus
                // specification carries out a broadcast write without replying, while this stub
                // neither applies nor answers it.
                if (req[0] != Address || DropNext > 0 && DropNext-- > 0)
                    continue;
                byte[] reply = Reply(req[1], req[2..^2]);
                if (ReplyDelayMs > 0) Thread.Sleep(ReplyDelayMs);
                Send(req[1], reply);
            }
        }

        byte[] Reply(byte fc, byte[] d)
        {
            switch (fc)
            {
                case 0x03:
                    {
                        // Unlike the Modbus specification, which answers a read quantity outside 1
                        // to 125 with exception 3, this stub checks only that start plus count
                        // fits in Registers, so a count of 0 gets a normal, empty reply.
                        int start = d[0] << 8 | d[1], count = d[2] << 8 | d[3];
                        if (start + count > Registers.Length) return null;
                        var r = new List<byte> { (byte)(count * 2) };
                        for (int i = 0; i < count; i++)
                        {
                            r.Add((byte)(Registers[start + i] >> 8));
                            r.Add((byte)Registers[start + i]);
                        }
                        return r.ToArray();
                    }
                case 0x10:
                    {
                        // The byte count in d[4] is ignored and the quantity is not limited to 1
                        // to 123; the Modbus specification answers either case with exception 3,
                        // but this stub takes the values from d[5] on.
                        int start = d[0] << 8 | d[1], count = d[2] << 8 | d[3];
                        if (start + count > Registers.Length) return null;
                        for (int i = 0; i < count; i++)
                            Registers[start + i] = (ushort)(d[5 + 2 * i] << 8 | d[6 + 2 * i]);
                        return d[0..4];
                    }
                case 0x11:
                    {
                        var r = new List<byte> { 0x81, 4 };
                        r.AddRange(BitConverter.GetBytes(DeviceId));
                        r.AddRange(new byte[] { 0x82, 2 });
                        r.AddRange(BitConverter.GetBytes(FwVersion));
                        r.AddRange(new byte[] { 0x83, 2 });
                        r.AddRange(BitConverter.GetBytes(HwVersion));
                        r.Insert(0, (byte)r.Count);
                        return r.ToArray();
                    }
                case 0x41:
                    {
                        if (Packets.Count == 0) return new byte[] { 0 };
                        var r = new List<byte> { 1 };
                        r.AddRange(Packets.Dequeue());
                        return r.ToArray();
                    }
                default:
                    return new byte[] { 1 };
            }
        }

        void Send(byte fc, byte[] data)
        {
            var f = new List<byte> { Address, fc };
            if (data == null || fc != 0x03 && fc != 0x10 && fc != 0x11 && fc != 0x41)
            {
                f[1] |= 0x80;
                data = new byte[] { (byte)(data == null ? 2 : 1) };
            }
            f.AddRange(data);
            int crc = Crc(f.ToArray(), f.Count);
            if (CorruptNext > 0 && CorruptNext-- > 0) crc ^= 0xFFFF;
            f.Add((byte)crc);
            f.Add((byte)(crc >> 8));
            byte[] bytes = f.ToArray();
            write(_master, bytes, (IntPtr)bytes.Length);
        }

        static int Crc(byte[] b, int len)
        {
            int crc = 0xFFFF;
            for (int j = 0; j < len; j++)
            {
                crc ^= b[j];
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }
            return crc;
        }

        public void Dispose()
        {
            _run = false;
            _thread.Join();
            close(_master);
            close(_slave);
        }

        [StructLayout(LayoutKind.Sequential)]
        struct PollFd { public int fd; public short events; public short revents; }

        [DllImport("libc", SetLastError = true)]
        static extern int openpty(out int master, out int slave, IntPtr name, IntPtr termp, IntPtr winp);
        [DllImport("libc")]
        static extern IntPtr ttyname(int fd);
        [DllImport("libc", SetLastError = true)]
        static extern int poll([In, Out] PollFd[] fds, uint nfds, int timeout);
        [DllImport("libc", SetLastError = true)]
        static extern IntPtr read(int fd, byte[] buf, IntPtr count);
        [DllImport("libc", SetLastError = true)]
        static extern IntPtr write(int fd, byte[] buf, IntPtr count);
        [DllImport("libc")]
        static extern int close(int fd);
    }
}
