/*
 * Runs the connection bar: the user picks a serial port and a polling address from 0 to 63, and a
 * click opens the port and sends command 0 to identify the instrument. Every command outcome
 * arrives through the device's CommandRecieved and CommandNonRecieved events and is written to the
 * log. When a successful command 0 matches a vendor and device ID listed by a class in
 * MainApp.HartDevices, the generic device is replaced by that class and identified again, and its
 * matching panel is added below. Disconnecting closes everything and starts over with a fresh
 * generic device, while one serial object is reused throughout.
 */
using Hart.UniversalCommands;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using static Hart.UniversalCommands.Enums;
using Hart.Serial;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для HartConnection_Form.xaml
    /// </summary>
    public partial class HartConnection_Form : UserControl, IConnectionForm, IDisposable
    {
        /// <summary>
        /// Backing field for HartDevice; it starts as a generic device and is replaced by a
        /// specific subclass after identification, or by a new generic one on disconnect.
        /// </summary>
        private Hart.Device _hd = new Hart.Device();

        /// <summary>
        /// A single serial link kept for the life of the control and handed by reference to each
        /// device instance in turn.
        /// </summary>
        private Hart.Serial.SerialDevice _serialDevice = new Hart.Serial.SerialDevice();
        /// <summary>
        /// Decides whether the button connects or disconnects; it is always taken from the port's
        /// open state after each attempt.
        /// </summary>
        private bool isConnected = false;
        /// <summary>
        /// Mirrors the checkbox, but is copied into the device only at connect, at disconnect and
        /// when the device class is swapped, not when the box is toggled.
        /// </summary>
        private bool _isBroadcast = false;
        /// <summary>
        /// Описывает структуру HART-устройства
        /// </summary>
        public Hart.Device HartDevice { get => _hd; set => _hd = value; }
        /// <summary>
        /// COM-порт 
        /// </summary>
        public string Port
        {
            get
            {
                // An index of -1 means no port is chosen, which ConnectDevice reports to the user
                // instead of connecting.
                if (comboBoxPorts.SelectedIndex == -1)
                    return null;
                else
                    return comboBoxPorts.Items[comboBoxPorts.SelectedIndex].ToString();
            }
        }
        /// <summary>
        /// Адрес опроса
        /// </summary>
        public byte PollingAdress
        {
            get
            {
                // The address is the item's index, which works because the items are 0 to 63 in
                // order; with nothing selected it falls back to 0.
                if (comboBoxPolling.SelectedIndex == -1)
                    return 0;
                else
                    return Convert.ToByte(comboBoxPolling.SelectedIndex);
            }
        }
        /// <summary>
        /// Device classes found by reflection: types in MainApp.HartDevices whose direct base is
        /// Hart.Device. CommandRecieved reads their static ClassVendor, ClassDeviceID and
        /// ClassDeviceName fields, so every such type must declare them.
        /// </summary>
        private Type[] typelist = (from t in System.Reflection.Assembly.GetExecutingAssembly().GetTypes()
                                   where t.Namespace == "MainApp.HartDevices"
                                   where t.BaseType.FullName == "Hart.Device"
                                   select t).ToArray();

        public HartConnection_Form()
        {
            InitializeComponent();

            // Fills the address list with 0 to 63 so that PollingAdress can rely on the index
            // being the address.
            for (int i = 0; i < 64; i++)
            {
                ComboBoxItem item = new ComboBoxItem()
                {
                    Content = i.ToString(),
                    HorizontalAlignment = HorizontalAlignment.Center
                };
                comboBoxPolling.Items.Add(item);
            }

            // Bindings start on the generic device and are reassigned whenever the instance is
            // replaced.
            DataContext = HartDevice;

            // Handlers belong to one instance, so every replacement device below subscribes again.
            HartDevice.CommandRecieved += CommandRecieved;
            HartDevice.CommandNonRecieved += CommandNonRecieved;

            HartDevice.IsBroadcastAddress = _isBroadcast;

            comboBoxPolling.SelectedIndex = 0;
        }

        /// <summary>
        /// Logs as an error a command that received no reply, with its number and description.
        /// </summary>
        void CommandNonRecieved(int num)
        {
            var desc = Enums.GetDescription((CommandDescription)num);
            string info = $"Ответ на команду не получен #{num} - {desc}";
            Log.Add(Log.LOG_LEVEL_e.ERROR, info);
        }

        /// <summary>
        /// Handles each finished command, with state true for success. The work that touches UI
        /// elements goes through Dispatcher.Invoke so that it runs on the control's thread.
        /// </summary>
        void CommandRecieved(int num, bool state)
        {
            var desc = Enums.GetDescription((CommandDescription)num);
            System.Type type;
            #region Определение устройства
            // Only a successful command 0 drives recognition, comparing the identity held by the
            // current device against each class's table.
            if (num == 0)
            {
                if (state)
                {
                    foreach (var t in typelist)
                    {
                        type = t;
                        // ClassVendor and ClassDeviceID are parallel lists: entry i of each
                        // together names one supported instrument.
                        var vendor = (List<ManufactorID>)type.GetField("ClassVendor").GetValue(null);
                        var deviceID = (List<Enums.DeviceID>)type.GetField("ClassDeviceID").GetValue(null);

                        bool bebreak = false;

                        // The first matching pair wins, and bebreak carries that match out of both
                        // loops.
                        for (int i = 0; i < vendor.Count; i++)
                        {
                            //Если производитель и ID устройства совпадают
                            if ((vendor[i] == HartDevice.Manufactor) && ((ushort)deviceID[i] == HartDevice.Device_ID))
                            {
                                //Если не тот класс, то обновляем представление
                                if (HartDevice.GetType().Name != type.Name)
                                {
                                    // Identity values are saved from the old instance before it is
                                    // closed so they can be carried into the new one.
                                    int UID = HartDevice.UID;
                                    byte DevRevision = HartDevice.DeviceRevision;
                                    byte HartVersion = HartDevice.HartVersion;
                                    var Manufactor = HartDevice.Manufactor;
                                    var Device_ID = HartDevice.Device_ID;
                                    HartDevice.Close();
                                    // Creates the subclass through its public parameterless
                                    // constructor.
                                    HartDevice = (Hart.Device)Activator.CreateInstance(Type.GetType(type.FullName));
                                    // The same serial object is passed on, so the open port
                                    // carries over unchanged to the new instance.
                                    HartDevice.SetSerial(ref _serialDevice);

                                    HartDevice.CommandRecieved += CommandRecieved;
                                    HartDevice.CommandNonRecieved += CommandNonRecieved;

                                    // For HART version 5 the identity read from the instrument is
                                    // copied; otherwise it comes from the matched table entry and
                                    // the UID is carried over.
                                    if (HartVersion == 5)
                                    {
                                        HartDevice.Manufactor = Manufactor;
                                        HartDevice.Device_ID = Device_ID;
                                    }
                                    else
                                    {
                                        HartDevice.Manufactor = vendor[i];
                                        // The device ID is split into bytes, for example 0x1A2B
                                        // gives Device_ID_H 0x1A and Device_ID_L 0x2B.
                                        HartDevice.Device_ID_H = (byte)((int)deviceID[i] >> 8);
                                        HartDevice.Device_ID_L = (byte)((int)deviceID[i] & 0xff);
                                        HartDevice.UID = UID;
                                    }
                                    // PollingAdress reads a combo box, so these assignments must
                                    // run on the UI thread.
                                    this.Dispatcher.Invoke(new Action(() => {
                                        HartDevice.PollingAdress = PollingAdress;
                                        HartDevice.DeviceRevision = DevRevision;
                                    }));
                                    
                                    HartDevice.IsBroadcastAddress = _isBroadcast;
                                    // Identification is sent again through the new instance; its
                                    // reply comes back into this method, finds the class already
                                    // matching and skips the swap.
                                    if (HartDevice.IsBroadcastAddress)
                                    {
                                        HartDevice.C000_ReadUnicIdentifierLong();
                                    }
                                    else
                                    {
                                        HartDevice.C000_ReadUnicIdentifier();
                                    }

                                    this.Dispatcher.Invoke(new Action(() => {
                                        DataContext = HartDevice;
                                        // The panel type is found by naming convention,
                                        // MainApp.Forms plus the class name plus _Form, and it
                                        // must implement IHartDevice.
                                        var control = (System.Windows.Controls.UserControl)Activator.CreateInstance(Assembly.GetExecutingAssembly().GetType("MainApp.Forms." + type.Name + "_Form"));
                                        ((IHartDevice)control).HartDevice = HartDevice;
                                        // The panel is added alongside any existing children,
                                        // because spDeviceForm is cleared only on disconnect.
                                        spDeviceForm.Children.Add(control);
                                        this.UpdateLayout();
                                    }));
                                    

                                    string info = $"Найдено устройство: {type.GetField("ClassDeviceName").GetValue(null)}";
                                    Log.Add(Log.LOG_LEVEL_e.INFO, info);

                                }
                                // This is set even when the class already matches, so a repeated
                                // reply ends the search without swapping again.
                                bebreak = true;
                                break;
                            }
                        }
                        if (bebreak) break;
                    }
                    // No class matched: the generic device stays, without a panel.
                    if (HartDevice.GetType() == typeof(Hart.Device))
                        Log.Add(Log.LOG_LEVEL_e.ERROR, $"Устройство не поддерживается: производитель {HartDevice.Manufactor}, ID {HartDevice.Device_ID}");
                }
            }
            #endregion Определение устройства

            #region Обработка статуса обработки
            System.Reflection.FieldInfo f;
            string strDescription;
            // Commands from 128 upward may be named in the device class's static
            // SpecialCommandsDescription dictionary; a hit there replaces the generic description.
            if (num >= 128)
            {
                f = HartDevice.GetType().GetField("SpecialCommandsDescription");
                if (f != null)
                {
                    strDescription = "";
                    if (((System.Collections.Generic.Dictionary<int,string>)f.GetValue(null)).TryGetValue(num, out strDescription))
                        desc = strDescription;
                }
            }
            if (state)
            {
                string info = "";
                // On success, a nonzero command status is appended to the log line.
                if (HartDevice?.StatusDevice?.CommandStatus != 0)
                {
                    info = $"Обработана команда #{num} - {desc}, статус {HartDevice.StatusDevice.CommandStatus}";
                }
                else
                {
                    info = $"Обработана команда #{num} - {desc}";
                }
                Log.Add(Log.LOG_LEVEL_e.INFO, info);
            }
            else
            {
                string info = "";
                var descrStatusCommand = Enums.GetDescription((Enums.CommandError)HartDevice.StatusDevice.CommandStatus);
                var descrStatusComunication = HartDevice.StatusDevice.CommunicationStatus;
                // If the communication-error bit (0x80) is set, the message is built from the
                // communication flags with that bit cleared; otherwise the command status
                // description is used.
                if (descrStatusComunication.HasFlag(Enums.CommunicationErrorFlags.Error_Presence))
                {
                    descrStatusComunication &= ~Enums.CommunicationErrorFlags.Error_Presence;
                    var value = Enums.GetDescription(descrStatusComunication);
                    info = $"Ошибка обработки команды #{num} - {desc}, Ошибка: {value}";
                }
                else
                {
                    info = $"Ошибка обработки команды #{num} - {desc}, Ошибка: {descrStatusCommand}";
                }
                
                Log.Add(Log.LOG_LEVEL_e.ERROR, info);
            }
            #endregion Обработка статуса обработки
        }

        private void ComboBoxPorts_DropDownOpened(object sender, EventArgs e)
        {
            // The list is rebuilt on every opening so ports attached since the last look appear,
            // sorted by name.
            comboBoxPorts.Items.Clear();
            var portNames = SerialPort.GetPortNames().OrderBy(port => port).ToArray();
            foreach (string port in portNames)
            {
                comboBoxPorts.Items.Add(port);
            }
        }

        /// <summary>
        /// Выполняет подключение к устройству
        /// </summary>
        private void ConnectDevice()
        {
            if (Port == null)
            {
                System.Windows.MessageBox.Show("Необходимо выбрать COM-порт для подключения к устройству", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // The address and broadcast flag are copied into the device before the first command
            // goes out.
            HartDevice.PollingAdress = PollingAdress;

            HartDevice.IsBroadcastAddress = _isBroadcast;

            _serialDevice.Port = Port;
            // A failed open is logged, and the IsOpen check below then decides what the UI shows.
            if (!_serialDevice.OpenPort())
            {
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подключения - " + _serialDevice.Error);
            }

            if (_serialDevice.IsOpen)
            {
                HartDevice.SetSerial(ref _serialDevice);
                // Broadcast mode sends the Long variant of command 0; otherwise the plain variant
                // is sent.
                if (HartDevice.IsBroadcastAddress)
                {
                    HartDevice.C000_ReadUnicIdentifierLong();
                }
                else
                {
                    HartDevice.C000_ReadUnicIdentifier();
                }
                statusComPort.Text = "Подключен";
                statusComPort.Style = statusComPort.FindResource("StatusOkForeground") as Style;
            }
            else
            {
                statusComPort.Text = "Не подключен";
            }
            // The caption and isConnected follow the real port state, so a failed open leaves the
            // tool ready to connect again.
            Connect.Content = _serialDevice.IsOpen ? "Отключить" : "Подключить";
            isConnected = _serialDevice.IsOpen;
        }

        private void DisconnectDevice()
        {
            // Tears down the device, then the port, then the panel. A fresh generic device with
            // handlers and current settings takes its place so the next connect starts from
            // scratch.
            HartDevice.Close();
            _serialDevice.ClosePort();
            spDeviceForm.Children.Clear();

            HartDevice = new Hart.Device();

            HartDevice.CommandRecieved += CommandRecieved;
            HartDevice.CommandNonRecieved += CommandNonRecieved;

            HartDevice.PollingAdress = PollingAdress;
            HartDevice.IsBroadcastAddress = _isBroadcast;

            DataContext = HartDevice;

            statusComPort.Text = "Не подключен";
            statusComPort.Style = statusComPort.FindResource("StatusErrorForeground") as Style;

            // The caption and flag are read from the port state rather than set outright.
            Connect.Content = _serialDevice.IsOpen ? "Отключить" : "Подключить";
            isConnected = _serialDevice.IsOpen;
        }

        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            if (isConnected)
            {
                DisconnectDevice();
            }
            else
            {
                ConnectDevice();
            }
        }

        public void Dispose()
        {
            // Disposes whichever device instance is current at that moment, and frees the port.
            HartDevice.Dispose();
            _serialDevice.ClosePort();
        }

        private void IsBroadcast_Checked(object sender, RoutedEventArgs e)
        {
            // The value is only stored here and takes effect at the next connect or device swap.
            _isBroadcast = true;
        }

        private void IsBroadcast_Unchecked(object sender, RoutedEventArgs e)
        {
            _isBroadcast = false;
        }
    }
}
