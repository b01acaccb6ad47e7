/*
 * Hosts the Modbus connection panel: the user chooses a port, a speed and a slave address (0 to
 * 247). The form builds a BasicDevice, connects, hooks its message callbacks, and sends function
 * 17 (Report Server ID). The first reply to function 17 is matched against the device classes
 * found by reflection; the matching model form is created, given the device and the reply, asked
 * to read all registers, and shown. IsDeviceFormLoaded keeps this to a single form until
 * disconnect clears it.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Modbus;

using MainApp.Forms.ModbusDevices;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для ModbusConnection_Form.xaml
    /// </summary>
    public partial class ModbusConnection_Form : UserControl, IConnectionForm
    {
        private string Port { get => (cbPorts.SelectedIndex == -1) ? null : cbPorts.Items[cbPorts.SelectedIndex].ToString(); }
        /// <summary>
        /// Parses the text of the selected speed item as an integer. ConnectDevice checks for a
        /// selection before this is read.
        /// </summary>
        private int BaudRate { get => Convert.ToInt32(((ComboBoxItem)cbPortSpeed.Items[cbPortSpeed.SelectedIndex]).Content.ToString()); }
        /// <summary>
        /// The combo holds addresses 0 to 247 in order, so the index is the address, or -1 when
        /// nothing is selected.
        /// </summary>
        private int PollingAddress { get => cbIDDevice.SelectedIndex; }

        private bool isConnected = false;

        BasicDevice _modbusDevice;
        /// <summary>
        /// Set once a model form has been added. It makes later function 17 replies skip detection,
        /// and DisconnectDevice resets it.
        /// </summary>
        bool IsDeviceFormLoaded = false;

        /// <summary>
        /// Model classes are those in MainApp.ModbusDevices whose attributes equal exactly Public |
        /// BeforeFieldInit. Each must expose a static ClassModbusDeviceType, read as uint, and
        /// ClassDeviceName.
        /// </summary>
        private Type[] typelist = Assembly.GetExecutingAssembly().GetTypes()
            .Where(t => t.IsClass && t.Attributes == (TypeAttributes.Public | TypeAttributes.BeforeFieldInit) && t.Namespace == "MainApp.ModbusDevices")
            .ToArray();

        #region CTOR
        public ModbusConnection_Form()
        {
            InitializeComponent();
            // Adds addresses 0 to 247, so item index equals address.
            for (int i = 0; i < 248; i++)
            {
                ComboBoxItem item_polling = new ComboBoxItem();
                item_polling.Content = i.ToString();
                item_polling.HorizontalAlignment = HorizontalAlignment.Center;
                cbIDDevice.Items.Add(item_polling);
            }
            cbIDDevice.SelectedIndex = 0;
        }
        #endregion

        #region HANDLERS
        private void ComboBoxPorts_DropDownOpened(object sender, EventArgs e)
        {
            cbPorts.Items.Clear();
            foreach (string port in SerialPort.GetPortNames().OrderBy(port => port).ToArray())
            {
                cbPorts.Items.Add(port);
            }
        }

        private void ConnectDevice()
        {
            if (Port == null)
            {
                MessageBox.Show("Необходимо выбрать COM-порт для подключения к устройству", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            if (PollingAddress == -1)
            {
                MessageBox.Show("Необходимо выбрать адрес опроса", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            if (cbPortSpeed.SelectedIndex == -1)
            {
                MessageBox.Show("Необходимо выбрать скорость порта", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // A new BasicDevice is built on every connect, from the chosen address, port and
            // speed.
            _modbusDevice = new BasicDevice((byte)PollingAddress, Port, BaudRate, 2000, 5);

            DataContext = _modbusDevice;
            if (_modbusDevice.Connect())
            {
                // The callbacks are attached only after a successful Connect. DisconnectDevice
                // removes the same three handlers.
                _modbusDevice.ConnectionInstance.Callbacks.MessageRecievedEvent += CommandRecieved;
                _modbusDevice.ConnectionInstance.Callbacks.MessageRecievedErrorEvent += CommandRecievedError;
                _modbusDevice.ConnectionInstance.Callbacks.MessageNonRecievedEvent += CommandNonRecieved;
                statusComPort.Text = "Подключен";
                statusComPort.Style = statusComPort.FindResource("StatusOkForeground") as Style;
                // Function 17 asks the device to identify itself; its reply drives form selection
                // in CommandRecieved.
                _modbusDevice.C17_ReportServerID();
            }
            else
            {
                statusComPort.Text = "Не подключен";
            }

            Connect.Content = (_modbusDevice.IsOpen) ? "Отключить" : "Подключить";
            isConnected = _modbusDevice.IsOpen;
        }

        private void CommandNonRecieved(Message msg)
        {
            string sError = Enums.GetDescription((Enums.ModbusCommandName)msg.Command);
            Log.Add(Log.LOG_LEVEL_e.ERROR, string.Format("Ответ на команду не получен: {0} - {1}", msg.Command, sError));
        }

        private void CommandRecievedError(Message msg)
        {
            // Modbus exception replies set bit 0x80 in the function code. Clearing it recovers the
            // original function: 0x83 becomes 0x03. The first data byte is the exception code.
            string sError = Enums.GetDescription((Enums.ModbusCommandName)(msg.Command & (~0x80)));
            string sErrorMessage = Enums.GetDescription((Enums.ModbusError)msg.Data[0]);
            Log.Add(Log.LOG_LEVEL_e.ERROR, string.Format("Ошибка команды {0} ({1}) - {2}", msg.Command, sError, sErrorMessage));
        }

        private void CommandRecieved(Message msg, Message initial)
        {
            string sError = Enums.GetDescription((Enums.ModbusCommandName)msg.Command);
            Log.Add(Log.LOG_LEVEL_e.INFO, string.Format("Обработана команда: {0} - {1}", msg.Command, sError));

            // Every reply is logged, but detection runs only for function 17 and only while no
            // model form is loaded.
            if (IsDeviceFormLoaded) return;
            if (msg.Command != 17) return;

            ReportServerID _rcvdDeviceType = new ReportServerID(msg.Data);

            foreach (var type in typelist)
            {
                // Compares each class's static type code with the DeviceID parsed from the reply.
                // The first match wins.
                if (((uint)type.GetField("ClassModbusDeviceType").GetValue(null)) == _rcvdDeviceType.DeviceID)
                {
                    // UI changes run through the dispatcher, so this works whichever thread raises
                    // the callback. The form is found as "MainApp.Forms." + class name + "_Form"
                    // and must implement IModbusDevice.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        UserControl module = (UserControl)Activator.CreateInstance(Assembly.GetExecutingAssembly().GetType("MainApp.Forms." + type.Name + "_Form"));
                        ((IModbusDevice)module).ModbusDevice = _modbusDevice;
                        ((IModbusDevice)module).ReportServerID = _rcvdDeviceType;
                        ((IModbusDevice)module).ReadAllRegs();
                        spDeviceForm.Children.Add(module);
                        IsDeviceFormLoaded = true;
                        UpdateLayout();
                    }));
                    Log.Add(Log.LOG_LEVEL_e.INFO, string.Format("Найдено устройство: {0}", type.GetField("ClassDeviceName").GetValue(null)));
                    return;
                }
            }
            // No class matched, so the ID is logged as eight hex digits: for example, 0x00001234.
            Log.Add(Log.LOG_LEVEL_e.ERROR, string.Format("Устройство с идентификатором 0x{0:X8} не поддерживается", _rcvdDeviceType.DeviceID));
        }

        private void DisconnectDevice()
        {
            // The callbacks are detached so a later connect, which builds a new BasicDevice, does
            // not leave this form attached to the old one.
            _modbusDevice.Disconnect();

            _modbusDevice.ConnectionInstance.Callbacks.MessageRecievedEvent -= CommandRecieved;
            _modbusDevice.ConnectionInstance.Callbacks.MessageRecievedErrorEvent -= CommandRecievedError;
            _modbusDevice.ConnectionInstance.Callbacks.MessageNonRecievedEvent -= CommandNonRecieved;

            // Removes the model form and clears the flag, so the next function 17 reply loads a
            // form again.
            spDeviceForm.Children.Clear();
            IsDeviceFormLoaded = false;

            statusComPort.Text = "Не подключен";
            statusComPort.Style = statusComPort.FindResource("StatusErrorForeground") as Style;
            // The caption and isConnected follow the device's reported state after Disconnect.
            Connect.Content = (_modbusDevice?.IsOpen == true) ? "Отключить" : "Подключить";
            isConnected = _modbusDevice?.IsOpen == true;
        }

        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            if (!isConnected)
            {
                ConnectDevice();
            }
            else
            {
                DisconnectDevice();
            }
        }
        private void Find_Click(object sender, RoutedEventArgs e)
        {

        }
        #endregion

        public void Dispose()
        {
            // Leaving RS-485 mode closes the port.
            if (isConnected) DisconnectDevice();
        }
    }
}
