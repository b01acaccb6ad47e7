/*
 * A WPF user control that presents one Calibrator_IDS_QMK device object, binds its view to that
 * object, and exposes the object's Modbus controller and report server ID through IModbusDevice.
 * Button handlers pass commands to the same object. Factory reset and reboot ask for Yes/No
 * confirmation first. The factory tab is disabled and hidden when the control is built.
 */
using System.Windows;
using System.Windows.Controls;
using MainApp.ModbusDevices;
using Modbus;
using MainApp.Forms.ModbusDevices;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для Calibrator_IDS_QMK_Form.xaml
    /// </summary>
    public partial class Calibrator_IDS_QMK_Form : UserControl, IModbusDevice
    {
        /// <summary>
        /// Created with the form. Every property and handler delegates to this one instance, so the
        /// bindings and the Modbus commands share its state.
        /// </summary>
        Calibrator_IDS_QMK device = new Calibrator_IDS_QMK();
        public Calibrator_IDS_QMK_Form()
        {
            InitializeComponent();
            // XAML bindings resolve against the device object, so values shown on screen come from
            // its properties.
            DataContext = device;
            // Disabling and hiding the tab keeps its controls from taking input. With
            // Visibility.Hidden the tab still keeps its layout space.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Контроллер Modbus
        /// </summary>
        public BasicDevice ModbusDevice
        {
            get { return device.BasicDevice; }
            // The form keeps no copy of the controller, so the getter returns whatever the device
            // currently holds.
            set { device.BasicDevice=value; }
        }
        /// <summary>
        /// Идентификатор устройства
        /// </summary>
        public ReportServerID ReportServerID
        {
            get { return device.ReportServerID; }
            set { device.ReportServerID = value; }
        }
        /// <summary>
        /// Принудительное чтение всех регистров
        /// </summary>
        public void ReadAllRegs() 
        {
            device.ReadAllRegs();
        }

        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            // No is the default result, so pressing Enter dismisses the dialog without resetting.
            if (MessageBox.Show($"Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                device.ResetToFactoryDevice();
            }
        }

        private void bCalibWriteToFactory_Click(object sender, RoutedEventArgs e)
        {

        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show($"Вы уверены что хотите перезапустить устройство ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                device.RebootDevice();
            }
        }

        private void bReadDeviceStatus_Click(object sender, RoutedEventArgs e)
        {
            device.ReadDeviceStatus();
        }

        private void bReadAdcCurrent4mA_Click(object sender, RoutedEventArgs e)
        {

        }

        private void bReadAdcCurrent20mA_Click(object sender, RoutedEventArgs e)
        {

        }

        private void bSaveSettings_Click(object sender, RoutedEventArgs e)
        {
            device.SaveSettings();
        }

        private void bWriteSerialNumber_Click(object sender, RoutedEventArgs e)
        {

        }

        private void bFindIC_Click(object sender, RoutedEventArgs e)
        {
            device.FindIC();
        }

        private void bCalcAdcCalibration_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
