/*
 * Code-behind for a panel that drives a HART device. Button handlers call universal commands on
 * HartDevice, or device-specific commands after casting it through object to ZENDAVO_TT106H. Reset
 * actions are confirmed in a dialog first. Setting HartDevice enables cross-thread collection
 * synchronization on the Points of the first two Revise entries. Writing sensor 1 settings
 * validates three combo boxes and a parsed number, then passes the selection indices to
 * WriteSensorSettings, which sends one parameter-write command.
 */
using Hart.TableAttributes;
using Hart.UniversalCommands;
using MainApp.Converters;
using MainApp.HartDevices;
using MainApp.LEDControl;
using MainApp.MenuButton;
using Modbus.Devices;
using Modbus.IO;
using Modbus.Serial;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using KDS = Hart.CommonCommands.Enums.DeviceStatus;
using UDS = Hart.UniversalCommands.Enums.DeviceStatus;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для ZENDAVO_TT106M_Form.xaml
    /// </summary>
    public partial class ZENDAVO_TT106M_Form : UserControl, IHartDevice
    {
        /// <summary>
        /// Until the setter assigns a ZENDAVO_TT106H instance, every handler that casts HartDevice
        /// throws InvalidCastException.
        /// </summary>
        Hart.Device _hd = new Hart.Device();
        public Hart.Device HartDevice
        {
            get { return _hd; }
            set
            {
                _hd = value;
                // The setter expects an ZENDAVO_TT106H instance; the cast through object throws
                // InvalidCastException for any other device. Each sensor's Points collection gets
                // its own lock, so bound views can follow changes made off the UI thread.
                BindingOperations.EnableCollectionSynchronization(((ZENDAVO_TT106H)(object)HartDevice).Revise[0].Points, _lockReviseSensor1);
                BindingOperations.EnableCollectionSynchronization(((ZENDAVO_TT106H)(object)HartDevice).Revise[1].Points, _lockReviseSensor2);
            }
        }

        private object _lock = new object();
        /// <summary>
        /// One lock per Points collection, passed to EnableCollectionSynchronization. Code that
        /// changes a collection from another thread must hold the matching lock so bound views stay
        /// consistent.
        /// </summary>
        private object _lockReviseSensor1 = new object();
        private object _lockReviseSensor2 = new object();

        public ZENDAVO_TT106M_Form()
        {
            InitializeComponent();
            // The factory tab starts disabled and collapsed, so the user cannot reach it when the
            // form opens.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Collapsed;
        }

        #region [Events]
        /// <summary>
        /// Requests the current percentage, then the current with dynamic variables, then the
        /// primary sensor info, in that order.
        /// </summary>
        private void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
        {
            HartDevice.C002_ReadCurrentPercent();
            HartDevice.C003_ReadCurrent4Value();
            HartDevice.C014_ReadPVSensorInfo();
        }

        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            // No is the default button, so pressing Enter cancels instead of starting the
            // irreversible factory restore.
            if (MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                ((ZENDAVO_TT106H)(object)HartDevice).CS188_SaveRestoreFactory(false);
            }
        }

        private void BReadSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void BWriteSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void bCalibWriteToFactory_Click(object sender, RoutedEventArgs e)
        {
           
        }

        private void bCalibWriteUID_Click(object sender, RoutedEventArgs e)
        {
            
        }
        #endregion [Events]

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            object tc = e.OriginalSource;
            if (tc == null)
            { return; }
        }

        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
            HartDevice.C048_ReadAdditionalDeviceStatus();
        }

        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same No-default confirmation before the reset command is sent.
            if (MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                HartDevice.C042_DeviceReset();
            }
        }

        /// <summary>
        /// Reads the parameters of sensor index 0, then the R0 correction, then the primary sensor
        /// info.
        /// </summary>
        private void bReadSensor1Settings_Click(object sender, RoutedEventArgs e)
        {
            ((ZENDAVO_TT106H)(object)HartDevice).CS132_ReadSensorParams(0);
            ((ZENDAVO_TT106H)(object)HartDevice).CS134_ReadSetR0Correction();
            ((ZENDAVO_TT106H)(object)HartDevice).C014_ReadPVSensorInfo();
        }

        private void bReadSensor2Settings_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void bWriteSensor1Settings_Click(object sender, RoutedEventArgs e)
        {
            // Exceptions from GetFloat or from the write itself are shown to the user and logged,
            // instead of escaping the click handler.
            try
            {
                // Each combo box must have a selection. The first empty one is reported and
                // nothing is written.
                if (cbSensor1Type.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете правильный тип ЧЭ");
                    return;
                }
                else if (cbSensor1ConnectionSheme.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете правильный тип подключения ЧЭ");
                    return;
                }
                else if (cbSensor1CJType.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете правильный тип компенсации ХС");
                    return;
                }
                // The fixed CJ value is parsed whatever CJ type is chosen, so unparsable text
                // blocks the write for every CJ type.
                float cjValue = TextParser.GetFloat(tbSensor1CJFixedValue.Text);
                // Selection indices are sent as raw codes, so each combo box's item order must
                // match the device's code order.
                int sensorType = cbSensor1Type.SelectedIndex;
                int sensorConnection = cbSensor1ConnectionSheme.SelectedIndex;
                int sensorCJType = cbSensor1CJType.SelectedIndex;
                //Запись шаблонной функции., требуется для повторения кода для других сенсоров.
                WriteSensorSettings(0, sensorType, sensorConnection,
                sensorCJType, cjValue);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров сенсора 1");
            }
        }

        private void WriteSensorSettings(int sensorNum,
                                         int sensorType,
                                         int sensorConnection,
                                         int sensorCJType,
                                         float cjValue)
        {
            // Sensor types from 12 upward have their connection code forced to 0. For example,
            // type 12 with connection 2 is sent as type 12, connection 0, plus the CJ type and
            // value.
            if (sensorType >= 12)
            {
                sensorConnection = 0;
            }
            ((ZENDAVO_TT106H)(object)HartDevice).CS133_SetSensorParam(sensorType, sensorConnection, sensorCJType, cjValue);
        }
    }
}
