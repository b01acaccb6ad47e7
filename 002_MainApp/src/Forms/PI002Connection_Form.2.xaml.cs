/*
 * A connection panel for a HID device. FindConnect_Click replaces the current device with a plain
 * HIDDevice.Device, subscribes to its events and tries to find hardware. The next command reply
 * raises CommandRecieved while a search is pending. It picks a class from _typelist by the device
 * type reported in the reply, swaps the device object for an instance of that class and loads the
 * matching "_Form" control into spDeviceForm. Every reply is also written to the log. Before each
 * swap the events are unsubscribed and the old device is closed, so only the current instance
 * reports into this form.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using HIDDevice.Params;
using MainApp.Forms.PI002Devices;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для PI002Connection_Form.xaml
    /// </summary>
    public partial class PI002Connection_Form : UserControl, IConnectionForm, IDisposable
    {
        /// <summary>
        /// The device-specific control shown in spDeviceForm. Null means no specific class has been
        /// chosen yet, which CommandRecieved requires before it swaps.
        /// </summary>
        private UserControl deviceForm;
        /// <summary>
        /// Список найденных устройств с именем "PI002_" в имени
        /// </summary>
        private Type[] _typelist = Assembly.GetExecutingAssembly().GetTypes().Where(t => t.Namespace == "MainApp.PI002Devices").Where(x => x.Name.Contains("PI002_")).ToArray();
        /// <summary>
        /// Typed as object so it can hold the base device or a device-specific class. The setter
        /// casts, so assigning anything that is not a HIDDevice.Device throws InvalidCastException.
        /// </summary>
        public object PI002Device
        {
            get
            {
                return _hd;
            }
            set 
            {
                _hd = (HIDDevice.Device)value;
            }
        }
        private HIDDevice.Device _hd = new HIDDevice.Device();
        /// <summary>
        /// Set by FindConnect_Click and cleared by the first CommandRecieved call that sees it, so
        /// the type lookup runs at most once per search.
        /// </summary>
        private bool isSearchingNow;
        public PI002Connection_Form()
        {
            InitializeComponent();
            // The XAML bindings follow whatever device object is current, so DataContext is
            // reassigned after every swap.
            this.DataContext = PI002Device;
            ((HIDDevice.Device)PI002Device).CommandRecieved += CommandRecieved;
            ((HIDDevice.Device)PI002Device).ErrorMessage += ErrorMessage;
            this.DataContext = PI002Device;
        }

        private void ErrorMessage(String message)
        {
            Log.Add(Log.LOG_LEVEL_e.ERROR, message);
        }

        /// <summary>
        /// Handles every command reply. During a pending search it first replaces the base device
        /// with its specific class, then logs the outcome of command num.
        /// </summary>
        private void CommandRecieved(Int32 num, Boolean state)
        {

            if (deviceForm == null && isSearchingNow)
            {
                // The flag is cleared before the loop. If no type matches, the search ends without
                // a device form until the button is pressed again.
                isSearchingNow = false;
                foreach (var type in _typelist)
                {
                    // Each type in _typelist must declare a static ClassPi002Type field holding a
                    // value that unboxes to byte, or this line throws.
                    var name = (byte)(type.GetField("ClassPi002Type").GetValue(null));
                    // When the reported type is PI002_1, the class whose ClassPi002Type is PI002_0
                    // is used, so both types share one class and one form. Every other type needs
                    // an exact match (see the else branch).
                    if (((byte)((Parameters)PI002Device).PI002Type == (byte)Enums.PI002Type.PI002_1))
                    {
                        if (name == (byte)Enums.PI002Type.PI002_0)
                        {
                            // The previous instance is detached and closed before the swap, so
                            // only the new one raises events into this form.
                            ((HIDDevice.Device)PI002Device).CommandRecieved -= CommandRecieved;
                            ((HIDDevice.Device)PI002Device).ErrorMessage -= ErrorMessage;
                            ((HIDDevice.Device)PI002Device).DeviceDisconnected -= DeviceDisconnected;
                            ((HIDDevice.Device)PI002Device).Close();
                            // The new instance starts fresh. The type used for matching was read
                            // from the old instance, which has just been closed.
                            PI002Device = Activator.CreateInstance(Type.GetType(type.FullName));

                            ((HIDDevice.Device)PI002Device).CommandRecieved += CommandRecieved;
                            ((HIDDevice.Device)PI002Device).ErrorMessage += ErrorMessage;
                            ((HIDDevice.Device)PI002Device).DeviceDisconnected += DeviceDisconnected;

                            // Dispatcher.Invoke runs the control creation and the spDeviceForm
                            // change on the UI thread and blocks until they finish.
                            this.Dispatcher.Invoke(() =>
                            {
                                // The form type name follows a convention. For a class named
                                // PI002_1 it becomes "MainApp.Forms.PI002Devices.PI002_1_Form",
                                // and that control must implement IHidDevice and have a
                                // parameterless constructor.
                                var formPath = Assembly.GetExecutingAssembly().GetType(String.Format("MainApp.Forms.PI002Devices.{0}_Form", type.Name));
                                deviceForm = (UserControl)Activator.CreateInstance(formPath);
                                ((MainApp.Forms.PI002Devices.IHidDevice)deviceForm).Device = PI002Device;

                                spDeviceForm.Children.Add(deviceForm);
                                this.DataContext = PI002Device;
                                this.UpdateLayout();
                            });

                            // After the swap, the new instance reconnects, queues a device info
                            // request and reads all parameters, so the new form fills with data.
                            Log.Add(Log.LOG_LEVEL_e.INFO, String.Format("Найдено устройство: {0}", type.GetField("ClassDeviceName").GetValue(null)));
                            ((HIDDevice.Device)PI002Device).FindDevice();
                            ((HIDDevice.Device)PI002Device).AddCommand(((Commands)PI002Device).HID000_GetDeviceInfo());
                            ((HIDDevice.Device)PI002Device).ReadAllParameters();
                            // Only the first matching type is used.
                            break;
                        }
                    }
                    else
                    {
                        // The general case uses the class whose ClassPi002Type equals the reported
                        // type.
                        if (name == (byte)((Parameters)PI002Device).PI002Type)
                        {
                            ((HIDDevice.Device)PI002Device).CommandRecieved -= CommandRecieved;
                            ((HIDDevice.Device)PI002Device).ErrorMessage -= ErrorMessage;
                            ((HIDDevice.Device)PI002Device).DeviceDisconnected -= DeviceDisconnected;
                            ((HIDDevice.Device)PI002Device).Close();
                            PI002Device = Activator.CreateInstance(Type.GetType(type.FullName));

                            ((HIDDevice.Device)PI002Device).CommandRecieved += CommandRecieved;
                            ((HIDDevice.Device)PI002Device).ErrorMessage += ErrorMessage;
                            ((HIDDevice.Device)PI002Device).DeviceDisconnected += DeviceDisconnected;

                            this.Dispatcher.Invoke(() =>
                            {
                                var formPath = Assembly.GetExecutingAssembly().GetType(String.Format("MainApp.Forms.PI002Devices.{0}_Form", type.Name));
                                deviceForm = (UserControl)Activator.CreateInstance(formPath);
                                ((MainApp.Forms.PI002Devices.IHidDevice)deviceForm).Device = PI002Device;

                                spDeviceForm.Children.Add(deviceForm);
                                this.DataContext = PI002Device;
                                this.UpdateLayout();
                            });

                            Log.Add(Log.LOG_LEVEL_e.INFO, String.Format("Найдено устройство: {0}", type.GetField("ClassDeviceName").GetValue(null)));
                            ((HIDDevice.Device)PI002Device).FindDevice();
                            ((HIDDevice.Device)PI002Device).AddCommand(((Commands)PI002Device).HID000_GetDeviceInfo());
                            ((HIDDevice.Device)PI002Device).ReadAllParameters();
                            break;
                        }
                    }
                }
            }
            // Logging runs for every reply, whether or not a swap happened. num is cast to
            // PI002_Commands only to get its description.
            var str_numComand = Enums.GetDescription((Enums.PI002_Commands)num);
            if (state)
            {
                var str_loginfo = String.Format("Обработана команда #{0} - {1}",
                    num, str_numComand);

                Log.Add(Log.LOG_LEVEL_e.INFO, str_loginfo);
            }
            else
            {
                // On failure the error text comes from the device's LastCommandError.
                var str_errorcomand = Enums.GetDescription(((HIDDevice.Device)PI002Device).LastCommandError);
                var str_loginfo = String.Format("Ошибка обработки команды #{0} - {1}, Ошибка: {2}",
                    num, str_numComand, str_errorcomand);

                Log.Add(Log.LOG_LEVEL_e.ERROR, str_loginfo);
            }
        }

        /// <summary>
        /// Starts a new search. It tears down the current device and form, then probes with a plain
        /// HIDDevice.Device.
        /// </summary>
        private void FindConnect_Click(object sender, RoutedEventArgs e)
        {
            isSearchingNow = true;
            ((HIDDevice.Device)PI002Device).CommandRecieved -= CommandRecieved;
            ((HIDDevice.Device)PI002Device).ErrorMessage -= ErrorMessage;
            ((HIDDevice.Device)PI002Device).DeviceDisconnected -= DeviceDisconnected;

            ((HIDDevice.Device)PI002Device).Close();
            // Clearing deviceForm, together with isSearchingNow, allows CommandRecieved to choose
            // a device class again.
            deviceForm = null;
            spDeviceForm.Children.Clear();

            // The base device is only used for discovery. Its first reply decides which specific
            // class replaces it.
            PI002Device = new HIDDevice.Device();
            this.DataContext = PI002Device;
            ((HIDDevice.Device)PI002Device).CommandRecieved += CommandRecieved;
            ((HIDDevice.Device)PI002Device).ErrorMessage += ErrorMessage;
            ((HIDDevice.Device)PI002Device).DeviceDisconnected += DeviceDisconnected;
            this.DataContext = PI002Device;

            // On success the device info request is queued. Its reply raises CommandRecieved,
            // which performs the swap.
            if (((HIDDevice.Device)PI002Device).FindDevice())
            {
                statusComPort.Text = "Подключен";
                statusComPort.Style = statusComPort.FindResource("StatusOkForeground") as Style;

                ((HIDDevice.Device)PI002Device).AddCommand(((Commands)PI002Device).HID000_GetDeviceInfo());
                Log.Add(Log.LOG_LEVEL_e.INFO, "Найдено устройство ПИ-002");
            }
            else
            {
                Log.Add(Log.LOG_LEVEL_e.ERROR, "ПИ-002 не найден");
                statusComPort.Text = "Не подключен";
                statusComPort.Style = statusComPort.FindResource("StatusErrorForeground") as Style;
            }
        }

        /// <summary>
        /// Acts only when a device form is shown. It clears the form, marks the status as
        /// disconnected, detaches this form's handlers and closes the device.
        /// </summary>
        private void DeviceDisconnected()
        {
            if (deviceForm != null)
            {
                // UI elements are changed on the dispatcher thread.
                this.Dispatcher.Invoke(() =>
                {
                    spDeviceForm.Children.Clear();
                    statusComPort.Text = "Не подключен";
                    statusComPort.Style = statusComPort.FindResource("StatusErrorForeground") as Style;
                });
                ((HIDDevice.Device)PI002Device).CommandRecieved -= CommandRecieved;
                ((HIDDevice.Device)PI002Device).ErrorMessage -= ErrorMessage;
                ((HIDDevice.Device)PI002Device).DeviceDisconnected -= DeviceDisconnected;

                ((HIDDevice.Device)PI002Device).Close();
            }
        }

        /// <summary>
        /// Disposes whichever device object is current at that moment.
        /// </summary>
        public void Dispose()
        {
            ((HIDDevice.Device)PI002Device).Dispose();
        }

        /// <summary>
        /// Queues a status request on the current device. Its reply is logged through
        /// CommandRecieved.
        /// </summary>
        private void BRefreshDeviceStatus_Click(object sender, RoutedEventArgs e)
        {
            ((HIDDevice.Device)PI002Device)?.AddCommand(((Commands)PI002Device)?.HID001_GetDeviceStatus());
        }
    }
}
