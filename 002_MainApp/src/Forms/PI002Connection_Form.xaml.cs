/*
 * Hosts a connection panel that finds a device and identifies its model. A click on the find
 * button closes the current device, replaces it with a fresh generic Device, subscribes to its
 * three events, probes for hardware and queues a device-info request. On the first command reply
 * after that search, the reply handler compares the reported model with candidate types found by
 * reflection. On a match it swaps the generic device for an instance of that type and places the
 * matching "_Form" control into spDeviceForm on the UI thread. Both swaps follow the same order:
 * unsubscribe, Close, create, resubscribe, set DataContext.
 */
using HIDDevice;
using HIDDevice.Params;
using MainApp.Forms.PI002Devices;
using MainApp.PI002Devices;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для PI002Connection_Form.xaml
    /// </summary>
    public partial class PI002Connection_Form : UserControl, IConnectionForm, IDisposable
    {
        /// <summary>
        /// The current device. It starts as a generic Device and is replaced by a model-specific
        /// type derived from Device once the model is identified.
        /// </summary>
        private HIDDevice.Device _hd = new HIDDevice.Device();
        /// <summary>
        /// Candidate model types, gathered by reflection once per form instance. They are filtered
        /// by namespace and name, and kept in GetTypes order, so the first matching type wins.
        /// </summary>
        private Type[] _typelist = Assembly.GetExecutingAssembly().GetTypes()
                                              .Where(t => t.Namespace == "MainApp.PI002Devices")
                                              .Where(x => x.Name.Contains("PI002_")).ToArray();
        /// <summary>
        /// Exposed as object, but the setter casts, so assigning anything other than a Device
        /// throws InvalidCastException.
        /// </summary>
        public object PI002Device
        {
            get { return _hd; }
            set { _hd = (Device)value; }
        }
        /// <summary>
        /// The model-specific control shown in spDeviceForm. It is null until a model is identified
        /// and is reset at the start of each search.
        /// </summary>
        private UserControl deviceForm = null;
        /// <summary>
        /// Set only by FindConnect_Click, so that just the next command reply triggers model
        /// identification.
        /// </summary>
        private bool isSearchingNow = false;

        public PI002Connection_Form()
        {
            InitializeComponent();
            // The form subscribes to the initial generic device, so replies and errors are logged
            // even before any search.
            DataContext = PI002Device;
            (PI002Device as Device).CommandRecieved += CommandRecieved;
            (PI002Device as Device).ErrorMessage += ErrorMessage;
            DataContext = PI002Device;
        }

        private void ErrorMessage(string message)
        {
            Log.Add(Log.LOG_LEVEL_e.ERROR, message);
        }

        /// <summary>
        /// Raised by the device with the command number and whether it succeeded. Form changes here
        /// go through Dispatcher.Invoke, as they must when the event arrives off the UI thread.
        /// </summary>
        private void CommandRecieved(int num, bool state)
        {
            // The flag is cleared before matching, so identification runs at most once per search,
            // even when no model matches.
            if (deviceForm is null && isSearchingNow)
            {
                isSearchingNow = false;
                foreach (Type type in _typelist)
                {
                    // The model type reported by the current device is checked against each
                    // candidate in turn.
                    Enums.PI002Type pi002Type = (PI002Device as Device).PI002Type;
                    if (PI002Models.IsModel(type, pi002Type))
                    {
                        // The generic device that identified the model lets the HID go first.
                        (PI002Device as Device).CommandRecieved -= CommandRecieved;
                        (PI002Device as Device).ErrorMessage -= ErrorMessage;
                        (PI002Device as Device).DeviceDisconnected -= DeviceDisconnected;
                        (PI002Device as Device).Close();
                        // The new model-specific instance replaces the generic one and must derive
                        // from Device for the casts that follow.
                        PI002Device = Activator.CreateInstance(Type.GetType(type.FullName));
                        (PI002Device as Device).CommandRecieved += CommandRecieved;
                        (PI002Device as Device).ErrorMessage += ErrorMessage;
                        (PI002Device as Device).DeviceDisconnected += DeviceDisconnected;
                        // Invoke blocks until the control is built and attached, so deviceForm is
                        // set before the log entry and the commands queued below.
                        this.Dispatcher.Invoke(() =>
                        {
                            // The control type name is derived from the model type: a type named
                            // PI002_X yields MainApp.Forms.PI002Devices.PI002_X_Form. That type
                            // must exist and implement IHidDevice, otherwise creation or the
                            // Device assignment throws.
                            deviceForm = Activator.CreateInstance(Assembly.GetExecutingAssembly().GetType(string.Concat("MainApp.Forms.PI002Devices.", type.Name, "_Form"))) as UserControl;
                            (deviceForm as IHidDevice).Device = PI002Device;
                            spDeviceForm.Children.Add(deviceForm);
                            DataContext = PI002Device;
                            UpdateLayout();
                        });
                        // Every model type needs a static ClassDeviceName field; GetValue(null)
                        // reads it without an instance.
                        Log.Add(Log.LOG_LEVEL_e.INFO, string.Format("Найдено устройство: {0}", type.GetField("ClassDeviceName").GetValue(null)));

                        (PI002Device as Device).FindDevice();
                        (PI002Device as Device).AddCommand(((PI002Device as Device)?.HID000_GetDeviceInfo()));
                        (PI002Device as Device).ReadAllParameters();
                        break;
                    }
                }
                // deviceForm is still null here only if no candidate type matched the reported
                // model.
                if (deviceForm is null)
                    Log.Add(Log.LOG_LEVEL_e.ERROR, string.Format("Устройство не поддерживается: {0}", Enums.GetDescription((PI002Device as Device).PI002Type)));
            }

            // Every reply is logged after the identification step, including the reply that
            // triggered it. The number is cast to the command enum to get its description.
            string message = Enums.GetDescription((Enums.PI002_Commands)num);
            if (state)
            {
                string log = string.Format("Обработана команда #{0} - {1}", num, message);
                Log.Add(Log.LOG_LEVEL_e.INFO, log);
            }
            else
            {
                // On failure, the current device's LastCommandError supplies the error
                // description.
                string pi002 = Enums.GetDescription((PI002Device as Device).LastCommandError);
                string log = string.Format("Ошибка обработки команды #{0} - {1}, Ошибка: {2}", num, message, pi002);
                Log.Add(Log.LOG_LEVEL_e.ERROR, log);
            }
        }

        /// <summary>
        /// Starts a fresh search by tearing down the current device and any model form, then
        /// probing with a new generic Device. The status text reports only whether FindDevice found
        /// hardware; the model is identified later, in CommandRecieved.
        /// </summary>
        private void FindConnect_Click(object sender, RoutedEventArgs e)
        {
            // Set before probing so that the reply to the queued device-info request triggers
            // identification.
            isSearchingNow = true;
            (PI002Device as Device).CommandRecieved -= CommandRecieved;
            (PI002Device as Device).ErrorMessage -= ErrorMessage;
            (PI002Device as Device).DeviceDisconnected -= DeviceDisconnected;
            (PI002Device as Device).Close();
            deviceForm = null;
            spDeviceForm.Children.Clear();
            PI002Device = new Device();
            DataContext = PI002Device;
            (PI002Device as Device).CommandRecieved += CommandRecieved;
            (PI002Device as Device).ErrorMessage += ErrorMessage;
            (PI002Device as Device).DeviceDisconnected += DeviceDisconnected;
            DataContext = PI002Device;
            if ((PI002Device as Device).FindDevice())
            {
                statusComPort.Text = ("Подключен");
                statusComPort.Style = statusComPort.FindResource("StatusOkForeground") as Style;
                (PI002Device as Device).AddCommand(((PI002Device as Device)?.HID000_GetDeviceInfo()));
                Log.Add(Log.LOG_LEVEL_e.INFO, "Найдено устройство ПИ-002");
            }
            else
            {
                Log.Add(Log.LOG_LEVEL_e.ERROR, "ПИ-002 не найден");
                statusComPort.Text = ("Не подключен");
                statusComPort.Style = statusComPort.FindResource("StatusErrorForeground") as Style;
            }
        }

        /// <summary>
        /// Acts only while a model form exists, so a disconnect during a search is ignored.
        /// deviceForm keeps its value until the next FindConnect_Click, so identification does not
        /// restart on its own.
        /// </summary>
        private void DeviceDisconnected()
        {
            if (deviceForm != null)
            {
                Dispatcher.Invoke(() =>
                {
                    spDeviceForm.Children.Clear();
                    statusComPort.Text = ("Не подключен");
                    statusComPort.Style = statusComPort.FindResource("StatusErrorForeground") as Style;
                });

                (PI002Device as Device).CommandRecieved -= CommandRecieved;
                (PI002Device as Device).ErrorMessage -= ErrorMessage;
                (PI002Device as Device).DeviceDisconnected -= DeviceDisconnected;
                (PI002Device as Device).Close();

            }
        }

        /// <summary>
        /// Disposes whichever device is current, generic or model-specific.
        /// </summary>
        public void Dispose()
        {
            (PI002Device as Device).Dispose();
        }

        /// <summary>
        /// The null-conditional calls skip the status request when there is no current device.
        /// </summary>
        private void BRefreshDeviceStatus_Click(object sender, RoutedEventArgs e)
        {
            (PI002Device as Device)?.AddCommand((PI002Device as Device)?.HID001_GetDeviceStatus());
        }
    }
}
