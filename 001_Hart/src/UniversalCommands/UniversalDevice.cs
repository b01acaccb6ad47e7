/*
 * The HART master engine and the universal commands. Request overloads put a Frame on
 * _sendMessages and return true at once. A worker thread, started by SetSerial, sends the frames one
 * by one over the SerialDevice (the long address of commands other than the broadcast 0, 11 and 21
 * is taken from the device's identity when the frame is sent), waits AnswerTimeOut ms for the reply (the wait
 * restarts while bytes keep coming), resends up to NumberRetries times and then raises CommandNonRecieved. A reply's two
 * status bytes go to StatusDevice, the rest to the List<byte> overload of its command, found by
 * name on the runtime type: "CS<number>_..." first, else "C<number as 000>_..."; replies to 11 and
 * 21 go to command 0. Then CommandRecieved(number, success) is raised on the worker thread.
 * Numbers above 255 travel as command 31 with the number in the first two data bytes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Hart.Serial;
using static Hart.UniversalCommands.Enums;

namespace Hart.UniversalCommands
{
    /// <summary>
    /// Keeps a device's last known state in properties that raise PropertyChanged and drives the
    /// exchange with it. Reply handlers run on the worker thread and write these properties, so
    /// PropertyChanged usually fires on that thread rather than the caller's. Derived classes add
    /// commands by declaring request methods that enqueue frames, plus bool-returning
    /// List&lt;byte&gt; methods named by the same prefix rule. The worker finds those methods by
    /// reflection, so no registration step is needed.
    /// </summary>
    public class UniversalDevice : IUniversalDevice, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Both events are invoked inside Work's try/catch. An exception thrown by a subscriber is
        /// swallowed, and the worker moves on to the next frame.
        /// </summary>
        public event Events.CommandRecievedHandler CommandRecieved;
        public event Events.CommandNonRecievedHandler CommandNonRecieved;

        /// <summary>
        /// Очередь кадров на отправку
        /// </summary>
        protected ConcurrentQueue<Frame> _sendMessages = new ConcurrentQueue<Frame>();

        /// <summary>
        /// Handler lookups are cached per runtime type and command number and shared by all
        /// instances. A lookup that found no method stores null, so later replies to that command
        /// on that type skip the reflection search and also skip any handler.
        /// </summary>
        private static readonly ConcurrentDictionary<Tuple<Type, int>, MethodInfo> _handlers = new ConcurrentDictionary<Tuple<Type, int>, MethodInfo>();
        /// <summary>
        /// Work reads this field anew for each frame and keeps a local copy. A port replaced by
        /// SetSerial is therefore used from the next frame onward, and the port object also serves
        /// as the lock around each exchange.
        /// </summary>
        private ISerialDevice _serial;
        /// <summary>
        /// Non-null while a worker thread runs. Close cancels it and sets it to null, which lets
        /// the next SetSerial start a fresh thread.
        /// </summary>
        private CancellationTokenSource _worker;

        /// <summary>
        /// CallerMemberName supplies the calling property's name. Setters that affect derived
        /// properties call this again with those names passed explicitly.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        #region Обмен
        /// <summary>
        /// The retry loop runs for i from 0 to NumberRetries inclusive, so the default 3 allows up
        /// to 4 transmissions of one frame. A value of 0 still sends once, and a negative value
        /// sends nothing and reports the command as not received.
        /// </summary>
        public int NumberRetries { get; set; } = 3;
        /// <summary>
        /// Timeout in milliseconds, counted from the last chunk of bytes received rather than from
        /// the write. A slow reply that keeps arriving in pieces is therefore not cut off.
        /// </summary>
        public int AnswerTimeOut { get; set; } = 500;

        private int _processingCommandCount;
        /// <summary>
        /// Set after each enqueue and after each completed frame. The frame currently being
        /// exchanged is still in the queue, so it is included in the count until its outcome is
        /// known.
        /// </summary>
        public int ProcessingCommandCount { get { return _processingCommandCount; } set { _processingCommandCount = value; OnPropertyChanged(); } }

        private bool _isBroadcastAddress;
        public bool IsBroadcastAddress { get { return _isBroadcastAddress; } set { _isBroadcastAddress = value; OnPropertyChanged(); } }

        /// <summary>
        /// Наибольший адрес опроса, который принимает устройство
        /// </summary>
        public int MaxPollingAddr { get; protected set; } = 63;

        /// <summary>
        /// Подключение к линии связи и запуск обработки очереди
        /// </summary>
        public void SetSerial(ref SerialDevice serial)
        {
            // The port is assigned before the early return. Calling this again while a worker runs
            // only swaps the port and does not start a second thread.
            _serial = serial;
            if (_worker != null) return;
            _worker = new CancellationTokenSource();
            var token = _worker.Token;
            // A background thread does not keep the process alive on exit. Its token is captured
            // here, so after Close the old thread stops even if a new worker has started.
            new Thread(() => Work(token)) { IsBackground = true, Name = "HART" }.Start();
        }

        /// <summary>
        /// Останавливает обработку и очищает очередь; порт остаётся открытым
        /// </summary>
        public void Close()
        {
            // The worker sees the cancellation at the top of its loop or inside Exchange. A frame
            // in flight is then dropped without raising either event.
            _worker?.Cancel();
            _worker = null;
            // The worker may still finish its current exchange on the port it copied before this
            // assignment.
            _serial = null;
            // Frames still waiting are discarded silently: no CommandNonRecieved is raised for
            // them.
            while (_sendMessages.TryDequeue(out _)) { }
            ProcessingCommandCount = 0;
        }

        /// <summary>
        /// Processes one frame at a time until cancelled. Each pass peeks a frame, exchanges it
        /// with retries, dequeues it, and only then dispatches the result. Frames are therefore
        /// handled strictly in enqueue order.
        /// </summary>
        private void Work(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                // The local copy keeps this iteration consistent if Close or SetSerial changes the
                // field while the exchange is running.
                var serial = _serial;
                // TryPeek leaves the frame at the head of the queue while it is being exchanged.
                // It is removed only after the outcome is known, which keeps
                // ProcessingCommandCount honest.
                if (serial == null || !_sendMessages.TryPeek(out Frame frame))
                {
                    // With no port or nothing queued, the loop polls every 10 ms instead of
                    // blocking.
                    Thread.Sleep(10);
                    continue;
                }
                // длинный адрес берётся при отправке: кадры, поставленные до ответа на команду 0,
                // уходят с адресом, который он установил; 0, 11 и 21 идут на широковещательный адрес
                if (frame.FrameType == Frame.MESSAGE_TYPE.LONG && frame.Command != 0 && frame.Command != 11 && frame.Command != 21)
                    frame.Adress = GetLongAdress().ToList();
                // Stays null if every attempt times out, if cancellation interrupts, or if an
                // exception is thrown.
                Frame reply = null;
                try
                {
                    // Locking the port object keeps one request and its reply together against any
                    // other code that locks the same object.
                    lock (serial)
                    {
                        // Example with NumberRetries 3 and no answer: attempts i = 0, 1, 2, 3 each
                        // return null, and the loop ends with reply still null. The first non-null
                        // reply ends the loop early.
                        for (int i = 0; i <= NumberRetries && reply == null && !token.IsCancellationRequested; i++)
                            reply = Exchange(serial, frame, token);
                    }
                }
                catch (Exception)
                {
                    // An exception thrown by the port or the parser leaves the retry loop at once.
                    // The remaining attempts are skipped, and the frame is reported as not
                    // received.
                    reply = null;
                }
                // On cancellation the frame is neither dequeued nor reported; Close then empties
                // the queue.
                if (token.IsCancellationRequested) break;
                // Removes the head item, which is the frame just peeked unless Close emptied the
                // queue in the meantime.
                _sendMessages.TryDequeue(out _);
                ProcessingCommandCount = _sendMessages.Count;
                try
                {
                    // A missing reply raises CommandNonRecieved with the original command number.
                    // Receive then raises CommandRecieved itself, so exactly one of the two events
                    // follows each frame that is not cancelled.
                    if (reply == null)
                        CommandNonRecieved?.Invoke(frame.Command);
                    else
                        Receive(frame.Command, reply.Data);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Одна передача кадра и ожидание ответа на него
        /// </summary>
        private Frame Exchange(ISerialDevice serial, Frame frame, CancellationToken token)
        {
            // For commands up to 255 the queued frame is sent exactly as it is.
            Frame send = frame;
            // Example: command 1024 (0x0400) becomes command 31 with data 0x04, 0x00 followed by
            // the original data. Short frames keep their single address byte, and long frames keep
            // all five address bytes.
            if (frame.Command > 255)
            {
                var data = new List<byte> { (byte)(frame.Command >> 8), (byte)frame.Command };
                data.AddRange(frame.Data);
                send = frame.FrameType == Frame.MESSAGE_TYPE.LONG ? new Frame(frame.Adress.ToArray(), 31, data) : new Frame(frame.Adress[0], 31, data);
            }
            // Clearing the input drops leftover bytes, such as a late reply to a previous attempt,
            // so they cannot be parsed as the answer to this one.
            serial.DiscardInput();
            // The preamble count comes from NumPreambules, which is 5 until a command 0 reply sets
            // it.
            serial.Write(send.GetBytes(NumPreambules));

            // Collects everything read during this attempt, so a reply split across several reads
            // can still be parsed as a whole.
            var buf = new List<Tuple<int, bool>>();
            var watch = Stopwatch.StartNew();
            // The loop polls Read without sleeping and gives up only after AnswerTimeOut ms pass
            // with no new bytes.
            while (watch.ElapsedMilliseconds < AnswerTimeOut && !token.IsCancellationRequested)
            {
                var part = serial.Read();
                // An empty read does not restart the stopwatch, so silence counts toward the
                // timeout.
                if (part.Count == 0) continue;
                buf.AddRange(part);
                // Each new chunk restarts the timeout window.
                watch.Restart();
                // A parsed frame is accepted only if its command byte matches the one actually
                // sent (31 for wrapped numbers), it has one of the two accepted start bytes, and
                // it carries at least the two status bytes. Any other frame leaves the loop
                // reading on.
                if (Frame.TryParse(buf, out Frame reply) && reply.Command == (byte)send.Command
                    && (reply.Start == 0x06 || reply.Start == 0x86) && reply.Data.Count >= 2)
                {
                    // ответ на команду 31: номер команды в первых двух байтах данных
                    if (send != frame && reply.Data.Count >= 4)
                        reply.Data.RemoveRange(2, 2);
                    // For a wrapped command the echoed number has already been cut out. Example
                    // for 1024: status0, status1, 0x04, 0x00, payload becomes status0, status1,
                    // payload. The two status bytes stay at the front for Receive.
                    return reply;
                }
            }
            // A null result tells Work to make the next attempt, if any remain.
            return null;
        }

        /// <summary>
        /// Разбор статуса ответа и передача данных обработчику команды
        /// </summary>
        private void Receive(int command, List<byte> data)
        {
            // Indexes 0 and 1 always exist here, because Exchange returns only replies with at
            // least two data bytes. The status is stored even when the command later counts as
            // failed.
            StatusDevice = new ResponseStatus(data[0], data[1]);
            // Example: communication flags None with response code 8 gives success, because 8 is
            // treated as a warning. Response code 5 gives failure.
            bool state = StatusDevice.CommunicationStatus == CommunicationErrorFlags.None && !IsCommandError(StatusDevice.CommandStatus);
            // On failure no handler runs, so the device properties keep the values from earlier
            // replies.
            if (state)
            {
                // Large numbers are looked up in full: command 1024 searches "CS1024_" and then
                // "C1024_", because the "000" format only pads shorter numbers.
                var handler = FindHandler(GetType(), command == 11 || command == 21 ? 0 : command);
                try
                {
                    // With no matching handler the state stays true, and the reply data is
                    // ignored.
                    if (handler != null)
                        state = (bool)handler.Invoke(this, new object[] { data.Skip(2).ToList() });
                }
                catch (Exception)
                {
                    // A handler that throws, for example on malformed data, is reported as failed
                    // instead of stopping the worker.
                    state = false;
                }
            }
            // The event carries the number that was requested, so a reply to 11 is reported as 11
            // even though the command 0 handler parsed it.
            CommandRecieved?.Invoke(command, state);
        }

        /// <summary>
        /// Коды ответа 8, 14, 24-27, 30, 31, 96-111 - предупреждения, остальные ненулевые - ошибки
        /// </summary>
        private static bool IsCommandError(byte code)
        {
            // Examples: 0, 8, 25, 31 and 100 return false (success or warning); 5, 28, 32 and 112
            // return true (error).
            return !(code == 0 || code == 8 || code == 14 || (code >= 24 && code <= 27) || code == 30 || code == 31 || (code >= 96 && code <= 111));
        }

        /// <summary>
        /// Обработчик ответа: метод с одним параметром List&lt;byte&gt;, имя которого начинается с
        /// "CS" + номер + "_", иначе с "C" + номер (3 цифры) + "_"; ближайший к типу устройства
        /// </summary>
        private static MethodInfo FindHandler(Type type, int command)
        {
            // GetOrAdd may run the factory more than once under contention, but only one result
            // per key is stored.
            return _handlers.GetOrAdd(new Tuple<Type, int>(type, command), key =>
            {
                // Both prefixes end in "_", so for command 1 the prefix "CS1_" cannot match a
                // method named "CS10_...". For command 3 the two prefixes are "CS3_" and "C003_".
                // The "CS" prefix is searched through the whole hierarchy first, so a base-class
                // "CS" method wins over a derived-class "C" method.
                foreach (var prefix in new[] { "CS" + command + "_", "C" + command.ToString("000") + "_" })
                {
                    // DeclaredOnly checks each class on its own, starting at the runtime type. A
                    // derived class's method with a matching prefix therefore shadows one in
                    // UniversalDevice even if its full name differs.
                    for (var t = type; t != null; t = t.BaseType)
                    {
                        // The return type and parameter checks leave out the request overloads
                        // with the same name, which take no arguments or other argument types.
                        var method = t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                            .FirstOrDefault(m => m.Name.StartsWith(prefix) && m.ReturnType == typeof(bool)
                                && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(List<byte>));
                        if (method != null) return method;
                    }
                }
                // Null is cached for this type and command.
                return null;
            });
        }

        /// <summary>
        /// Длинный адрес устройства (5 байт, бит 7 первого байта - первичный мастер)
        /// </summary>
        protected byte[] GetLongAdress()
        {
            // Uses the three bytes Converter.SetUInt24 returns, in the order it returns them.
            var uid = Converter.SetUInt24(UID);
            // HART 7 devices build the address from the high byte of the device type. Older ones
            // use the manufacturer code cast to a byte.
            byte first = HartVersion >= 7 ? Device_ID_H : (byte)Manufactor;
            // Keeps the low six bits of the first byte and sets bit 7. Example: 0x5A becomes 0x1A
            // | 0x80 = 0x9A.
            return new byte[] { (byte)(0x80 | (first & 0x3F)), Device_ID_L, uid[0], uid[1], uid[2] };
        }

        /// <summary>
        /// Updating the count right away lets a bound view show the queue length before the worker
        /// runs.
        /// </summary>
        private void Enqueue(Frame frame)
        {
            _sendMessages.Enqueue(frame);
            ProcessingCommandCount = _sendMessages.Count;
        }

        /// <summary>
        /// Until a command 0 reply has filled the identity fields, the address built here comes
        /// from their default values.
        /// </summary>
        private void Enqueue(int command, IEnumerable<byte> data)
        {
            Enqueue(new Frame(GetLongAdress(), command, new List<byte>(data)));
        }
        #endregion

        #region Идентификация
        private byte _deviceIdH;
        /// <summary>
        /// Device_ID and TypeString are derived from this byte, so their notifications are raised
        /// too.
        /// </summary>
        public byte Device_ID_H { get { return _deviceIdH; } set { _deviceIdH = value; OnPropertyChanged(); OnPropertyChanged("Device_ID"); OnPropertyChanged("TypeString"); } }
        private byte _deviceIdL;
        public byte Device_ID_L { get { return _deviceIdL; } set { _deviceIdL = value; OnPropertyChanged(); OnPropertyChanged("Device_ID"); OnPropertyChanged("TypeString"); } }
        public ushort Device_ID
        {
            // Example: Device_ID_H 0x12 and Device_ID_L 0x34 give 0x1234.
            get { return (ushort)((Device_ID_H << 8) | Device_ID_L); }
            // The value is split through the two byte setters, so each notification is raised
            // twice.
            set { Device_ID_H = (byte)(value >> 8); Device_ID_L = (byte)value; }
        }
        private ManufactorID _manufactor;
        /// <summary>
        /// GetLongAdress uses this only for HART versions below 7.
        /// </summary>
        public ManufactorID Manufactor { get { return _manufactor; } set { _manufactor = value; OnPropertyChanged(); } }
        private int _uid;
        /// <summary>
        /// Filled from three reply bytes of command 0 and used as the last three bytes of the long
        /// address.
        /// </summary>
        public int UID { get { return _uid; } set { _uid = value; OnPropertyChanged(); } }
        private byte _deviceRevision;
        public byte DeviceRevision { get { return _deviceRevision; } set { _deviceRevision = value; OnPropertyChanged(); } }
        private byte _hartVersion;
        /// <summary>
        /// Set from a command 0 reply. It selects the identity layout, whether command 6 sends a
        /// loop mode byte, and how command 48 status is parsed.
        /// </summary>
        public byte HartVersion { get { return _hartVersion; } protected set { _hartVersion = value; OnPropertyChanged(); } }
        private byte _numPreambules = 5;
        /// <summary>
        /// Starts at 5 so frames can be sent before any command 0 reply sets the device's own
        /// value.
        /// </summary>
        public byte NumPreambules { get { return _numPreambules; } protected set { _numPreambules = value; OnPropertyChanged(); } }
        private byte _swVersion;
        public byte SwVersion { get { return _swVersion; } protected set { _swVersion = value; OnPropertyChanged(); } }
        private byte _hwVersion;
        public byte HwVersion { get { return _hwVersion; } protected set { _hwVersion = value; OnPropertyChanged(); } }
        private byte _functionFlag;
        public byte FunctionFlag { get { return _functionFlag; } protected set { _functionFlag = value; OnPropertyChanged(); } }
        private byte _maxVariableCount;
        public byte MaxVariableCount { get { return _maxVariableCount; } protected set { _maxVariableCount = value; OnPropertyChanged(); } }
        private short _configChangeCount;
        public short ConfigChangeCount { get { return _configChangeCount; } protected set { _configChangeCount = value; OnPropertyChanged(); } }
        private int _pollingAdress;
        /// <summary>
        /// Short address for the short-frame command 0 request. It is also overwritten by replies
        /// to commands 6 and 7.
        /// </summary>
        public int PollingAdress { get { return _pollingAdress; } set { _pollingAdress = value; OnPropertyChanged(); } }
        /// <summary>
        /// Casts the combined Device_ID to the DeviceID enum and returns that value's description.
        /// </summary>
        public string TypeString { get { return ((DeviceID)Device_ID).GetDescription(); } }
        #endregion

        #region Переменные
        protected UnitsCodes _pvUnitsCode;
        /// <summary>
        /// Written by the replies to commands 1, 3 and 9; the latest reply wins.
        /// </summary>
        public UnitsCodes PVUnitsCode { get { return _pvUnitsCode; } protected set { _pvUnitsCode = value; OnPropertyChanged(); } }
        private UnitsCodes _pvUpperLowerUnistCode;
        /// <summary>
        /// Written only by the command 15 reply, separately from PVUnitsCode.
        /// </summary>
        public UnitsCodes PVUpperLowerUnistCode { get { return _pvUpperLowerUnistCode; } protected set { _pvUpperLowerUnistCode = value; OnPropertyChanged(); } }
        private UnitsCodes _svUnitsCode;
        public UnitsCodes SVUnitsCode { get { return _svUnitsCode; } protected set { _svUnitsCode = value; OnPropertyChanged(); } }
        private UnitsCodes _tvUnitsCode;
        public UnitsCodes TVUnitsCode { get { return _tvUnitsCode; } protected set { _tvUnitsCode = value; OnPropertyChanged(); } }
        private UnitsCodes _qvUnitsCode;
        public UnitsCodes QVUnitsCode { get { return _qvUnitsCode; } protected set { _qvUnitsCode = value; OnPropertyChanged(); } }
        private UnitsCodes _fvUnitsCode;
        public UnitsCodes FVUnitsCode { get { return _fvUnitsCode; } protected set { _fvUnitsCode = value; OnPropertyChanged(); } }
        private UnitsCodes _v0UnitsCode;
        public UnitsCodes V0UnitsCode { get { return _v0UnitsCode; } protected set { _v0UnitsCode = value; OnPropertyChanged(); } }
        private UnitsCodes _v1UnitsCode;
        public UnitsCodes V1UnitsCode { get { return _v1UnitsCode; } protected set { _v1UnitsCode = value; OnPropertyChanged(); } }
        private UnitsCodes _v2UnitsCode;
        public UnitsCodes V2UnitsCode { get { return _v2UnitsCode; } protected set { _v2UnitsCode = value; OnPropertyChanged(); } }
        private UnitsCodes _v3UnitsCode;
        public UnitsCodes V3UnitsCode { get { return _v3UnitsCode; } protected set { _v3UnitsCode = value; OnPropertyChanged(); } }
        private UnitsCodes _v4UnitsCode;
        public UnitsCodes V4UnitsCode { get { return _v4UnitsCode; } protected set { _v4UnitsCode = value; OnPropertyChanged(); } }
        private UnitsCodes _v5UnitsCode;
        public UnitsCodes V5UnitsCode { get { return _v5UnitsCode; } protected set { _v5UnitsCode = value; OnPropertyChanged(); } }
        private UnitsCodes _v6UnitsCode;
        public UnitsCodes V6UnitsCode { get { return _v6UnitsCode; } protected set { _v6UnitsCode = value; OnPropertyChanged(); } }
        private UnitsCodes _v7UnitsCode;
        public UnitsCodes V7UnitsCode { get { return _v7UnitsCode; } protected set { _v7UnitsCode = value; OnPropertyChanged(); } }
        private UnitsCodes _sensorUnitsCode;
        public UnitsCodes SensorUnitsCode { get { return _sensorUnitsCode; } protected set { _sensorUnitsCode = value; OnPropertyChanged(); } }

        private float _pvValue;
        /// <summary>
        /// Written by commands 1, 3 and 9, always together with PVUnitsCode.
        /// </summary>
        public float PVValue { get { return _pvValue; } protected set { _pvValue = value; OnPropertyChanged(); } }
        private float _pvUpperValue;
        public float PVUpperValue { get { return _pvUpperValue; } protected set { _pvUpperValue = value; OnPropertyChanged(); } }
        private float _pvLowerValue;
        public float PVLowerValue { get { return _pvLowerValue; } protected set { _pvLowerValue = value; OnPropertyChanged(); } }
        private float _pvDempferValue;
        public float PVDempferValue { get { return _pvDempferValue; } protected set { _pvDempferValue = value; OnPropertyChanged(); } }
        private float _svValue;
        public float SVValue { get { return _svValue; } protected set { _svValue = value; OnPropertyChanged(); } }
        private float _tvValue;
        public float TVValue { get { return _tvValue; } protected set { _tvValue = value; OnPropertyChanged(); } }
        private float _qvValue;
        public float QVValue { get { return _qvValue; } protected set { _qvValue = value; OnPropertyChanged(); } }
        private float _fvValue;
        public float FVValue { get { return _fvValue; } protected set { _fvValue = value; OnPropertyChanged(); } }
        private float _v6Value;
        public float V6Value { get { return _v6Value; } protected set { _v6Value = value; OnPropertyChanged(); } }
        private float _v7Value;
        public float V7Value { get { return _v7Value; } protected set { _v7Value = value; OnPropertyChanged(); } }
        private float _sourceValue;
        /// <summary>
        /// Loop current in mA, written by commands 2 and 3 and by the loop-current slot of command
        /// 9.
        /// </summary>
        public float SourceValue { get { return _sourceValue; } protected set { _sourceValue = value; OnPropertyChanged(); } }
        private float _percentRange;
        /// <summary>
        /// Written by command 2 and by the percent-of-range slot of command 9.
        /// </summary>
        public float PercentRange { get { return _percentRange; } protected set { _percentRange = value; OnPropertyChanged(); } }
        private float _sensorMin;
        /// <summary>
        /// Written together with SensorMax, SensorSpan, SensorUnitsCode and SensorUID from a single
        /// command 14 reply.
        /// </summary>
        public float SensorMin { get { return _sensorMin; } protected set { _sensorMin = value; OnPropertyChanged(); } }
        private float _sensorMax;
        public float SensorMax { get { return _sensorMax; } protected set { _sensorMax = value; OnPropertyChanged(); } }
        private float _sensorSpan;
        public float SensorSpan { get { return _sensorSpan; } protected set { _sensorSpan = value; OnPropertyChanged(); } }
        private int _sensorUID;
        public int SensorUID { get { return _sensorUID; } protected set { _sensorUID = value; OnPropertyChanged(); } }

        private byte _pvMap;
        public byte PVMap { get { return _pvMap; } protected set { _pvMap = value; OnPropertyChanged(); } }
        private byte _svMap;
        public byte SVMap { get { return _svMap; } protected set { _svMap = value; OnPropertyChanged(); } }
        private byte _tvMap;
        public byte TVMap { get { return _tvMap; } protected set { _tvMap = value; OnPropertyChanged(); } }
        private byte _qvMap;
        public byte QVMap { get { return _qvMap; } protected set { _qvMap = value; OnPropertyChanged(); } }
        #endregion

        #region Тексты
        private string _message = "";
        /// <summary>
        /// Written by replies to commands 12 and 17, with trailing padding removed.
        /// </summary>
        public string Message { get { return _message; } protected set { _message = value; OnPropertyChanged(); } }
        private string _tag = "";
        /// <summary>
        /// Written by commands 13 and 18, and sent as the request data of command 11.
        /// </summary>
        public string Tag { get { return _tag; } protected set { _tag = value; OnPropertyChanged(); } }
        private string _longTag = "";
        /// <summary>
        /// Written by commands 20 and 22, and sent as the request data of command 21.
        /// </summary>
        public string LongTag { get { return _longTag; } protected set { _longTag = value; OnPropertyChanged(); } }
        private string _description = "";
        public string Description { get { return _description; } protected set { _description = value; OnPropertyChanged(); } }
        private DateTime _date;
        /// <summary>
        /// Keeps its previous value when a reply carries a day or month that does not form a valid
        /// date.
        /// </summary>
        public DateTime Date { get { return _date; } protected set { _date = value; OnPropertyChanged(); } }
        private int _finalAssemblyNumber;
        public int FinalAssemblyNumber { get { return _finalAssemblyNumber; } protected set { _finalAssemblyNumber = value; OnPropertyChanged(); } }
        #endregion

        #region Признаки
        /// <summary>
        /// Derived from WriteProtect, whose setter also raises this property's notification.
        /// </summary>
        public bool IsWriteProtect { get { return WriteProtect == Enums.WriteProtect.Yes; } }
        private WriteProtect _writeProtect;
        public WriteProtect WriteProtect { get { return _writeProtect; } protected set { _writeProtect = value; OnPropertyChanged(); OnPropertyChanged("IsWriteProtect"); } }
        private AlarmLevel _alarmLevel;
        public AlarmLevel AlarmLevel { get { return _alarmLevel; } protected set { _alarmLevel = value; OnPropertyChanged(); } }
        private TransferFunction _transferFunction;
        public TransferFunction TransferFunction { get { return _transferFunction; } protected set { _transferFunction = value; OnPropertyChanged(); } }
        private PrivateLabelDistributer _privateLabelDistributer;
        public PrivateLabelDistributer PrivateLabelDistributer { get { return _privateLabelDistributer; } protected set { _privateLabelDistributer = value; OnPropertyChanged(); } }
        private LoopCurrentMode _loopCurrentMode;
        /// <summary>
        /// Written from the reply to command 7, and to command 6 when that reply includes the mode
        /// byte.
        /// </summary>
        public LoopCurrentMode LoopCurrentMode { get { return _loopCurrentMode; } protected set { _loopCurrentMode = value; OnPropertyChanged(); } }
        private VariableClassisication _pvClasification;
        public VariableClassisication PVClasification { get { return _pvClasification; } protected set { _pvClasification = value; OnPropertyChanged(); } }
        private VariableClassisication _svClasification;
        public VariableClassisication SVClasification { get { return _svClasification; } protected set { _svClasification = value; OnPropertyChanged(); } }
        private VariableClassisication _tvClasification;
        public VariableClassisication TVClasification { get { return _tvClasification; } protected set { _tvClasification = value; OnPropertyChanged(); } }
        private VariableClassisication _qvClasification;
        public VariableClassisication QVClasification { get { return _qvClasification; } protected set { _qvClasification = value; OnPropertyChanged(); } }
        private VariableClassisication _fvClasification;
        public VariableClassisication FVClasification { get { return _fvClasification; } protected set { _fvClasification = value; OnPropertyChanged(); } }
        private VariableClassisication _v6Clasification;
        public VariableClassisication V6Clasification { get { return _v6Clasification; } protected set { _v6Clasification = value; OnPropertyChanged(); } }
        private VariableClassisication _v7Clasification;
        public VariableClassisication V7Clasification { get { return _v7Clasification; } protected set { _v7Clasification = value; OnPropertyChanged(); } }
        #endregion

        #region Статусы
        private ResponseStatus _statusDevice = new ResponseStatus();
        /// <summary>
        /// Replaced by every reply that gets through Exchange, whether or not its command succeeds.
        /// </summary>
        public ResponseStatus StatusDevice { get { return _statusDevice; } protected set { _statusDevice = value; OnPropertyChanged(); } }
        private int _statusDeviceSpecific0;
        /// <summary>
        /// The six specific status bytes are filled from command 48 and each is stored as an int.
        /// </summary>
        public int StatusDeviceSpecific0 { get { return _statusDeviceSpecific0; } protected set { _statusDeviceSpecific0 = value; OnPropertyChanged(); } }
        private int _statusDeviceSpecific1;
        public int StatusDeviceSpecific1 { get { return _statusDeviceSpecific1; } protected set { _statusDeviceSpecific1 = value; OnPropertyChanged(); } }
        private int _statusDeviceSpecific2;
        public int StatusDeviceSpecific2 { get { return _statusDeviceSpecific2; } protected set { _statusDeviceSpecific2 = value; OnPropertyChanged(); } }
        private int _statusDeviceSpecific3;
        public int StatusDeviceSpecific3 { get { return _statusDeviceSpecific3; } protected set { _statusDeviceSpecific3 = value; OnPropertyChanged(); } }
        private int _statusDeviceSpecific4;
        public int StatusDeviceSpecific4 { get { return _statusDeviceSpecific4; } protected set { _statusDeviceSpecific4 = value; OnPropertyChanged(); } }
        private int _statusDeviceSpecific5;
        public int StatusDeviceSpecific5 { get { return _statusDeviceSpecific5; } protected set { _statusDeviceSpecific5 = value; OnPropertyChanged(); } }
        private int _statusDeviceOperatingMode;
        public int StatusDeviceOperatingMode { get { return _statusDeviceOperatingMode; } protected set { _statusDeviceOperatingMode = value; OnPropertyChanged(); } }
        private int _statusDeviceExtended;
        public int StatusDeviceExtended { get { return _statusDeviceExtended; } protected set { _statusDeviceExtended = value; OnPropertyChanged(); } }
        private int _statusStandardized0;
        public int StatusStandardized0 { get { return _statusStandardized0; } protected set { _statusStandardized0 = value; OnPropertyChanged(); } }
        #endregion

        #region Справочник по командам
        /// Read Unique Identifier (0) по короткому адресу PollingAdress
        public bool C000_ReadUnicIdentifier()
        {
            // Sent as a short frame: the worker leaves short frames' addresses untouched.
            Enqueue(new Frame((byte)PollingAdress, 0, new List<byte>()));
            return true;
        }

        /// Read Unique Identifier (0) по широковещательному длинному адресу
        public bool C000_ReadUnicIdentifierLong()
        {
            // Only bit 7 is set in the first address byte; the rest of the address is zero.
            Enqueue(new Frame(new byte[] { 0x80, 0, 0, 0, 0 }, 0, new List<byte>()));
            return true;
        }

        /// <param name="data">254, ID типа[2], преамбулы, HART, ревизия, ПО, аппаратная, флаги, ID[3]; HART 6/7: преамбулы ответа, переменных, счетчик изменений[2], расширенный статус, производитель[2], дистрибьютор[2], профиль</param>
        public bool C000_ReadUnicIdentifier(List<byte> data)
        {
            // Twelve bytes cover the fields up to the end of the UID, at indexes 9 to 11.
            if (data.Count < 12) return false;
            var buf = data.ToArray();
            // Set first, because the branch below depends on it.
            HartVersion = data[4];
            // HART 7 with at least 21 bytes: byte 1 is the high byte of the device type, and the
            // manufacturer comes from bytes 17 to 18. Example: bytes 1 and 2 of 0x26 and 0x0C give
            // Device_ID 0x260C. A shorter HART 7 reply falls to the else branch.
            if (HartVersion >= 7 && data.Count >= 21)
            {
                Manufactor = (ManufactorID)Converter.GetUint16(buf, 17);
                Device_ID_H = data[1];
                PrivateLabelDistributer = (PrivateLabelDistributer)data[20];
            }
            else
            {
                Manufactor = (ManufactorID)data[1];
                Device_ID_H = 0;
            }
            Device_ID_L = data[2];
            NumPreambules = data[3];
            DeviceRevision = data[5];
            SwVersion = data[6];
            HwVersion = data[7];
            FunctionFlag = data[8];
            UID = (int)Converter.GetUint24(buf, 9);
            // Bytes 13 to 15 are read only when at least 16 bytes arrived; otherwise the old
            // values stay.
            if (data.Count >= 16)
            {
                MaxVariableCount = data[13];
                ConfigChangeCount = (short)Converter.GetUint16(buf, 14);
            }
            return true;
        }

        public bool C001_ReadPrimaryVariable()
        {
            Enqueue(1, new byte[0]);
            return true;
        }

        /// <param name="data">единицы PV, PV[4]</param>
        public bool C001_ReadPrimaryVariable(List<byte> data)
        {
            // One units byte and a four-byte float.
            if (data.Count < 5) return false;
            PVUnitsCode = (UnitsCodes)data[0];
            PVValue = Converter.GetFloat(data.ToArray(), 1);
            return true;
        }

        public bool C002_ReadCurrentPercent()
        {
            Enqueue(2, new byte[0]);
            return true;
        }

        /// <param name="data">ток, мА[4], процент диапазона[4]</param>
        public bool C002_ReadCurrentPercent(List<byte> data)
        {
            // Two four-byte floats: current at offset 0 and percent at offset 4.
            if (data.Count < 8) return false;
            SourceValue = Converter.GetFloat(data.ToArray(), 0);
            PercentRange = Converter.GetFloat(data.ToArray(), 4);
            return true;
        }

        public bool C003_ReadCurrent4Value()
        {
            Enqueue(3, new byte[0]);
            return true;
        }

        /// <param name="data">ток, мА[4], затем до 4-х пар: единицы, значение[4] для PV, SV, TV, QV</param>
        public bool C003_ReadCurrent4Value(List<byte> data)
        {
            // Nine bytes hold the current plus the PV pair. Each further 5 bytes adds one pair: a
            // 14-byte reply also fills SV, and 24 bytes fill up to QV.
            if (data.Count < 9) return false;
            var buf = data.ToArray();
            SourceValue = Converter.GetFloat(buf, 0);
            PVUnitsCode = (UnitsCodes)buf[4];
            PVValue = Converter.GetFloat(buf, 5);
            if (buf.Length >= 14) { SVUnitsCode = (UnitsCodes)buf[9]; SVValue = Converter.GetFloat(buf, 10); }
            if (buf.Length >= 19) { TVUnitsCode = (UnitsCodes)buf[14]; TVValue = Converter.GetFloat(buf, 15); }
            if (buf.Length >= 24) { QVUnitsCode = (UnitsCodes)buf[19]; QVValue = Converter.GetFloat(buf, 20); }
            return true;
        }

        public bool C006_WritePollingAdr(byte polling)
        {
            // The polling address always comes first.
            var data = new List<byte> { polling };
            // HART 6/7: режим токовой петли, в петле только при адресе 0
            if (HartVersion >= 6)
                data.Add((byte)(polling == 0 ? LoopCurrentMode.Enabled : LoopCurrentMode.Disabled));
            // Example: polling 0 on HART 6 or later sends the address followed by the Enabled mode
            // byte. Any other address sends Disabled, and HART 5 sends the address alone.
            Enqueue(6, data);
            return true;
        }

        /// <param name="data">адрес опроса, режим токовой петли</param>
        public bool C006_WritePollingAdr(List<byte> data)
        {
            // The reply has the same layout as command 7, so the same parser stores the new
            // address and mode.
            return C007_ReadLoopConf(data);
        }

        public bool C007_ReadLoopConf()
        {
            Enqueue(7, new byte[0]);
            return true;
        }

        public bool C007_ReadLoopConf(List<byte> data)
        {
            if (data.Count < 1) return false;
            // Later C000_ReadUnicIdentifier requests are sent to this new short address.
            PollingAdress = data[0];
            if (data.Count >= 2) LoopCurrentMode = (LoopCurrentMode)data[1];
            return true;
        }

        public bool C008_ReadDynVarClass()
        {
            Enqueue(8, new byte[0]);
            return true;
        }

        /// <param name="data">классификации PV, SV, TV, QV</param>
        public bool C008_ReadDynVarClass(List<byte> data)
        {
            if (data.Count < 4) return false;
            PVClasification = (VariableClassisication)data[0];
            SVClasification = (VariableClassisication)data[1];
            TVClasification = (VariableClassisication)data[2];
            QVClasification = (VariableClassisication)data[3];
            return true;
        }

        public bool C009_ReadDeviceVariablesWStatus(byte[] variables)
        {
            Enqueue(9, variables);
            return true;
        }

        /// <param name="data">расширенный статус, затем по 8 байт: код, классификация, единицы, значение[4], статус</param>
        public bool C009_ReadDeviceVariablesWStatus(List<byte> data)
        {
            // Nine bytes are the leading status byte plus one full 8-byte slot.
            if (data.Count < 9) return false;
            var buf = data.ToArray();
            // Slots start at 1, 9, 17 and so on. A 25-byte reply yields three slots (17 + 8 = 25),
            // and a trailing partial slot is ignored.
            for (int i = 1; i + 8 <= buf.Length; i += 8)
            {
                var units = (UnitsCodes)buf[i + 2];
                var clas = (VariableClassisication)buf[i + 1];
                float value = Converter.GetFloat(buf, i + 3);
                // Codes 0 to 3 and the named DeviceVariable codes select a property. Slots with
                // codes that match no case are skipped.
                switch (buf[i])
                {
                    case 0: case (byte)DeviceVariable.PV: PVUnitsCode = units; PVClasification = clas; PVValue = value; break;
                    case 1: case (byte)DeviceVariable.SV: SVUnitsCode = units; SVClasification = clas; SVValue = value; break;
                    case 2: case (byte)DeviceVariable.TV: TVUnitsCode = units; TVClasification = clas; TVValue = value; break;
                    case 3: case (byte)DeviceVariable.QV: QVUnitsCode = units; QVClasification = clas; QVValue = value; break;
                    case 4: FVUnitsCode = units; FVClasification = clas; FVValue = value; break;
                    case 5: V6UnitsCode = units; V6Clasification = clas; V6Value = value; break;
                    case 6: V7UnitsCode = units; V7Clasification = clas; V7Value = value; break;
                    // For these two slots only the value is kept; units and classification are
                    // dropped.
                    case (byte)DeviceVariable.PERCENT_RANGE: PercentRange = value; break;
                    case (byte)DeviceVariable.LOOP_CURRENT: SourceValue = value; break;
                }
            }
            return true;
        }

        public bool C011_ReadUniqIdentifierWithTag()
        {
            // The tag is padded or cut to 8 characters before packing.
            Enqueue(new Frame(new byte[] { 0x80, 0, 0, 0, 0 }, 11, new List<byte>(Pack(Tag, 8))));
            return true;
        }

        public bool C012_ReadMessage()
        {
            Enqueue(12, new byte[0]);
            return true;
        }

        /// <param name="data">сообщение, 32 символа упакованных в 24 байта</param>
        public bool C012_ReadMessage(List<byte> data)
        {
            // 24 packed bytes unpack to 32 characters.
            if (data.Count < 24) return false;
            Message = Unpack(data, 0, 24);
            return true;
        }

        public bool C013_ReadTDD()
        {
            Enqueue(13, new byte[0]);
            return true;
        }

        /// <param name="data">тэг[6], описание[12], дата: день, месяц, год - 1900</param>
        public bool C013_ReadTDD(List<byte> data)
        {
            // 21 bytes: 6 for the tag, 12 for the description, and 3 for the date at indexes 18 to
            // 20.
            if (data.Count < 21) return false;
            Tag = Unpack(data, 0, 6);
            Description = Unpack(data, 6, 12);
            // Example: day 31 with month 2 fails the DaysInMonth check, so Date is not changed,
            // yet the reply still counts as parsed.
            if (data[19] >= 1 && data[19] <= 12 && data[18] >= 1 && data[18] <= DateTime.DaysInMonth(1900 + data[20], data[19]))
                Date = new DateTime(1900 + data[20], data[19], data[18]);
            return true;
        }

        public bool C014_ReadPVSensorInfo()
        {
            Enqueue(14, new byte[0]);
            return true;
        }

        /// <param name="data">номер сенсора[3], единицы, верхний предел[4], нижний предел[4], мин. диапазон[4]</param>
        public bool C014_ReadPVSensorInfo(List<byte> data)
        {
            // 3 bytes of sensor number plus 13 bytes of units and three floats.
            if (data.Count < 16) return false;
            var buf = data.ToArray();
            SensorUID = (int)Converter.GetUint24(buf, 0);
            SensorUnitsCode = (UnitsCodes)buf[3];
            SensorMax = Converter.GetFloat(buf, 4);
            SensorMin = Converter.GetFloat(buf, 8);
            SensorSpan = Converter.GetFloat(buf, 12);
            return true;
        }

        public bool C015_ReadDeviceInfo()
        {
            Enqueue(15, new byte[0]);
            return true;
        }

        /// <param name="data">сигнал аварии, функция, единицы диапазона, верх[4], низ[4], демпфирование[4], защита записи, дистрибьютор</param>
        public bool C015_ReadDeviceInfo(List<byte> data)
        {
            // The last byte read is at index 16.
            if (data.Count < 17) return false;
            var buf = data.ToArray();
            AlarmLevel = (AlarmLevel)buf[0];
            TransferFunction = (TransferFunction)buf[1];
            PVUpperLowerUnistCode = (UnitsCodes)buf[2];
            PVUpperValue = Converter.GetFloat(buf, 3);
            PVLowerValue = Converter.GetFloat(buf, 7);
            PVDempferValue = Converter.GetFloat(buf, 11);
            WriteProtect = (WriteProtect)buf[15];
            PrivateLabelDistributer = (PrivateLabelDistributer)buf[16];
            return true;
        }

        public bool C016_ReadFinalAssemblyNum()
        {
            Enqueue(16, new byte[0]);
            return true;
        }

        public bool C016_ReadFinalAssemblyNum(List<byte> data)
        {
            // Three bytes form the assembly number.
            if (data.Count < 3) return false;
            FinalAssemblyNumber = (int)Converter.GetUint24(data.ToArray(), 0);
            return true;
        }

        public bool C017_WriteMessage(string message)
        {
            // Padded or cut to 32 characters, which pack to 24 bytes.
            Enqueue(17, Pack(message, 32));
            return true;
        }

        public bool C017_WriteMessage(List<byte> data)
        {
            // The reply echoes the message, so it is parsed the same way as command 12.
            return C012_ReadMessage(data);
        }

        public bool C018_WriteTDD(string tag, string description, DateTime date)
        {
            // Tag and description are padded or cut to 8 and 16 characters. The date bytes follow
            // in the order day, month, year.
            var data = new List<byte>(Pack(tag, 8));
            data.AddRange(Pack(description, 16));
            data.Add((byte)date.Day);
            data.Add((byte)date.Month);
            // The byte cast keeps only the low 8 bits of the year offset.
            data.Add((byte)(date.Year - 1900));
            Enqueue(18, data);
            return true;
        }

        public bool C018_WriteTDD(List<byte> data)
        {
            // The reply echoes the same fields, so it is parsed the same way as command 13.
            return C013_ReadTDD(data);
        }

        /// <param name="assemblyNum">номер сборки, 3 байта</param>
        public bool C019_WriteAssemblyNum(int assemblyNum)
        {
            // Converter.SetUInt24 turns the number into the three data bytes.
            Enqueue(19, Converter.SetUInt24(assemblyNum));
            return true;
        }

        public bool C019_WriteAssemblyNum(List<byte> data)
        {
            // The echoed number is stored in the same way as a command 16 reply.
            return C016_ReadFinalAssemblyNum(data);
        }

        public bool C020_ReadLongTag()
        {
            Enqueue(20, new byte[0]);
            return true;
        }

        /// <param name="data">длинный тэг, 32 байта ISO Latin-1</param>
        public bool C020_ReadLongTag(List<byte> data)
        {
            if (data.Count < 32) return false;
            // Decoded as ISO Latin-1, then trailing NULs and spaces are removed.
            LongTag = Encoding.Latin1.GetString(data.ToArray(), 0, 32).TrimEnd('\0', ' ');
            return true;
        }

        public bool C021_ReadUniqIdentifierWithLongTag()
        {
            // LongTag's value at enqueue time becomes the request data.
            Enqueue(new Frame(new byte[] { 0x80, 0, 0, 0, 0 }, 21, LongTagBytes(LongTag)));
            return true;
        }

        public bool C022_WriteLongTag(string longTag)
        {
            // Converted to exactly 32 bytes before enqueueing.
            Enqueue(22, LongTagBytes(longTag));
            return true;
        }

        public bool C022_WriteLongTag(List<byte> data)
        {
            // The reply echoes the tag and is parsed the same way as command 20.
            return C020_ReadLongTag(data);
        }

        public bool C048_ReadAdditionalDeviceStatus()
        {
            Enqueue(48, new byte[0]);
            return true;
        }

        /// <param name="data">статусы устройства[6]; HART 5: режим работы; HART 6/7: расширенный статус, режим работы, стандартный статус 0</param>
        public bool C048_ReadAdditionalDeviceStatus(List<byte> data)
        {
            // Six device-specific bytes are the minimum.
            if (data.Count < 6) return false;
            StatusDeviceSpecific0 = data[0];
            StatusDeviceSpecific1 = data[1];
            StatusDeviceSpecific2 = data[2];
            StatusDeviceSpecific3 = data[3];
            StatusDeviceSpecific4 = data[4];
            StatusDeviceSpecific5 = data[5];
            // Below HART 6 only byte 6 is optional. From HART 6 on, all three extra bytes are read
            // only when at least 9 are present.
            if (HartVersion < 6)
            {
                if (data.Count >= 7) StatusDeviceOperatingMode = data[6];
            }
            else if (data.Count >= 9)
            {
                StatusDeviceExtended = data[6];
                StatusDeviceOperatingMode = data[7];
                StatusStandardized0 = data[8];
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Упакованная строка: дополняется пробелами справа до length символов
        /// </summary>
        private static byte[] Pack(string text, int length)
        {
            // Null becomes empty, and padding happens before Substring, so Substring cannot run
            // past the end. Example: "PT-101" with length 8 becomes "PT-101" followed by two
            // spaces; longer text is cut to 8 characters.
            text = (text ?? "").PadRight(length);
            return new PackedString(text.Substring(0, length)).ToPacked();
        }

        private static string Unpack(List<byte> data, int index, int count)
        {
            // GetRange throws on a short list, which is why each caller checks the length first.
            // TrimEnd removes the space padding that Pack added.
            return new PackedString(data.GetRange(index, count).ToArray()).ToString().TrimEnd();
        }

        private static List<byte> LongTagBytes(string longTag)
        {
            // Null becomes empty. Zeros pad short tags to 32 bytes, and GetRange cuts longer ones
            // to exactly 32.
            var res = new List<byte>(Encoding.Latin1.GetBytes(longTag ?? ""));
            while (res.Count < 32) res.Add(0);
            return res.GetRange(0, 32);
        }
    }
}
