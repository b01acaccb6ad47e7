/*
 * The serial port of a HART modem: 1200 baud, 8 data bits, odd parity, one stop bit. OpenPort keeps
 * the last failure text in Error. Read returns what arrived within the read timeout, each byte with
 * a flag telling whether the port reported a parity error since the previous read, which is the
 * input Frame.TryParse takes.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace Hart.Serial
{
    public class SerialDevice : ISerialDevice
    {
        private SerialPort _port;
        private volatile bool _parityError;
        private readonly byte[] _buffer = new byte[256];

        /// <summary>
        /// Имя порта (COM3, /dev/ttyUSB0)
        /// </summary>
        public string Port { get; set; }

        /// <summary>
        /// Текст последней ошибки
        /// </summary>
        public string Error { get; private set; } = "";

        public bool IsOpen
        {
            get { return _port != null && _port.IsOpen; }
        }

        public bool OpenPort()
        {
            ClosePort();
            try
            {
                _port = new SerialPort(Port, 1200, Parity.Odd, 8, StopBits.One);
                _port.ReadTimeout = 20;
                _port.WriteTimeout = 2000;
                _port.ErrorReceived += (s, e) => { if (e.EventType == SerialError.RXParity) _parityError = true; };
                _port.Open();
                Error = "";
                return true;
            }
            catch (Exception ex)
            {
                Error = ex.Message;
                _port = null;
                return false;
            }
        }

        public void ClosePort()
        {
            try
            {
                _port?.Close();
            }
            catch (Exception ex)
            {
                Error = ex.Message;
            }
            _port = null;
        }

        public void Write(List<byte> data)
        {
            _port.Write(data.ToArray(), 0, data.Count);
        }

        public List<Tuple<int, bool>> Read()
        {
            var res = new List<Tuple<int, bool>>();
            try
            {
                int count = _port.Read(_buffer, 0, _buffer.Length);
                bool parity = _parityError;
                _parityError = false;
                for (int i = 0; i < count; i++)
                    res.Add(new Tuple<int, bool>(_buffer[i], parity));
            }
            catch (TimeoutException)
            {
            }
            return res;
        }

        public void DiscardInput()
        {
            _port.DiscardInBuffer();
            _parityError = false;
        }
    }
}
