/*
 * Builds, serialises and parses Hart data frames made of a start byte, an address, a command, a
 * byte count, data and an XOR check byte. The two building constructors fill the fields and store
 * the check value. GetBytes puts 0xFF preamble bytes in front and appends a freshly computed check
 * byte. TryParse feeds a list of (value, flag) pairs through a state machine that fills a single
 * Frame instance, calling Clear and GetCRC as it goes. The start byte decides between a one-byte
 * and a five-byte address.
 */
using System;
using System.Collections.Generic;
using System.Net.Mime;
using System.Linq;

namespace Hart
{
	/// <summary>
	/// Класс кадра данных Hart
	/// </summary>
    public class Frame
    {
		/// <summary>
		/// Parser stages in wire order; when the count byte is zero, CRC follows DATA_COUNT
		/// directly.
		/// </summary>
		private enum DECODE_STATE {START, ADDRESS, COMMAND, DATA_COUNT, DATA, CRC }
		/// <summary>
		/// Outcome of the most recent frame; only OK makes TryParse return true.
		/// </summary>
		private enum DECODE_RESULT {NONE, OK, ERROR_PARITY, ERROR_FRAME, ERROR_FRAME_PARITY, ERROR_CRC}

		public enum MESSAGE_TYPE { SHORT, LONG };

		public Frame ()  
		{}

		//  создание фрейма долгого
		public Frame(byte[] adress, int command, List<byte> data)
		{
			_frameType = Frame.MESSAGE_TYPE.LONG;

			// Any other address length returns here, leaving the frame with type LONG and with no
			// start byte, address, data or check value.
			if (adress.Length != 5)
				return;		

			_adress.Add(adress[0]);
			_adress.Add(adress[1]);
			_adress.Add(adress[2]);
			_adress.Add(adress[3]);
			_adress.Add(adress[4]);

			_startType = 0x82;
			_command = command;
			// The count is kept in one byte, so a list of 256 or more bytes gives a wrapped count
			// while every byte is still added to the data.
			_dataCount = (byte) data.Count;
			_data.AddRange(data);
			_crc = GetCRC();
		}

		//  создание фрейма короткого
		public Frame(byte adress, int command, List<byte> data)
		{
			_frameType = Frame.MESSAGE_TYPE.SHORT;

			// The top bit of the one-byte address is forced on, so 0x05 is stored as 0x85.
			adress = (byte)(adress | 0x80);
			_adress.Add(adress);
			_startType = 0x02;
			_command = command;
			_dataCount = (byte) data.Count;
			_data.AddRange(data);
			_crc = GetCRC();
		}

		// Расчет контрольной суммы пакета
		public byte GetCRC()
        {
            // XOR of every header and data byte, using only the low byte of _command; start 0x02,
            // address 0x85, command 0 and no data give 0x02 ^ 0x85 = 0x87.
            byte crc = 0;
            crc ^= _startType;
            for (int i = 0; i < _adress.Count; i++)
            {
                crc ^= _adress[i];
            }
            crc ^= (byte) _command;
            crc ^= _dataCount;
            if (_dataCount > 0)
            {
                for (int i = 0; i < _data.Count; i++)
                {
                    crc ^= (byte)_data[i];
                }
            }
            return crc;
        }

		// Очистка буфера кадра
		public void Clear()
        {
            // Zeroing the two preamble bytes means the parser must see two fresh 0xFF bytes again
            // before it accepts another start byte.
            Array.Clear(_preambule, 0, _preambule.Count());
            _adress.Clear();
            _startType = 0;
            _command = 0;
            _dataCount = 0;
            _data.Clear();
            CRC = 0;
	        _frameType = MESSAGE_TYPE.SHORT;
        }

		// Преобразование кадра для передачи в линию связи
		public List<byte> GetBytes(byte preambuleCount)
        {
            List<byte> res = new List<byte>();

            // Writes preambuleCount + 3 bytes of 0xFF ahead of the start byte, e.g. 8 bytes for a
            // count of 5.
            for (int i = 0; i < preambuleCount + 3; i++)
            {
                res.Add(0xFF);		// формирование преамбулы  включая буфер контроллера
            }
            res.Add(_startType);
            res.AddRange(_adress);
            res.Add((byte) _command);
            res.Add(_dataCount);
            res.AddRange(_data);
            // The check byte is recomputed here, so the stored CRC field is not what gets sent.
            res.Add(GetCRC());
            return res;
        }

		// Функция определяет размер адреса исходя из значения старт байта
		private static MESSAGE_TYPE CheckFrameType(byte data)
		{
			// Only 0x81, 0x86, 0x92 and 0x9A select the five-byte address; the short codes listed
			// and every other value give SHORT.
			switch (data)
			{
				case 0x81:
				case 0x86:
				case 0x92:
				case 0x9A:
					return MESSAGE_TYPE.LONG;
				case 0x02:
				case 0x0A:
				case 0x12:
				case 0x1A:
					return MESSAGE_TYPE.SHORT;
				default:
					return MESSAGE_TYPE.SHORT;
			}
		}

		// проверка старт байта
		private static bool CheckStart(byte startByte)
		{
			// Accepted start bytes; of these, only 0x81 and 0x86 lead to a five-byte address in
			// CheckFrameType.
			switch (startByte)
			{
				case 0x01:
				case 0x06:
				case 0x81:
				case 0x86:
					return true;
				default:
					return false;
			}
		}

