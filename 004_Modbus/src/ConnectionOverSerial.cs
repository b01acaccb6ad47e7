/*
 * Runs a serial Modbus master that sends one request at a time and matches replies to it. A queue
 * timer takes the next message only when no request is pending and sends it, arming a timeout. The
 * port's receive handler appends bytes to a shared locked buffer and restarts a decode timer, so
 * decoding runs after the line goes quiet. Decode splits the frame and checks its CRC. A reply
 * whose command matches the pending request, or has the 0x80 exception bit set, ends the request.
 * Timeouts resend until the retries run out. Connect must be called before anything is sent.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;

namespace Modbus
{
    class ConnectionOverSerial : Connection
    {
        readonly SerialPort _port = new SerialPort();
        /// <summary>
        /// Raw bytes gathered from the port. The receive handler and the timer handlers share it,
        /// so every access locks it.
        /// </summary>
        List<byte> _rcvdBuffer = new List<byte>();
        public override bool IsConnected => _port.IsOpen;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public ConnectionOverSerial(string comPort, int baudRate, int timeOut, int retryCount)
        {
            // An empty or null port name is logged and the constructor returns early. A name
            // missing from GetPortNames is logged and kept, so Connect fails to open it.
            if (comPort == null || comPort == "")
            {
                if(Callbacks.LogMessageEvent != null)
                    Callbacks.LogMessageEvent("Ошибка: Параметр не может быть NULL, comPort");
                return;
            }
            
            if (!SerialPort.GetPortNames().Contains(comPort))
            {
                if (Callbacks.LogMessageEvent != null)
                    Callbacks.LogMessageEvent("Ошибка: Данный COM-порт не существует");
            }
            
            // TimeOutMS from the device becomes the timeout timer's interval; the retry count is
            // copied for each new request.
            _port.PortName = comPort;
            _port.BaudRate = baudRate;
            _retryCount = retryCount;
            _timeOutTimer.Interval = timeOut;

        }

        public bool Connect()
        {
            try
            {
                _port.Open();
                // Handlers are attached only after Open succeeds. If it throws, nothing is
                // attached and false is returned.
                _port.DataReceived += DataReceived;
                _queuTimer.Elapsed += QueuTimer_Elapsed;
                _decodeTimer.Elapsed += DecodeTimer_Elapsed;
                _timeOutTimer.Elapsed += TimeOutTimer_Elapsed;
                // The timeout timer is left off here; Send starts it for each request.
                _queuTimer.Enabled = true;
                _decodeTimer.Enabled = true;
                return true;
            }
            catch (Exception ex)
            {
                Callbacks.LogMessageEvent?.Invoke("Ошибка: " + ex.Message);
                return false;
            }
        }

        public override void Disconnect()
        {
            // Handlers are detached and timers disabled before the port closes, so no timer sends
            // on a closed port.
            _port.DataReceived -= DataReceived;
            _queuTimer.Elapsed -= QueuTimer_Elapsed;
            _decodeTimer.Elapsed -= DecodeTimer_Elapsed;
            _timeOutTimer.Elapsed -= TimeOutTimer_Elapsed;
            _decodeTimer.Enabled = false;
            _queuTimer.Enabled = false;
            _timeOutTimer.Enabled = false;
            QueueClear();
            _port.Close();
        }

        public override void QueueAdd(Message message)
        {
            _queueMessages.Enqueue(message);
            // The reported count excludes a message already dequeued for sending.
            Callbacks.CommandsQueueCountEvent?.Invoke(_queueMessages.Count);
        }

        public override void QueueClear()
        {
            _queueMessages.Clear();
            Callbacks.CommandsQueueCountEvent?.Invoke(_queueMessages.Count);
        }

        void Send(Message message)
        {
            // Bytes left from an earlier reply (stray or failing the CRC) would spoil the next one.
            lock (_rcvdBuffer)
                _rcvdBuffer.Clear();
            _port.Write(message.Bytes, 0, message.Bytes.Length);
            _timeOutTimer.Start();
        }

        void QueuTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // _currentMsg being set means a request is in flight, and nothing more is sent until a
            // reply or final timeout clears it.
            if (_queueMessages.Count == 0 || _currentMsg != null)
                return;
            
                _currentMsg = _queueMessages.Dequeue();
                // The counter is reset for each message: with retryCount 2 a request goes out at
                // most three times.
                _currentRetryCount = _retryCount;
                Send(_currentMsg);
        }

        Message Decode(byte[] buf)
        {
            Message mes = new Message();
            if (buf.Length < 5)
                return null;

            mes.SlaveId = buf[0];
            mes.Command = buf[1];

            // Frame layout is slave, command, data, then CRC low byte and high byte. A 7-byte
            // buffer yields 3 data bytes, and the 5-byte minimum yields 1.
            byte[] data = new byte[buf.Length - 2 - 2];

            for (int i = 0; i < data.Length; i++)
                data[i] = buf[i + 2];

            mes.Data = data;

            mes.Crc16 = (ushort)(buf[buf.Length - 2] | buf[buf.Length - 1] << 8);

            List<byte> messageByte = new List<byte>();

            messageByte.Add(mes.SlaveId);
            messageByte.Add(mes.Command);
            messageByte.AddRange(mes.Data);
            messageByte.AddRange(BitConverter.GetBytes(mes.Crc16));
            // Bytes is rebuilt from the parsed fields before the CRC check runs.
            mes.Bytes = messageByte.ToArray();
            
            if (mes.CheckCRC16())
            {
                return mes;
            }
            else
            {
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoOptimization)]
        private void DecodeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer is stopped so that each quiet gap yields one decode attempt.
            _decodeTimer.Stop();
            _decodeTimer.Enabled = false;
            Message message;
            lock (_rcvdBuffer)
            {
                message = Decode(_rcvdBuffer.ToArray());
                if (message != null)
                    _rcvdBuffer.Clear();
            }

            // A short or CRC-failing frame keeps the buffer and restarts the timer. Later bytes
            // are appended and decoding is retried on the longer buffer; the next Send clears it.
            if (message == null)
            {
                _decodeTimer.Enabled = true;
                _decodeTimer.Start();
                return;
            }

            if (message != null)
            {
                // A reply that is neither an exception nor the pending command is dropped. The
                // timeout keeps running, so the request is retried.
                if (_currentMsg?.Command == message.Command ||
                    (message.Command & 0x80) == 0x80)
                {
                    _timeOutTimer.Stop();
                    Callbacks.CommandsQueueCountEvent?.Invoke(_queueMessages.Count);
                    // Rebuilt from the pending command so the caller gets the request alongside
                    // the reply. Cleared before the callbacks, so a throwing handler cannot stall
                    // the queue.
                    Message MessageSent = _currentMsg;
                    _currentMsg = null;
                    if ((message.Command & 0x80) == 0x80)
                    {
                        // Exception replies carry the function code plus 0x80; 0x83 is reported as
                        // 0x03.
                        message.Command = (byte)(message.Command & ~0x80);
                        Callbacks.MessageRecievedErrorEvent?.Invoke(message);
                    }
                    else
                    {
                        Callbacks.MessageRecievedEvent?.Invoke(message, new Message(MessageSent.SlaveId, MessageSent.Command, MessageSent.Data));
                    }
                }
            }
        }

        private void TimeOutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _timeOutTimer.Stop();

            // Each timeout while retries remain resends the same message and restarts the timer.
            if (_currentRetryCount != 0)
            {
                _currentRetryCount--;
                Send(_currentMsg);
            }
            else
            {
                // Clearing the pending request lets the queue timer move on to the next message.
                Message message = _currentMsg;
                _currentMsg = null;
                Callbacks.MessageNonRecievedEvent?.Invoke(message);
                Callbacks.CommandsQueueCountEvent?.Invoke(_queueMessages.Count);
            }
        }

       void DataReceived(object sender, SerialDataReceivedEventArgs arguments)
        {
            // Stopping here and starting at the end restarts the interval, so a frame arriving in
            // pieces is gathered before any decode.
            _decodeTimer.Stop();
            SerialPort sp = (SerialPort)sender;
            byte[] buf;

            try
            {
                buf = new byte[sp.BytesToRead];
                sp.Read(buf, 0, buf.Length);
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is ObjectDisposedException)
            {
                // Disconnect closed the port while these bytes came in.
                return;
            }

            lock (_rcvdBuffer)
                _rcvdBuffer.AddRange(buf);

            _decodeTimer.Start();
        }
    }
}
