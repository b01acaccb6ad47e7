/*
 * Code-behind for a WPF control that connects to a HART device over a serial port and, once the
 * device identifies itself, replaces the generic device object with a matching device-specific
 * class and shows that class's form. Connect_Click switches between ConnectDevice, which opens the
 * port and sends command 0, and DisconnectDevice, which closes everything and restores a fresh
 * base Device. Command results come back through the device's CommandRecieved and
 * CommandNonRecieved events and are written to Log. The one _serialDevice is handed to whichever
 * device object is current, so swapping devices keeps the open port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using System.IO.Ports;
using Hart;
using Hart.Serial;
using Hart.UniversalCommands;
using System.Reflection;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для HartConnection_Form.xaml
    /// </summary>
    public partial class HartConnection_Form : UserControl, IConnectionForm, IDisposable
    {
        /// <summary>
        /// Current device object; it is replaced after identification and on disconnect, and each
        /// replacement must have both command events subscribed again.
        /// </summary>
        private Device _hd = new Device();
        public Hart.Device HartDevice { get { return _hd; } set { _hd = value; } }
        /// <summary>
        /// The port is reused across connects and across device swaps; SetSerial hands this same
        /// instance to each new device.
        /// </summary>
        private SerialDevice _serialDevice = new SerialDevice();

        /// <summary>
        /// Null when no port is selected, which ConnectDevice checks before opening.
        /// </summary>
        public string Port
        {
            get
            {
                return (comboBoxPorts.SelectedIndex != -1) ?
                    comboBoxPorts.Items[comboBoxPorts.SelectedIndex].ToString() : null;
            }
        }
        /// <summary>
        /// The polling address equals the selected index, because the list holds the entries 0 to
        /// 63 in order; with no selection it is 0.
        /// </summary>
        public byte PollingAdress
        {
            get
            {
                return (comboBoxPolling.SelectedIndex != -1) ?
                    Convert.ToByte(comboBoxPolling.SelectedIndex) : (byte)0;
            }
        }

        private bool isConnected;
        /// <summary>
        /// Changed only by the checkbox handlers and copied to the device on connect, disconnect or
        /// swap, so a change made while connected waits until one of those happens.
        /// </summary>
        private bool _isBroadcast;
        
        /// <summary>
        /// Candidate device classes: types in the MainApp.HartDevices namespace whose direct base
        /// type is Hart.Device. Each is read later through its static ClassVendor, ClassDeviceID,
        /// ClassDeviceName and possibly SpecialCommandsDescription fields.
        /// </summary>
        Type[] typelist = Assembly.GetExecutingAssembly().GetTypes()
            .Where(t => t.Namespace == "MainApp.HartDevices")
            .Where(x => x.BaseType.FullName == "Hart.Device").ToArray();

        public HartConnection_Form()
        {
            InitializeComponent();

            // Fills the 64 polling addresses 0 to 63 so that an item's index matches its address.
            for (int i = 0; i < 64; i++)
            {
                var item = new ComboBoxItem() { Content = i.ToString(), HorizontalAlignment = System.Windows.HorizontalAlignment.Center };
                comboBoxPolling.Items.Add(item);
            }
            
            this.DataContext = HartDevice;
            HartDevice.CommandRecieved += CommandRecieved;
            HartDevice.CommandNonRecieved += CommandNonRecieved;
            HartDevice.IsBroadcastAddress = _isBroadcast;
            comboBoxPolling.SelectedIndex = 0;
        }

        private void CommandNonRecieved(int num)
        {
            // The number is narrowed to short before the cast to the description enum.
            string comanddescription = Enums.GetDescription((Enums.CommandDescription)(short)num);
            string message = string.Format("Ответ на команду не получен #{0} - {1}", num, comanddescription);

            Log.Add(Log.LOG_LEVEL_e.ERROR, message);
        }

        private void CommandRecieved(int num, bool state)
        {
            // Only a successful command 0 (read unique identifier) starts the search for a
            // device-specific class.
            if (num == 0)
            {
                if (state == true)
                {
                    foreach (Type type in typelist)
                    {
                        var vendors = (List<Enums.ManufactorID>)type.GetField("ClassVendor").GetValue(null);
                        var devices = (List<Enums.DeviceID>)type.GetField("ClassDeviceID").GetValue(null);
                        bool found = false;
                        // ClassVendor and ClassDeviceID are parallel lists, so a match needs the
                        // vendor and the device ID at the same index.
                        for (int i = 0; i < vendors.Count; i++)
                        {
                            if ((vendors[i] == HartDevice.Manufactor) && ((ushort)devices[i] == HartDevice.Device_ID))
                            {
                                // A swap happens only when the current object is not yet of the
                                // matching class. Command 0 is sent again after a swap, so its
                                // reply lands here with the types equal, and the search stops
                                // without a second swap.
                                if (HartDevice.GetType().Name != type.Name)
                                {
                                    // Identity read from the old object is saved before Close so
                                    // it can be copied into the new instance.
                                    int UID = HartDevice.UID;
                                    byte hartVersion = HartDevice.HartVersion;
                                    byte devRevision = HartDevice.DeviceRevision;
                                    Enums.ManufactorID manufactorID = HartDevice.Manufactor;
                                    ushort deviceId = HartDevice.Device_ID;
                                    
                                    HartDevice.Close();
                                    HartDevice = (Device)Activator.CreateInstance(Type.GetType(type.FullName));
                                    HartDevice.SetSerial(ref _serialDevice);
                                    HartDevice.CommandRecieved += CommandRecieved;
                                    HartDevice.CommandNonRecieved += CommandNonRecieved;
                                    // For HART 5 the saved manufacturer and ID are copied as they
                                    // are. Otherwise the ID from the class list is split into
                                    // bytes, for example 0x1234 gives high 0x12 and low 0x34, and
                                    // the UID is restored.
                                    if (hartVersion == 5)
                                    {
                                        HartDevice.Manufactor = manufactorID;
                                        HartDevice.Device_ID = deviceId;
                                    }
                                    else
                                    {
                                        HartDevice.Manufactor = vendors[i];
                                        HartDevice.Device_ID_H = (byte)((ushort)devices[i] >> 8);
                                        HartDevice.Device_ID_L = (byte)((ushort)devices[i] & 0xFF);
                                        HartDevice.UID = UID;
                                    }
                                    // PollingAdress reads a ComboBox, so this runs on the UI
                                    // thread through the Dispatcher.
                                    Dispatcher.Invoke(new Action(() => {
                                        HartDevice.PollingAdress = PollingAdress;
                                        HartDevice.DeviceRevision = devRevision;
                                    }));
                                    
                                    HartDevice.IsBroadcastAddress = _isBroadcast;
                                    if (HartDevice.IsBroadcastAddress)
                                    {
                                        // The long form of command 0 is used for broadcast
                                        // addressing, the short form otherwise; this re-reads
                                        // identity into the new object.
                                        HartDevice.C000_ReadUnicIdentifierLong();
                                    }
                                    else
                                    {
                                        HartDevice.C000_ReadUnicIdentifier();
                                    }

                                    Dispatcher.Invoke(new Action(() => {
                                        DataContext = HartDevice;
                                        // The form type is found by naming convention:
                                        // MainApp.Forms plus the class name plus "_Form", and it
                                        // must implement IHartDevice.
                                        var device = (UserControl)Activator.CreateInstance(Assembly.GetExecutingAssembly().GetType(
                                            "MainApp.Forms." + type.Name + "_Form"));
                                        ((IHartDevice)device).HartDevice = HartDevice;
                                        spDeviceForm.Children.Add(device);
                                        UpdateLayout();
                                    }));
                                    Log.Add(Log.LOG_LEVEL_e.INFO, (string.Format("Найдено устройство: {0}", type.GetField("ClassDeviceName").GetValue(null))));
                                }
                                found = true;
                                break;
                            }
                        }
                        if (found == true) break;
                    }
                }

            }
            var comanddescription = Enums.GetDescription((Enums.CommandDescription)(short)num);
            // Command numbers 128 and up may take their text from the device class's static
            // SpecialCommandsDescription dictionary; if the field or key is missing, the generic
            // description stays.
            if (num >= 128)
            {
                var fi = HartDevice.GetType().GetField("SpecialCommandsDescription");
                if (fi != null)
                {
                    string newvalue = "";
                    if (((Dictionary<int, string>)fi.GetValue(null)).TryGetValue(num, out newvalue))
                        comanddescription = newvalue;
                }
            }
            if (state)
            {
                string message = "";
                // The status is appended only when it is non-zero, so clean replies log just the
                // number and the description.
                if (HartDevice?.StatusDevice?.CommandStatus != 0)
                    message = string.Format("Обработана команда #{0} - {1}, статус {2}",
                        num, comanddescription, HartDevice.StatusDevice.CommandStatus);
                else
                    message = string.Format("Обработана команда #{0} - {1}",
                        num, comanddescription);
                                                        
                Log.Add(Log.LOG_LEVEL_e.INFO, message);

            }
            else
            {
                string message = "";
                var error = Enums.GetDescription(
                    (Enums.CommandError)(HartDevice.StatusDevice.CommandStatus));
                var communicationError = HartDevice.StatusDevice.CommunicationStatus;
                // When the physical-layer overflow flag is set, it is cleared and the remaining
                // communication flags are described instead of the command status.
                if (communicationError.HasFlag(Enums.CommunicationErrorFlags.CMD109_OverflowPhysicLayer))
                {
                    communicationError &= ~Enums.CommunicationErrorFlags.CMD109_OverflowPhysicLayer;
                    var c109 = Enums.GetDescription(communicationError);
                    message = string.Format("Ошибка обработки команды #{0} - {1}, Ошибка: {2}",
                        num, comanddescription, c109);
                }
                else
                {
                    message = string.Format("Ошибка обработки команды #{0} - {1}, Ошибка: {2}",
                        num, comanddescription, error);
                }

                Log.Add(Log.LOG_LEVEL_e.ERROR, message);
            }
        }

        /// <summary>
        /// The list is rebuilt from the system port names every time it opens. The names are sorted
        /// as strings, so COM10 comes before COM2.
        /// </summary>
        private void ComboBoxPorts_DropDownOpened(object sender, EventArgs e)
        {
            comboBoxPorts.Items.Clear();
            foreach (string port in SerialPort.GetPortNames().OrderBy(port => port).ToArray())
            {
                comboBoxPorts.Items.Add(port);
            }
        }

        private void ConnectDevice()
        {
            if (Port == null)
            {
                MessageBox.Show("Необходимо выбрать COM-порт для подключения к устройству", "Ошибка",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // The address and broadcast mode are set before the port opens so that the first
            // command 0 uses them.
            HartDevice.PollingAdress = PollingAdress;
            HartDevice.IsBroadcastAddress = _isBroadcast;
            _serialDevice.Port = Port;
            // A failed open is logged, and the IsOpen check below then decides the status text and
            // the button label.
            if (!_serialDevice.OpenPort())
            {
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подключения - " + _serialDevice.Error);
            }

            if (_serialDevice.IsOpen)
            {
                HartDevice.SetSerial(ref _serialDevice);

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

            // Both the button label and isConnected follow the real port state, so a failed open
            // leaves the control ready to try connecting again.
            Connect.Content = _serialDevice.IsOpen ? "Отключить" : "Подключить";
            isConnected = _serialDevice.IsOpen;
        }

        private void DisconnectDevice()
        {
            // The device is closed before the port, and then a fresh base Device replaces any
            // specialised one and the device form is removed.
            HartDevice.Close();
            _serialDevice.ClosePort();

            spDeviceForm.Children.Clear();
            HartDevice = new Device();
            HartDevice.CommandRecieved += CommandRecieved;
            HartDevice.CommandNonRecieved += CommandNonRecieved;
            HartDevice.PollingAdress = PollingAdress;
            HartDevice.IsBroadcastAddress = _isBroadcast;
            // DataContext is rebound so the bindings show the new, empty device and not the old
            // one.
            DataContext = HartDevice;
            statusComPort.Text = "Не подключен";
            statusComPort.Style = statusComPort.FindResource("StatusErrorForeground") as Style;
            Connect.Content = _serialDevice.IsOpen ? "Отключить" : "Подключить";
            isConnected = _serialDevice.IsOpen;
        }

        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            // isConnected chooses the direction of the toggle.
            if (isConnected)
            {
                DisconnectDevice();
                return;
            }

            ConnectDevice();
        }

        public void Dispose()
        {
            // Only the current device object is disposed here.
            HartDevice.Dispose();
        }

        private void IsBroadcast_Checked(object sender, RoutedEventArgs e)
        {
            _isBroadcast = true;
        }

        private void IsBroadcast_Unchecked(object sender, RoutedEventArgs e)
        {
            _isBroadcast = false;
        }
    }


    
}
