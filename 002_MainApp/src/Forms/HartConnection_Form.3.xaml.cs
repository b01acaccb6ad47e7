/*
 * Hosts the HART connection panel: the user picks a COM port and a polling address (0 to 63), the
 * form opens a shared serial link and sends command 0. When that command is answered, the reply's
 * manufacturer and device ID are matched against the device classes found by reflection. On a
 * match, the generic Device is swapped for the specific class and that model's own form is loaded.
 * The panel logs every command result. Disconnect closes the port and goes back to a fresh generic
 * Device bound to the panel.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using Hart;
using Hart.Serial;
using Hart.UniversalCommands;


namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для HartConnection_Form.xaml
    /// </summary>
    public partial class HartConnection_Form : UserControl, IConnectionForm
    {
        /// <summary>
        /// Starts as a plain Device. Command 0 can replace it with a model-specific subclass, and
        /// disconnect replaces it with a new plain Device, so code should read HartDevice each time
        /// instead of caching it.
        /// </summary>
        private Device _hd = new Device();
        public Device HartDevice { get => _hd; set => _hd = value; }
        private bool isConnected = false;
        private bool _isBroadcast = false;

        /// <summary>
        /// One serial link for the whole form. It is passed by ref to each Device instance, so it
        /// stays open when HartDevice is swapped for a model class.
        /// </summary>
        private SerialDevice _serialDevice = new SerialDevice();

        public string Port
        {
            get
            {
                // Gives the selected port name, or null when nothing is selected; ConnectDevice
                // stops on null.
                return (comboBoxPorts.SelectedIndex == -1) ? null : comboBoxPorts.Items[comboBoxPorts.SelectedIndex].ToString();
            }
        }

        public byte PollingAdress
        {
            get
            {
                // The combo items are added in order 0..63, so the selected index is the address
                // itself: selecting item "5" gives 5. With no selection it returns 0.
                return (comboBoxPolling.SelectedIndex == -1) ? (byte)0 : Convert.ToByte(comboBoxPolling.SelectedIndex);
            }
        }


        /// <summary>
        /// Candidate model classes: types in namespace MainApp.HartDevices whose direct base is
        /// Hart.Device. CommandRecieved reads their static fields ClassVendor, ClassDeviceID and
        /// ClassDeviceName through reflection.
        /// </summary>
        Type[] typelist = Assembly.GetExecutingAssembly().GetTypes()
    .Where(t => t.Namespace == "MainApp.HartDevices")
    .Where(x => x.BaseType.FullName == "Hart.Device")
    .ToArray();

        #region CTOR

        public HartConnection_Form()
        {
            InitializeComponent();

            // Fills the polling combo with addresses 0 to 63, so item index equals address.
            for (int i = 0; i < 64; i++)
            {
                ComboBoxItem item_polling = new ComboBoxItem
                {
                    Content = i.ToString(),
                    HorizontalAlignment = HorizontalAlignment.Center
                };
                comboBoxPolling.Items.Add(item_polling);
            }
            // The panel binds to the initial generic device; CommandRecieved and DisconnectDevice
            // reassign DataContext whenever HartDevice changes.
            DataContext = HartDevice;

            HartDevice.CommandRecieved += CommandRecieved;
            HartDevice.CommandNonRecieved += CommandNonRecieved;

            HartDevice.IsBroadcastAddress = _isBroadcast;

            comboBoxPolling.SelectedIndex = 0;
        }
        #endregion

        /// <summary>
        /// Logs an unanswered command as an error, with its number and the description of that
        /// number in the CommandDescription enum.
        /// </summary>
        private void CommandNonRecieved(int num)
        {
            string strError = Enums.GetDescription((Enums.CommandDescription)(short)num);
            string info = string.Format("Ответ на команду не получен #{0} - {1}", num, strError);
            Log.Add(Log.LOG_LEVEL_e.ERROR, info);
        }

        /// <summary>
        /// Handles every answered or failed command. A successful command 0 also triggers model
        /// detection, and then the command is logged. The num value is cast through short to the
        /// CommandDescription enum to get its text.
        /// </summary>
        private void CommandRecieved(int num, bool state)
        {
            if (num == 0)
            {
                if (state)
                {
                    foreach (var type in typelist)
                    {
                        // ClassVendor and ClassDeviceID are parallel lists, so index i of one
                        // pairs with index i of the other to form one supported vendor/ID
                        // combination.
                        var a = (List<Enums.ManufactorID>)type.GetField("ClassVendor").GetValue(null);
                        var b = (List<Enums.DeviceID>)type.GetField("ClassDeviceID").GetValue(null);
                        bool needtobreak = false;
                        for (int i = 0; i < a.Count; i++)
                        {
                            // A match needs both the reported Manufactor and Device_ID at the same
                            // index. For example, if entry 1 holds the reported vendor but a
                            // different ID, it is skipped.
                            if (a[i] == HartDevice.Manufactor && (ushort)b[i] == HartDevice.Device_ID)
                            {
                                // Replacement only happens when the current object is not already
                                // this class. The command 0 sent below comes back into this
                                // handler, finds the same type, and skips this block, so detection
                                // stops after one swap.
                                if (HartDevice.GetType().Name != type.Name)
                                {
                                    // The revision from the first reply is kept, because the new
                                    // instance starts without it.
                                    var rev = HartDevice.DeviceRevision;
                                    HartDevice.Close();
                                    HartDevice = (Device)Activator.CreateInstance(Type.GetType(type.FullName));
                                    HartDevice.SetSerial(ref _serialDevice);
                                    HartDevice.CommandRecieved += CommandRecieved;
                                    HartDevice.CommandNonRecieved += CommandNonRecieved;
                                    // PollingAdress reads a combo box, so the assignment runs on
                                    // the dispatcher thread. WPF requires that, and this handler
                                    // may be raised from another thread.
                                    Dispatcher.Invoke(new Action(() =>
                                    {
                                        HartDevice.PollingAdress = PollingAdress;
                                        HartDevice.DeviceRevision = rev;
                                    }));
                                    HartDevice.IsBroadcastAddress = _isBroadcast;
                                    if (HartDevice.IsBroadcastAddress)
                                    {
                                        // Command 0 is sent again so the new instance fills in its
                                        // own identity data. Its reply re-enters this handler, as
                                        // described above.
                                        HartDevice.C000_ReadUnicIdentifierLong();
                                    }
                                    else
                                    {
                                        HartDevice.C000_ReadUnicIdentifier();
                                    }
                                    Dispatcher.Invoke(new Action(() =>
                                    {
                                        DataContext = HartDevice;
                                        // The model form is found by naming convention:
                                        // "MainApp.Forms." + class name + "_Form". It must
                                        // implement IHartDevice so it can receive the device.
                                        UserControl module = (UserControl)Activator.CreateInstance(Assembly.GetExecutingAssembly().GetType("MainApp.Forms." + type.Name + "_Form"));
                                        ((IHartDevice)module).HartDevice = HartDevice;
                                        spDeviceForm.Children.Add(module);
                                        UpdateLayout();
                                    }));
                                    Log.Add(Log.LOG_LEVEL_e.INFO, string.Format("Найдено устройство: {0}", type.GetField("ClassDeviceName").GetValue(null)));
                                }
                                // Stops both loops after the first matching vendor/ID pair, even
                                // when no swap was needed.
                                needtobreak = true;
                                break;
                            }
                        }
                        if (needtobreak)
                            break;
                    }
                }
            }

            string strError = Enums.GetDescription((Enums.CommandDescription)(short)num);
            string info;
            if (state)
            {
                info = "";
                // A non-zero CommandStatus is appended to the success message. Zero, or a missing
                // device or status, gives the short form.
                if (HartDevice?.StatusDevice?.CommandStatus != 0)
                {
                    info = string.Format("Обработана команда #{0} - {1}, статус {2}", num, strError, HartDevice.StatusDevice.CommandStatus);
                }
                else
                {
                    info = string.Format("Обработана команда #{0} - {1}", num, strError);
                }
                Log.Add(Log.LOG_LEVEL_e.INFO, info);
            }
            else
            {
                // On failure the CommandStatus is read as a CommandError enum value to describe
                // the error.
                string strError2 = Enums.GetDescription((Enums.CommandError)HartDevice.StatusDevice.CommandStatus);
                info = string.Format("Ошибка обработки команды #{0} - {1}, Ошибка: {2}", num, strError, strError2);
                Log.Add(Log.LOG_LEVEL_e.ERROR, info);
            }
        }

        private void ComboBoxPorts_DropDownOpened(object sender, EventArgs e)
        {
            // The port list is rebuilt, sorted by name, each time the drop-down opens, so ports
            // plugged in later show up.
            comboBoxPorts.Items.Clear();
            foreach (string port in SerialPort.GetPortNames().OrderBy(port => port).ToArray())
            {
                comboBoxPorts.Items.Add(port);
            }
        }

        private void ConnectDevice()
        {
            // Without a port nothing is opened and the button state stays unchanged.
            if (Port == null)
            {
                MessageBox.Show("Необходимо выбрать COM-порт для подключения к устройству", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Address and broadcast mode are copied from the UI to the device before any command
            // goes out.
            HartDevice.PollingAdress = PollingAdress;
            HartDevice.IsBroadcastAddress = _isBroadcast;

            _serialDevice.Port = Port;
            if (!_serialDevice.OpenPort())
            {
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подключения - " + _serialDevice.Error);
            }
            // Success is judged by IsOpen rather than by OpenPort's return value. The error log
            // above only records why opening failed.
            if (_serialDevice.IsOpen)
            {
                HartDevice.SetSerial(ref _serialDevice);
                // In broadcast mode the long-form command 0 variant is sent; otherwise the plain
                // one. Its reply drives model detection in CommandRecieved.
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
            // The button caption and isConnected both follow the real port state, so a failed open
            // leaves the button offering to connect again.
            Connect.Content = _serialDevice.IsOpen ? "Отключить" : "Подключить";
            isConnected = _serialDevice.IsOpen;
        }

        private void DisconnectDevice()
        {
            // The device is closed before the port, and the loaded model form is removed. Then a
            // new generic Device with the current UI settings takes its place, ready for the next
            // connect.
            HartDevice.Close();
            _serialDevice.ClosePort();
            spDeviceForm.Children.Clear();

            HartDevice = new Device();
            HartDevice.CommandRecieved += CommandRecieved;
            HartDevice.CommandNonRecieved += CommandNonRecieved;
            HartDevice.PollingAdress = PollingAdress;
            HartDevice.IsBroadcastAddress = _isBroadcast;
            DataContext = HartDevice;

            statusComPort.Text = "Не подключен";
            statusComPort.Style = statusComPort.FindResource("StatusErrorForeground") as Style;
            Connect.Content = _serialDevice.IsOpen ? "Отключить" : "Подключить";
            isConnected = _serialDevice.IsOpen;
        }

        #region HANDLERS
        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            // isConnected, set from the port state, decides whether this one button connects or
            // disconnects.
            if (isConnected)
            {
                DisconnectDevice();
            }
            else
            {
                ConnectDevice();
            }
        }
        #endregion

        public void Dispose()
        {
            HartDevice.Dispose();
        }

        /// <summary>
        /// The checkbox only sets a flag. The device receives it on the next connect or model swap.
        /// </summary>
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
