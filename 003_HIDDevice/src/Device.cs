/*
 * Talks to the PI-002 over USB HID. After FindDevice or Open, a background thread takes queued
 * commands one at a time, writes each as a request report and blocks reading its reply. Dispatch
 * hands the reply to the class's HIDnnn_ parser and raises CommandRecieved with the outcome.
 * AddCommand can be called from any thread, but parsers and events run on the worker thread. Close
 * cancels the worker and disposes the stream; an unplug seen by DeviceList_Changed, or an I/O
 * failure, ends in Disconnected.
 */
using HidSharp;
using HIDDevice.Params;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using static HIDDevice.Params.Enums;

namespace HIDDevice
{
    /// <summary>
    /// ПИ-002 по USB HID. Команды выполняются по одной в порядке AddCommand.
    /// Отчёт запроса: [ID отчёта][номер команды][N][N байт данных].
    /// Отчёт ответа: [ID отчёта][номер команды][статус][N][N байт данных].
    /// Ответ передаётся методу bool HIDnnn_*(Command) класса устройства (nnn - номер команды),
    /// его результат (или, если метода нет, статус == HID_ERROR_NO_ERROR) уходит в CommandRecieved.
    /// </summary>
    public partial class Device : Parameters, IDisposable
    {
        /// <summary>
        /// USB VID/PID ПИ-002: должны совпадать с прибором.
        /// </summary>
        public const int VendorId = 0x0483;
        public const int ProductId = 0x5750;
        /// <summary>
        /// Длина отчёта с байтом ID, когда прибор её не сообщает (поток, переданный в Open).
        /// </summary>
        public const int ReportLength = 65;
        /// <summary>
        /// Время ожидания ответа, мс.
        /// </summary>
        public const int ReplyTimeout = 2000;

        /// <summary>
        /// _hid is set only by FindDevice. Close uses it to know whether to unsubscribe from
        /// DeviceList changes, and a stream given straight to Open leaves it null.
        /// </summary>
        private HidDevice _hid;
        private Stream _stream;
        /// <summary>
        /// Both lengths include the report ID byte; FindDevice replaces them with the device's own
        /// maxima.
        /// </summary>
        private int _outputReportLength = ReportLength;
        private int _inputReportLength = ReportLength;
        /// <summary>
        /// Open replaces this queue. A worker from an earlier Open keeps its own reference, so it
        /// never takes commands meant for the new one.
        /// </summary>
        private BlockingCollection<Command> _commands = new BlockingCollection<Command>();
        private CancellationTokenSource _cts;

        public PI002_CommandsStatus LastCommandError { get; protected set; }

        /// <summary>
        /// Найти ПИ-002 и открыть его.
        /// </summary>
        public bool FindDevice()
        {
            // Closing first means a repeated call drops the previous stream, worker and
            // subscription before opening again.
            Close();
            var hid = DeviceList.Local.GetHidDeviceOrNull(VendorId, ProductId);
            if (hid == null || !hid.TryOpen(out HidStream stream))
                return false;
            // A read that waits longer than this throws TimeoutException in Worker. The command is
            // then reported as unanswered, and the next one is taken.
            stream.ReadTimeout = ReplyTimeout;
            _hid = hid;
            // Subscribing only after a successful open matches the _hid check in Close.
            DeviceList.Local.Changed += DeviceList_Changed;
            Open(stream, hid.GetMaxOutputReportLength(), hid.GetMaxInputReportLength());
            return true;
        }

        /// <summary>
        /// Начать обмен отчётами через поток (HidStream или его замена в тестах).
        /// </summary>
        internal void Open(Stream stream, int outputReportLength = ReportLength, int inputReportLength = ReportLength)
        {
            _stream = stream;
            _outputReportLength = outputReportLength;
            _inputReportLength = inputReportLength;
            // Commands queued before this call stay in the old queue and are not sent.
            _commands = new BlockingCollection<Command>();
            _cts = new CancellationTokenSource();
            var commands = _commands;
            var token = _cts.Token;
            // The worker gets locals rather than fields, so it keeps this call's stream, queue and
            // token after a later Open or Close reassigns them.
            new Thread(() => Worker(stream, commands, token)) { IsBackground = true, Name = "PI-002" }.Start();
        }

