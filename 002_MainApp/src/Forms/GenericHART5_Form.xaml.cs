/*
 * Code-behind for a WPF panel that drives a single HART field device through the commands of the
 * Hart library. Assigning HartDevice stores the device and immediately polls it, and each button
 * handler then casts that same stored object to UniversalDevice, CommonDevice or SpecialDevice to
 * send one or more numbered commands. Write handlers parse and check their inputs inside a try
 * block, so bad input shows a message box and an error log entry. Read handlers have no try block,
 * so any exception they raise is not caught here.
 */
using System;
using Hart;
using System.Windows.Controls;
using System.Windows;
using MainApp.Converters;
using Hart.UniversalCommands;
using Hart.CommonCommands;
using Hart.SpecialCommands;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для GenericHART5_Form.xaml
    /// </summary>
    public partial class GenericHART5_Form : UserControl, IHartDevice
    {
        /// <summary>
        /// Holds the device every handler talks to; the HartDevice setter replaces it.
        /// </summary>
        Device _hd = new Device();
        public Device HartDevice
        {
            get => _hd;
            set
            {
                // The field is stored before the reads so the commands go to the new device, and
                // the device is polled in the order 15, 1, 2, 13, 14. The object must cast to
                // UniversalDevice, or the first cast throws out of the setter.
                _hd = value;
                ((UniversalDevice)_hd).C015_ReadDeviceInfo();
                ((UniversalDevice)_hd).C001_ReadPrimaryVariable();
                ((UniversalDevice)_hd).C002_ReadCurrentPercent();
                ((UniversalDevice)_hd).C013_ReadTDD();
                ((UniversalDevice)_hd).C014_ReadPVSensorInfo();
            }
        }
        public GenericHART5_Form()
        {
            InitializeComponent();
            int i;
            ComboBoxItem item;
            // Items are added in order 0 to 15, so an item's SelectedIndex equals its polling
            // address, which BSetPollingAddr_Click relies on.
            for (i = 0; i < 16; i++)
            {
                item = new ComboBoxItem();
                item.Content = i.ToString();
                item.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                cbPollingAddr.Items.Add(item);
            }
        }

        /// <summary>
        /// Reads the tag, descriptor and date (command 13), then the message (command 12).
        /// </summary>
        private void ReadTTD_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C013_ReadTDD();
            ((UniversalDevice)HartDevice).C012_ReadMessage();
        }

        /// <summary>
        /// SelectedDate.Value throws if no date is picked, and the catch shows the error. The TDD
        /// write runs before the message write, so the message is never written when the TDD
        /// write fails.
        /// </summary>
        private void WriteTTD_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ((UniversalDevice)HartDevice).C018_WriteTDD(tbTag.Text, tbDescription.Text, dpDate.SelectedDate.Value);
                ((UniversalDevice)HartDevice).C017_WriteMessage(tbMessage.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи тега, описания и даты");
            }
        }

        /// <summary>
        /// Refreshes the measured value, percent of range and sensor information in that order.
        /// </summary>
        private void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C001_ReadPrimaryVariable();
            ((UniversalDevice)HartDevice).C002_ReadCurrentPercent();
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// Refreshes the primary value, sensor information and device information used by the
        /// measurement settings view.
        /// </summary>
        private void BReadMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C001_ReadPrimaryVariable();
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo();
        }

        private void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            float lValue;
            float uValue;
            try
            {
                // Both limits are parsed before anything is sent, so a bad upper value means the
                // lower value is not written either.
                lValue = TextParser.GetFloat(tbPVLowerValue.Text);
                uValue = TextParser.GetFloat(tbPVUpperValue.Text);
                ((CommonDevice)HartDevice).C035_WritePVRangeValue(lValue, uValue);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
            }
        }

        private void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
        {
            ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(0);
        }

        private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag picks the action. Convert.ToByte turns a null Tag into 0, and a Tag
            // above 255 or non-numeric text throws here, outside any try block. Tags 5 to 9 map to
            // (Tag − 4) × 4, so Tag 7 sends 12 and Tag 9 sends 20.
            switch (Convert.ToByte(((Button)sender).Tag))
            {
                case 0:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(0);
                    break;
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    break;
                case 4:
                    break;
                case 5:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(4);
                    break;
                case 6:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(8);
                    break;
                case 7:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(12);
                    break;
                case 8:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(16);
                    break;
                case 9:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(20);
                    break;
            }

        }

        private void BSetSettedSource_Click(object sender, RoutedEventArgs e)
        {
            float value;
            try
            {
                // The typed value is passed to command 40 without any range check here.
                value = TextParser.GetFloat(tbSettedSource.Text);
                ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(value);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
            }
        }

        private void BSetPollingAddr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SelectedIndex is −1 when nothing is picked; the throw sends control to the
                // catch, which shows "Номер канала" as the error text.
                if (cbPollingAddr.SelectedIndex != -1)
                {
                    ((UniversalDevice)HartDevice).C006_WritePollingAdr((byte)cbPollingAddr.SelectedIndex);
                }
                else
                {
                    throw new Exception("Номер канала");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных номера канала устройства");
            }
        }

        private void BSetAssemblyNumber_Click(object sender, RoutedEventArgs e)
        {
            UInt32 value;
            try
            {
                // Convert.ToUInt32 throws on negative, non-numeric or too-large text, and the
                // catch reports it.
                value = Convert.ToUInt32(tbAssemblyNum.Text);
                // 0x1000000 is 16777216, so at most 24 bits are allowed (0 to 16777215). Because
                // of this check, the cast to int below cannot overflow.
                if (value < 0x1000000)
                {
                    ((UniversalDevice)HartDevice).C019_WriteAssemblyNum((int)value);
                }
                else
                {
                    throw new Exception("Введенное число больше 16777215 (2^24-1)");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
            }
        }

        /// <summary>
        /// Sends command 15 first, then command 207 through the SpecialDevice cast.
        /// </summary>
        private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo();
            ((SpecialDevice)HartDevice).C207_ReadLoopErrorHighValue();
        }

        /// <summary>
        /// The high alarm current is written first and the alarm code second. If the combo has no
        /// selection, SelectedValue is null, and the resulting exception comes before the C208 write
        /// is sent.
        /// </summary>
        private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            float value;
            try
            {
                // Both inputs are converted before either write, so a bad current value or a
                // missing alarm choice stops both commands.
                value = TextParser.GetFloat(tbAlarmCurrentHighValue.Text);
                // Turns the combo box's displayed description back into an AlarmLevel value.
                var alarmLevel = Enums.GetValueFromDescription<Enums.AlarmLevel>(cbLoopAlarmLevel.SelectedValue.ToString());
                ((SpecialDevice)HartDevice).C208_WriteLoopErrorHighValue(value);
                ((CommonDevice)HartDevice).C100_WritePVAlarmCode(alarmLevel);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных уровня значения тока при высокой ошибке");
            }
        }

        private void bCalibReadCurrent4Value_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C003_ReadCurrent4Value();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Sends command 48 to read additional device status.
        /// </summary>
        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C048_ReadAdditionalDeviceStatus();
        }

        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            // The dialog defaults to No, so the reset command is sent only after an explicit Yes.
            if (MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                ((CommonDevice)HartDevice).C042_DeviceReset();
            }
        }
    }
}
