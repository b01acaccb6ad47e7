/*
 * Builds Modbus request frames for one slave address and queues them on a serial connection that
 * it creates and owns. Each command method packs its arguments into a payload, most fields high
 * byte first, and calls QueueAdd; replies come back only through the connection's Callbacks, not
 * through these methods. The connection's queue-count event feeds ProcessingCommandCount, which
 * raises PropertyChanged for bindings. Helper methods convert between floats or 32-bit integers
 * and register pairs, swap register bytes and format hex strings.
 */
using System;
using System.Text;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Modbus
{
    public class BasicDevice : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private int _processingCommandCount;
        private readonly Connection _connection;
        /// <summary>
        /// Counts requests still waiting in the connection queue. The message being sent is
        /// dequeued first, so it is not counted. The setter raises PropertyChanged on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        public int ProcessingCommandCount
        {
            get => _processingCommandCount;
            set
            {
                _processingCommandCount = value;
                OnPropertyChanged(nameof(ProcessingCommandCount));
            }
        }

        public Connection ConnectionInstance => _connection;
        /// <summary>
        /// Slave address placed in every frame this device queues.
        /// </summary>
        protected byte PollingAddress { get; set; }

        public bool IsOpen => _connection.IsConnected;

        /// <summary>
        /// The connection is always a ConnectionOverSerial, so the cast in Connect always succeeds.
        /// The port is not opened here; Connect must be called before queued requests are sent.
        /// </summary>
        public BasicDevice(byte id, string ComPort, int BaudRate, int TimeOutMS, int RetryCount)
        {
            PollingAddress = id;
            _connection = new ConnectionOverSerial(ComPort, BaudRate, TimeOutMS, RetryCount);
            _connection.Callbacks.CommandsQueueCountEvent += CommandQueueCount;
        }

        // ПОДКЛЮЧЕНИЕ
        public bool Connect()
        {
            // Removing the handler before adding it leaves exactly one subscription, whether
            // Connect follows the constructor or a Disconnect.
            _connection.Callbacks.CommandsQueueCountEvent -= CommandQueueCount;
            _connection.Callbacks.CommandsQueueCountEvent += CommandQueueCount;
            return (_connection as ConnectionOverSerial).Connect();
        }

        public void C17_ReportServerID()
        {  
            _connection.QueueAdd(new Message(PollingAddress, 0x11, new byte[] {  }));
        }
        
        public void C3_ReadHoldingRegister(ushort startAddress, ushort count)
        {
            // Payload is start address then count, each high byte first: start 0x1234 with count 2
            // gives 12 34 00 02.
            _connection.QueueAdd(new Message(PollingAddress, 0x03, new byte[]
            {
                (byte)(startAddress >> 8),
                (byte)(startAddress & 0xFF),
                (byte)(count >> 8),
                (byte)(count & 0xFF)
            }));
        }

        public void C4_ReadInputRegister(ushort startAddress, ushort count)
        {
            _connection.QueueAdd(new Message(PollingAddress, 0x04, new byte[]
            {
                (byte)(startAddress >> 8),
                (byte)(startAddress & 0xFF),
                (byte)(count >> 8),
                (byte)(count & 0xFF)
            }));
        }

        public void C6_WriteRegister(ushort startAddress, ushort value)
        {
            _connection.QueueAdd(new Message(PollingAddress, 0x06, new byte[]
            {
                (byte)(startAddress >> 8),
                (byte)(startAddress & 0xFF),
                (byte)(value >> 8),
                (byte)(value & 0xFF)
            }));
        }
        public void C16_WriteRegisters(ushort startAddress, ushort[] values)
        {
            // Layout is address (2 bytes), register count (2), byte count (1), then each value
            // high byte first. Values {0x0102, 0x0304} give 9 bytes: addr, 00 02, 04, 01 02 03 04.
            byte[] dataArray = new byte[values.Length * 2 + 5];
            dataArray[0] = (byte)(startAddress >> 8);
            dataArray[1] = (byte)(startAddress & 0xFF);
            dataArray[2] = (byte)(values.Length >> 8);
            dataArray[3] = (byte)(values.Length & 0xFF);
            dataArray[4] = (byte)(values.Length * 2);
            int k = 5;
            int j = 0;
            // k steps through the value area two bytes at a time, and j is the matching index into
            // values.
            while (k < dataArray.Length)
            {
                dataArray[k] = (byte)(values[j] >> 8);
                dataArray[k + 1] = (byte)(values[j] & 0xFF);
                k = k + 2;
                j++;
            }

            _connection.QueueAdd(new Message(PollingAddress, 0x10, dataArray));
        }

        public void C66_ReadRecordsBlock(int NumRecordsBlock)
        {
            byte[] dataArray = new byte[4];
            // The block number is sent as four bytes, most significant first. Negative numbers go
            // out as their two's-complement bytes.
            dataArray[0] = (byte)((NumRecordsBlock >> 24) & 0xFF);
            dataArray[1] = (byte)((NumRecordsBlock >> 16) & 0xFF);
            dataArray[2] = (byte)((NumRecordsBlock >> 8) & 0xFF);
            dataArray[3] = (byte)(NumRecordsBlock & 0xFF);
            _connection.QueueAdd(new Message(PollingAddress, 0x42, dataArray));
        }

        public void C_Custom(byte CommandNumber, byte[] Payload)
        {
            _connection.QueueAdd(new Message(PollingAddress, CommandNumber, Payload));
        }

        public float GetSingle(ushort highOrderValue, ushort lowOrderValue)
        {
            // On a little-endian machine, the low word's bytes followed by the high word's bytes
            // give a float whose upper 16 bits are highOrderValue. For example, 0x3F80 and 0x0000
            // give 1.0f.
            var bytes = BitConverter.GetBytes(lowOrderValue).Concat(BitConverter.GetBytes(highOrderValue)).ToArray();
            return BitConverter.ToSingle(bytes, 0);
        }
        public ushort[] GetBytes(float value)
        {
            ushort[] res = new ushort[2];
            // On a little-endian machine res[0] holds the low word and res[1] the high word: 1.0f
            // gives {0x0000, 0x3F80}. GetSingle(res[1], res[0]) restores the value.
            byte[] data = BitConverter.GetBytes(value);
            res[0] = (ushort)(data[0] | (data[1] << 8));
            res[1] = (ushort)((data[2]) | (data[3] << 8));
            return res;
        }
        public ushort[] GetBytes(uint value)
        {
            ushort[] res = new ushort[2];
            byte[] data = BitConverter.GetBytes(value);
            res[0] = (ushort)(data[0] | (data[1] << 8));
            res[1] = (ushort)((data[2]) | (data[3] << 8));
            return res;
        }
        public ushort[] GetBytes(int value)
        {
            ushort[] res = new ushort[2];
            byte[] data = BitConverter.GetBytes(value);
            res[0] = (ushort)(data[0] | (data[1] << 8));
            res[1] = (ushort)((data[2]) | (data[3] << 8));
            return res;
        }

        public ushort SwapBytes(ushort value)
        {
            // Exchanges the two bytes of one register: 0x1234 becomes 0x3412.
            return (ushort)(((value & 0xFF) << 8) | ((value >> 8) & 0xFF));
        }

        public ushort[] SwapBytes(ushort[] values)
        {
            var ret = new ushort[values.Length];
            for (var i = 0; i < values.Length; i++)
                ret[i] = SwapBytes(values[i]);
            return ret;
        }

        public string ByteArrayToHexString(byte[] ba)
        {
            // Two uppercase hex digits per byte with no separators: {0x0A, 0xFF} gives "0AFF".
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:X2}", b);
            return hex.ToString();
        }

        public string ByteArrayToHexString(ushort[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length);
            // Four hex digits per value: {0x1234, 0x00FF} gives "123400FF".
            foreach (ushort b in ba)
                hex.AppendFormat("{0:X4}", b);
            return hex.ToString();
        }


        /// <summary>
        /// Queues any command and payload for this device's address, the same way C_Custom does.
        /// </summary>
        public void QueueAdd(byte Command, byte[] Data)
        {
            _connection.QueueAdd(new Message(PollingAddress, Command, Data));
        }

        /// <summary>
        /// Only waiting requests are dropped; a request already sent still waits for its reply or
        /// timeout.
        /// </summary>
        public void QueueClear()
        {
            _connection.QueueClear();
        }

        public void Disconnect()
        {
            // The connection's Disconnect clears the queue and reports a count of 0 while the
            // handler is still attached, so ProcessingCommandCount ends at 0.
            _connection.Disconnect();
            _connection.Callbacks.CommandsQueueCountEvent -= CommandQueueCount;
        }

        void CommandQueueCount(int count)
        {
            ProcessingCommandCount = count;
        }

        /// <summary>
        /// With no argument the caller's member name is used; ProcessingCommandCount passes its own
        /// name explicitly.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