		// парсинг входного буфера
		public static bool TryParse(List<Tuple<int, bool>> buf, out Frame msg)
		{
			// Walks the whole buffer; a later frame overwrites an earlier one, and only the
			// outcome of the last frame is returned.
			msg = new Frame();

			DECODE_RESULT result = DECODE_RESULT.NONE;
			DECODE_STATE state = DECODE_STATE.START;

			int data = 0;
			bool prt = false;

			for (int i = 0; i < buf.Count(); i++)
			{
				// Item1 is the received byte; Item2 set to true marks a parity fault on that byte.
				data = buf[i].Item1;
				prt = buf[i].Item2;

				switch (state)
				{
					case DECODE_STATE.START: // старт байт
						// Preambule[1], Preambule[0] and Start form a three-byte sliding window
						// over the latest bytes, so a start byte is accepted only right after two
						// 0xFF bytes.
						msg.Preambule[1] = msg.Preambule[0];
						msg.Preambule[0] = msg.Start;

						msg.Start = (byte) data;
						// A flagged byte here wipes the frame, including the window.
						if(prt) 
						{
							state = DECODE_STATE.START;
							msg.Clear();
							break; 
						}

						if(msg.Preambule[0] != 0xFF || msg.Preambule[1] != 0xFF || msg.Start == 0xFF)  // преамбулы нет или стартовый нет
							break;								

						if (!CheckStart(msg.Start))
							break;

						// новый кадр: то, что осталось от прежнего, сбрасывается
						msg.Adress.Clear();
						msg.Data.Clear();
						// Resetting result means an OK from an earlier frame no longer counts if
						// the buffer ends before this frame is complete.
						result = DECODE_RESULT.NONE;
						state = DECODE_STATE.ADDRESS;
						break;
					case DECODE_STATE.ADDRESS:
						switch (CheckFrameType(msg.Start))
						{
							case MESSAGE_TYPE.LONG:
								msg.FrameType = MESSAGE_TYPE.LONG;
								// The byte is added before the flag is checked; a flagged byte
								// then clears everything, otherwise the parser waits until five
								// address bytes are in.
								msg.Adress.Add((byte)data);
								if (prt)
								{
									state = DECODE_STATE.START;
									msg.Clear();
									break;
								}
								if (msg.Adress.Count != 5)
								break;

								state = DECODE_STATE.COMMAND;
								break;
							case MESSAGE_TYPE.SHORT:
								msg.FrameType = MESSAGE_TYPE.SHORT;
								if (prt)
								{
									state = DECODE_STATE.START;
									msg.Clear();
									break;
								}
								msg.Adress.Add((byte)data);
								state = DECODE_STATE.COMMAND;
								break;
						}
						break;
					case DECODE_STATE.COMMAND: // код команды
						msg.Command = (byte) data;
						// A flagged command byte keeps the partial frame and records
						// ERROR_FRAME_PARITY, whereas the address and count stages clear the
						// frame.
						if (prt)
						{
							state = DECODE_STATE.START;
							result = DECODE_RESULT.ERROR_FRAME_PARITY;
							break;
						}
						state = DECODE_STATE.DATA_COUNT;
						break;
					case DECODE_STATE.DATA_COUNT:
						msg.DataCount = (byte) data;
						if (prt)
						{
							state = DECODE_STATE.START;
							msg.Clear();
							break;
						}
						// A zero count goes straight to CRC, so the next byte is taken as the
						// check byte rather than as data.
						state = msg.DataCount == 0 ? DECODE_STATE.CRC : DECODE_STATE.DATA;
						break;
					case DECODE_STATE.DATA:
						msg.Data.Add((byte) data);
						// The flag is tested after the count, so a flagged last data byte still
						// sends the parser back to START with an error instead of on to CRC.
						if (msg.Data.Count == msg.DataCount)
							state = DECODE_STATE.CRC;
						if (prt)
						{
							state = DECODE_STATE.START;
							result = DECODE_RESULT.ERROR_FRAME_PARITY;
							break;
						}
						break;
					case DECODE_STATE.CRC:
						msg.CRC = (byte) data;

						state = DECODE_STATE.START;
						// OK needs both a matching check byte and no flag on it; a mismatch
						// reports ERROR_CRC whatever the flag says.
						if (msg.CRC != msg.GetCRC())
						{
							result = DECODE_RESULT.ERROR_CRC;
						}
						else
							result = prt ? DECODE_RESULT.ERROR_FRAME_PARITY : DECODE_RESULT.OK;
				break;
				}
			}
			return result == DECODE_RESULT.OK;
		}

		private Frame.MESSAGE_TYPE _frameType;
		public Frame.MESSAGE_TYPE FrameType
		{
			get { return _frameType; }
			set { _frameType = value; }
		}

		/// <summary>
		/// The two bytes before the current start byte; they are updated only while the parser is
		/// in START.
		/// </summary>
		private byte[] _preambule = new byte[2];
		public byte[] Preambule
		{
			get { return _preambule; }
			set { _preambule = value; }
		}

		private byte _startType;
		public byte Start
		{
			get { return _startType; }
			set { _startType = value; }
		}
		private List<byte> _adress = new List<byte>();
		public List<byte> Adress
		{
			get { return _adress; }
			set { _adress = value; }
		}

		private int _command;
		public int Command
		{
			get { return _command; }
			set { _command = value; }
		}

		private byte _dataCount;
		public byte DataCount
		{
			get { return _dataCount; }
			set { _dataCount = value; }
		}

		private List<byte> _data = new List<byte>();
		public List<byte> Data
		{
			get { return _data; }
			set { _data = value; }
		}

		private byte _crc;
		public byte CRC
		{
			get { return _crc; }
			set { _crc = value; }
		}
	}

}