        public void Close()
        {
            if (_hid != null)
            {
                DeviceList.Local.Changed -= DeviceList_Changed;
                _hid = null;
            }
            // Cancelling before disposing means a read that fails because of the dispose finds the
            // token cancelled. The worker then returns quietly instead of reporting a disconnect.
            _cts?.Cancel();
            _stream?.Dispose();
            _stream = null;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Команд в очереди на выполнение (строка состояния).
        /// </summary>
        public int ProcessingCommandsCount => _commands.Count;

        public void AddCommand(Command cmd)
        {
            if (cmd != null)
                _commands.Add(cmd);
            // This is raised even for a null command, so the queue count shown is refreshed
            // anyway.
            OnPropertyChanged(nameof(ProcessingCommandsCount));
        }

        /// <summary>
        /// Прочитать все параметры прибора; классы приборов добавляют свои переменные.
        /// </summary>
        public virtual void ReadAllParameters()
        {
            // These are answered in this order, because the worker handles one command at a time.
            AddCommand(HID000_GetDeviceInfo());
            AddCommand(HID001_GetDeviceStatus());
            AddCommand(HID002_GetErrorStatus());
            AddCommand(HID003_GetSensorInfo());
            AddCommand(HID006_ReadTime());
        }

        private void DeviceList_Changed(object sender, DeviceListChangedEventArgs e)
        {
            var hid = _hid;
            // This fires on any change to the device list. It disconnects only when no attached
            // device with these IDs has the path of the open one.
            if (hid != null && !DeviceList.Local.GetHidDevices(VendorId, ProductId).Any(d => d.DevicePath == hid.DevicePath))
                Disconnected();
        }

        private void Disconnected()
        {
            // This can run on the worker thread, after an I/O error, or on the device-list event
            // thread.
            Close();
            if (IsArchiveReading)
                StopReadingArchive();
            DeviceDisconnected?.Invoke();
        }

        private void Worker(Stream stream, BlockingCollection<Command> commands, CancellationToken token)
        {
            try
            {
                while (true)
                {
                    // Take blocks until a command arrives. Cancellation throws
                    // OperationCanceledException, caught below, and that ends the thread.
                    var cmd = commands.Take(token);
                    OnPropertyChanged(nameof(ProcessingCommandsCount));
                    Command reply;
                    try
                    {
                        reply = Exchange(stream, cmd);
                    }
                    catch (TimeoutException)
                    {
                        if (token.IsCancellationRequested)
                            return;
                        // The next block is requested only by the reply parser, so a lost block
                        // reply has to end archive reading here.
                        if (cmd.CommandNumber == PI002_Commands.HID008_READ_ARCHIVE_BLOCK)
                            StopReadingArchive();
                        ErrorMessage?.Invoke(string.Format("ПИ-002 не ответил на команду #{0}", (int)cmd.CommandNumber));
                        continue;
                    }
                    Dispatch(reply);
                }
            }
            catch (OperationCanceledException) { }
            catch (ObjectDisposedException) { }
            catch (IOException e)
            {
                // An I/O error after Close is expected. Any other I/O error is treated as an
                // unplug: the message is reported and Disconnected runs.
                if (token.IsCancellationRequested)
                    return;
                ErrorMessage?.Invoke(e.Message);
                Disconnected();
            }
        }

        /// <summary>
        /// Записать отчёт запроса и прочитать отчёт ответа.
        /// </summary>
        private Command Exchange(Stream stream, Command cmd)
        {
            // The request report is [ID][command][N][data]. For example,
            // HID008_ReadArchiveBlock(5) gives data {5, 0} and a report starting 00 08 02 05 00,
            // zero-padded to the output length.
            var report = new byte[_outputReportLength];
            report[1] = (byte)cmd.CommandNumber;
            report[2] = (byte)cmd.DataSize;
            Array.Copy(cmd.Data, 0, report, 3, cmd.DataSize);
            stream.Write(report, 0, report.Length);

            var buffer = new byte[_inputReportLength];
            // A reply shorter than 4 bytes lacks the status and length header. The IOException
            // ends the worker and disconnects.
            if (stream.Read(buffer, 0, buffer.Length) < 4)
                throw new IOException("ПИ-002: отчёт ответа слишком короткий");
            // N is clamped to what the buffer holds. For example, N = 200 in a 65-byte report
            // yields 61 data bytes.
            var data = new byte[Math.Min(buffer[3], buffer.Length - 4)];
            Array.Copy(buffer, 4, data, 0, data.Length);
            // The reply carries its own command number, and Dispatch routes by that rather than by
            // the request.
            return new Command((PI002_Commands)buffer[1], (PI002_CommandsStatus)buffer[2], data);
        }

        /// <summary>
        /// Передать ответ методу bool HIDnnn_*(Command) класса устройства и сообщить о результате.
        /// </summary>
        private void Dispatch(Command reply)
        {
            // LastCommandError takes the status before the parser runs, whether or not a parser
            // exists.
            LastCommandError = reply.CommandStatus;
            bool state = reply.CommandStatus == PI002_CommandsStatus.HID_ERROR_NO_ERROR;
            // For example, command 8 gives the prefix "HID008_".
            string prefix = string.Format("HID{0:D3}_", (int)reply.CommandNumber);
            // The bool(Command) types passed here are what set the reply parser apart from the
            // same-named request builder, which returns Command.
            MethodInfo handler = GetType().GetMethodsBySig(typeof(bool), typeof(Command))
                                          .FirstOrDefault(m => m.Name.StartsWith(prefix));
            try
            {
                if (handler != null)
                    state = (bool)handler.Invoke(this, new object[] { reply });
            }
            catch (TargetInvocationException e)
            {
                // Invoke wraps a parser's exception. Its message is reported and the reply counts
                // as failed.
                ErrorMessage?.Invoke(e.InnerException?.Message ?? e.Message);
                state = false;
            }
            // This is raised on the worker thread.
            CommandRecieved?.Invoke((int)reply.CommandNumber, state);
        }
    }
}
