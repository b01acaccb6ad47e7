/*
 * A WPF user control that acts as the settings panel for a ZENDAVO_TT306H device. Each button
 * handler calls command methods on the object held in HartDevice, casting it to UniversalDevice,
 * CommonDevice or ZENDAVO_TT306H depending on which command set the method belongs to. Write
 * handlers first turn text boxes and list selections into values, then send them. Bad input is
 * shown in a message box, and most handlers also add a fixed log line. HartDevice must be assigned
 * through its setter before any handler runs, because that is where the first reads happen and
 * where the sensor and display collections are registered with WPF for cross-thread use under the
 * three lock fields. No read handler touches the controls itself; it only issues the device reads.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.IO.Ports;
using Hart.UniversalCommands;
using static Hart.UniversalCommands.Enums;
using Hart.CommonCommands;
using System.Net.Sockets;
using MainApp.HartDevices;
using Hart;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для ZENDAVO_TT306H_Form.xaml
    /// </summary>
    public partial class ZENDAVO_TT306H_Form : UserControl, IHartDevice
    {
        /// <summary>
        /// Holds the device that every handler talks to. It starts as a plain Device, so until the
        /// setter assigns a real one, a cast to the narrower device types would fail.
        /// </summary>
        private Device _hd = new Device();
        public Device HartDevice
        {
            get
            {
                return _hd;
            }
            // Assigning a device reads tag data, loop current, sensor info, range and variable
            // mapping, then registers the bound collections for cross-thread access. The value
            // must be usable as UniversalDevice, CommonDevice and ZENDAVO_TT306H, and its Revise must
            // hold at least two entries, or a cast or index throws here.
            set
            {

                // The field is stored before the reads so that each command goes to the new
                // device, and the registration casts below reach it through the getter.
                _hd = value;
                ((UniversalDevice)_hd).C013_ReadTDD();
                ((UniversalDevice)_hd).C012_ReadMessage();
                ((UniversalDevice)_hd).C020_ReadLongTag();
                ((UniversalDevice)_hd).C002_ReadCurrentPercent();
                ((UniversalDevice)_hd).C003_ReadCurrent4Value();
                ((UniversalDevice)_hd).C014_ReadPVSensorInfo();
                ((UniversalDevice)_hd).C015_ReadDeviceInfo();
                ((UniversalDevice)_hd).C016_ReadFinalAssemblyNum();
                ((CommonDevice)_hd).C050_ReadDynamicVariableAssignments();
                // Each collection is registered with its own lock object. This lets WPF bindings
                // read LcdParams and both sensors' revise point lists while other code changes
                // them on another thread.
                System.Windows.Data.BindingOperations.EnableCollectionSynchronization(((ZENDAVO_TT306H)HartDevice).LcdParams, _lock);
                System.Windows.Data.BindingOperations.EnableCollectionSynchronization(((ZENDAVO_TT306H)HartDevice).Revise[0].Points, _lockReviseSensor1);
                System.Windows.Data.BindingOperations.EnableCollectionSynchronization(((ZENDAVO_TT306H)HartDevice).Revise[1].Points, _lockReviseSensor2);
            }
        }

        /// <summary>
        /// The lock objects are handed to WPF when the collections are registered. No code in this
        /// control ever enters them itself.
        /// </summary>
        object _lock = new object();
        object _lockReviseSensor1 = new object();
        object _lockReviseSensor2 = new object();

        public ZENDAVO_TT306H_Form()
        {
            InitializeComponent();

            // Items are added in order 0 to 63, so an item's index equals its polling address.
            // BSetPollingAddr_Click relies on this when it sends SelectedIndex straight to the
            // device as the address byte.
            for (int i = 0; i < 64; i++)
            {
                var item = new ComboBoxItem();
                item.Content = i.ToString();
                item.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                cbPollingAddr.Items.Add(item);
            }

            // The factory tab is hidden and disabled as soon as the control is built, and no code
            // in this control turns it back on.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = System.Windows.Visibility.Collapsed;

            // The drift handlers send SelectedIndex as the device code, which is the enum value.
            foreach (DriftMode mode in Enum.GetValues(typeof(DriftMode)))
                cbDriftMode.Items.Add(mode.GetDescription());
            // The alarm-rule list is filled in enum order as well, so bWriteDriftSettings_Click
            // can send its SelectedIndex as the rule code.
            foreach (DriftAlarmRule rule in Enum.GetValues(typeof(DriftAlarmRule)))
                cbDriftAlarmRule.Items.Add(rule.GetDescription());
            foreach (DriftStatus status in Enum.GetValues(typeof(DriftStatus)))
                cbDriftStatus.Items.Add(status.GetDescription());
        }

        /// <summary>
        /// Reads tag, descriptor and date, then the long tag, then the message, so the
        /// identification fields can be refreshed on demand after startup.
        /// </summary>
        private void ReadTTD_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C013_ReadTDD();
            ((UniversalDevice)HartDevice).C020_ReadLongTag();
            ((UniversalDevice)HartDevice).C012_ReadMessage();
        }

        /// <summary>
        /// A date has to be chosen. With none, the user is asked for one and no command is sent.
        /// </summary>
        private void WriteTTD_Click(object sender, RoutedEventArgs e)
        {
            if (dpDate.SelectedDate == null)
            {
                MessageBox.Show("Выберете дату", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }
            ((UniversalDevice)HartDevice).C018_WriteTDD(tbTag.Text, tbDescription.Text, dpDate.SelectedDate.Value);
            ((UniversalDevice)HartDevice).C017_WriteMessage(tbMessage.Text);
            ((UniversalDevice)HartDevice).C022_WriteLongTag(tbLongTag.Text);
        }

        private void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C002_ReadCurrentPercent();
            ((UniversalDevice)HartDevice).C003_ReadCurrent4Value();
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// Reads the range and damping data through C015, the sensor data through C014, and the
        /// current-reversal flag through the device-specific CS139.
        /// </summary>
        private void BReadMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo();
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
            ((ZENDAVO_TT306H)HartDevice).CS139_ReadCurretReversal();
        }

        /// <summary>
        /// All three numbers and the units are read before anything is written, so bad text or a
        /// missing unit selection sends nothing. The two reads at the end refresh the shown values.
        /// </summary>
        private void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            // The catch handles parse errors and the missing-selection cases. It also handles any
            // exception raised by the device writes, in which case the writes sent before the
            // failure have already been applied.
            try
            {
                float PVLowerValue = Converters.TextParser.GetFloat(tbPVLowerValue.Text);
                float PVUpperValue = Converters.TextParser.GetFloat(tbPVUpperValue.Text);
                float PVDempferValue = Converters.TextParser.GetFloat(tbPVDempferValue.Text);
                // With no unit chosen, SelectedValue is null, so ToString throws and nothing is
                // sent. The selected text must match the description of a UnitsCodes value.
                var unit = Enums.GetValueFromDescription<UnitsCodes>(cbPVUnits.SelectedValue.ToString());

                ((ZENDAVO_TT306H)HartDevice).CS140_SetCurrentReversal((bool)cbIsCurrentReversal.IsChecked);
                ((CommonDevice)HartDevice).C034_WritePVDempferValue(PVDempferValue);
                ((CommonDevice)HartDevice).C035_WritePVRangeValue(PVLowerValue, PVUpperValue);
                ((CommonDevice)HartDevice).C044_WritePVUnits(unit);

                ((UniversalDevice)HartDevice).C015_ReadDeviceInfo();
                ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                // Only the fixed text is logged. The exception message goes to the message box
                // alone.
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
            }
        }

        /// <summary>
        /// No value is taken from the form: the command asks the device to set the lower range
        /// point itself.
        /// </summary>
        private void BSetCurrentAsMinimum_Click(object sender, RoutedEventArgs e)
        {
            ((CommonDevice)HartDevice).C037_SetPVLowerRange();
        }

        private void BSetCurrentAsMaximum_Click(object sender, RoutedEventArgs e)
        {
            ((CommonDevice)HartDevice).C036_SetPVUpperRange();
        }

        /// <summary>
        /// Passing zero to the HART fixed-current command takes the loop output out of
        /// fixed-current mode.
        /// </summary>
        private void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
        {
            ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(0);
        }

        private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
        {
            // The preset is read from the Tag set on the clicked button. A null Tag converts to 0,
            // and text that is not a number throws out of the handler, because there is no catch
            // here.
            byte voltageMode = Convert.ToByte((((Button)sender).Tag));

            // Tag codes map to loop currents in milliamps: 0 leaves fixed mode, 5 gives 4, 6 gives
            // 8, 7 gives 12, 8 gives 16 and 9 gives 20. For example, a button tagged "7" sends 12.
            // Codes 1 to 4 and any code above 9 match no case, so nothing is sent.
            switch (voltageMode)
            {
                case 0:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(0);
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
            try
            {
                // The typed current is sent as is, with no range check in this control. Because
                // the command treats zero as leaving fixed mode, entering 0 works like the disable
                // button.
                float source = Converters.TextParser.GetFloat(tbSettedSource.Text);
                ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(source);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
            }
        }
        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            // No is the default button, so pressing Enter in the dialog cancels. Only a Yes answer
            // sends CS188_SaveRestoreFactory(false). What the false argument selects is decided
            // inside that method.
            if (MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                ((ZENDAVO_TT306H)HartDevice).CS188_SaveRestoreFactory(false);
            }
        }

        private void BSetPollingAddr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Because the list holds 0 to 63 in order, the index is already the address and
                // always fits in a byte. With nothing selected, the thrown message names the
                // field, and the catch then shows it.
                if (cbPollingAddr.SelectedIndex != -1)
                    ((UniversalDevice)HartDevice).C006_WritePollingAdr((byte)cbPollingAddr.SelectedIndex);
                else
                    throw new Exception("Номер канала");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных номера канала устройства");
            }
        }

        private void BSetAssemblyNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Convert.ToUInt32 rejects text that is negative, not a number, or above the uint
                // range, before the size check is reached.
                UInt32 assemblyNumber = Convert.ToUInt32(tbAssemblyNum.Text);

                // The assembly number must fit in 24 bits. For example, 16777215 is sent, while
                // 16777216 is refused with a message. Any value that passes this check also fits
                // in the int cast below.
                if (assemblyNumber >= Math.Pow(2, 24))
                {
                    throw new Exception("Введенное число больше 16777215 (2^24-1)");
                }

                ((UniversalDevice)HartDevice).C019_WriteAssemblyNum((int)assemblyNumber);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
            }
        }

        private void BCalibrationADCCalc_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadCalibrationADC_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BReadSensorSettings_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BWriteSensorSettings_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Reads the alarm level, then the alarm current values, then the saturation limits, which
        /// are the same three settings that BWriteLoopAlarmLevel_Click writes.
        /// </summary>
        private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            ((ZENDAVO_TT306H)HartDevice).CS217_ReadCurrentLevelError();
            ((ZENDAVO_TT306H)HartDevice).CS219_ReadCurrentErrorValues();
            ((ZENDAVO_TT306H)HartDevice).CS213_ReadCurrentLevelSaturation();
        }

        private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All four currents and the level are parsed before any command is sent, so one
                // bad field blocks the whole write.
                float lowCurrentErrorValue = Converters.TextParser.GetFloat(tbAlarmCurrentLowValue.Text);
                float highCurrentErrorValue = Converters.TextParser.GetFloat(tbAlarmCurrentHighValue.Text);
                float lowCurrentSaturationValue = Converters.TextParser.GetFloat(tbSaturaionCurrentLowValue.Text);
                float highCurrentSaturationValue = Converters.TextParser.GetFloat(tbSaturationCurrentHighValue.Text);
                // As with the units list, no selection gives a null SelectedValue, which throws
                // inside the try block. The selected text must be the description of an AlarmLevel
                // value.
                var level = Enums.GetValueFromDescription<AlarmLevel>(cbLoopAlarmLevel.SelectedValue.ToString());


                ((ZENDAVO_TT306H)HartDevice).CS218_SetCurrentErrorLevel(level);
                ((ZENDAVO_TT306H)HartDevice).CS220_SetCurrentErrorValues(lowCurrentErrorValue, highCurrentErrorValue);
                ((ZENDAVO_TT306H)HartDevice).CS214_SetCurrentSaturationValues(lowCurrentSaturationValue, highCurrentSaturationValue);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных уровня значения тока при ошибке");
            }
        }

        private void bCalibWriteToFactory_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bCalibReadCurrent4Value_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C003_ReadCurrent4Value();
        }

        private void bCalibWriteUID_Click(object sender, RoutedEventArgs e)
        {

        }

        private void bResetAdjust_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ReadRawPV(int sensorNum)
        {
        }

        private void AdjustPV(int sensorNum, bool IsZeroAdjust, float raw, float etalon)
        {
        }

        private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bAdjustZero_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
        {
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var eh = e.OriginalSource;
            var tt = tabControlGeneral;
        }

        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C048_ReadAdditionalDeviceStatus();
        }

        private void bWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {

        }

        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            // No is the default answer. Only Yes sends the restart command.
            if (MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                ((CommonDevice)HartDevice).C042_DeviceReset();
            }
        }

        private void bSetPvSimulation_Click(object sender, RoutedEventArgs e)
        {

        }

        private void bDisablePvSimulation_Click(object sender, RoutedEventArgs e)
        {

        }

        private void bReadDisplayInversionSettings_Click(object sender, RoutedEventArgs e)
        {
            ((ZENDAVO_TT306H)HartDevice).CS231_ReadDisplayInversion();
        }

        private void bWriteDisplayInversionSettings_Click(object sender, RoutedEventArgs e)
        {
            // Index 1 means inverted. Any other index, including -1 when nothing is chosen, sends
            // false, so an empty selection switches inversion off instead of being refused.
            bool inversion = cbDisplayInversion.SelectedIndex == 1 ? true : false;
            ((ZENDAVO_TT306H)HartDevice).CS232_WriteDisplayInversion(inversion);
        }

        private void bReadVariableMapping_Click(object sender, RoutedEventArgs e)
        {
            ((CommonDevice)HartDevice).C050_ReadDynamicVariableAssignments();
        }

        /// <summary>
        /// The write goes ahead only when all four are chosen, so no slot is sent unset.
        /// </summary>
        private void bWriteVariableMapping_Click(object sender, RoutedEventArgs e)
        {
            int pvIndex = cbPVMapping.SelectedIndex;
            int svIndex = cbSVMapping.SelectedIndex;
            int tvIndex = cbTVMapping.SelectedIndex;
            int qvIndex = cbQVMapping.SelectedIndex;


            if ((pvIndex != -1) && (svIndex != -1) && (tvIndex != -1) && (qvIndex != -1))
            {
                ((CommonDevice)HartDevice).C051_WriteDynamicVariableAssignments(pvIndex, svIndex, tvIndex, qvIndex);
            }
            else
            {
                MessageBox.Show("Выберете соответствие переменной", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных соответствия переменной");
            }
        }

        /// <summary>
        /// Sensors are numbered from zero in these calls: 0 is sensor 1 and 1 is sensor 2, which
        /// matches the Revise[0] and Revise[1] entries.
        /// </summary>
        private void bReadSensor1Settings_Click(object sender, RoutedEventArgs e)
        {
            ((ZENDAVO_TT306H)HartDevice).CS132_ReadSensorParams(0);
        }

        private void bReadSensor2Settings_Click(object sender, RoutedEventArgs e)
        {
            ((ZENDAVO_TT306H)HartDevice).CS132_ReadSensorParams(1);
        }

        private void bWriteSensor1Settings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each of the three lists must have a selection. The first empty one stops the
                // handler with a short message, and nothing is sent.
                if (cbSensor1Type.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете правильный тип ЧЭ");
                    return;
                }

                if (cbSensor1ConnectionSheme.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете правильный тип подключения ЧЭ");
                    return;
                }


                if (cbSensor1CJType.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете правильный тип компенсации ХС");
                    return;
                }


                // The fixed cold-junction value is parsed even when the chosen compensation type
                // is not the fixed one. Text that cannot be parsed therefore blocks the write,
                // even though WriteSensorSettings would not send the value.
                float cjValue = Converters.TextParser.GetFloat(tbSensor1CJFixedValue.Text);

                int type = cbSensor1Type.SelectedIndex;
                int connection = cbSensor1ConnectionSheme.SelectedIndex;
                int cjtype = cbSensor1CJType.SelectedIndex;
                // Sensor index 0 sends the settings for sensor 1. The three list indices are
                // passed on as the device codes.
                WriteSensorSettings(0, type, connection, cjtype, cjValue);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров сенсора 1");
            }

        }

        private void bWriteSensor2Settings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same checks as for sensor 1, applied to the second sensor's lists. The settings
                // are then written with sensor index 1.
                if (cbSensor2Type.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете правильный тип ЧЭ");
                    return;
                }

                if (cbSensor2ConnectionSheme.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете правильный тип подключения ЧЭ");
                    return;
                }


                if (cbSensor2CJType.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете правильный тип компенсации ХС");
                    return;
                }


                float cjValue = Converters.TextParser.GetFloat(tbSensor2CJFixedValue.Text);

                int type = cbSensor2Type.SelectedIndex;
                int connection = cbSensor2ConnectionSheme.SelectedIndex;
                int cjtype = cbSensor2CJType.SelectedIndex;
                WriteSensorSettings(1, type, connection, cjtype, cjValue);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров сенсора 2");
            }

        }

        /// <summary>
        /// Shared by both sensor write buttons. It sends the type together with the connection,
        /// then the cold-junction type, then the fixed cold-junction value, but the last only when
        /// that type is used.
        /// </summary>
        private void WriteSensorSettings(int sensorNum, int sensorType, int sensorConnection, int sensorCJType, float cjValue)
        {
            // Any type index of 14 or more always sends connection 0. For example, type 14 with
            // connection 2 selected is written as type 14, connection 0.
            if (sensorType >= 14)
                sensorConnection = 0;

            ((ZENDAVO_TT306H)HartDevice).CS133_SetSensorType(sensorNum, sensorType, sensorConnection);
            ((ZENDAVO_TT306H)HartDevice).CS134_SetCJType(sensorNum, sensorCJType);

            // Only compensation type 2 sends the fixed value. For example, with type 1 chosen, the
            // parsed value is dropped.
            if (sensorCJType == 2)
            {
                ((ZENDAVO_TT306H)HartDevice).CS131_SetCJFixedValue(sensorNum, cjValue);
            }
        }

        private void bWriteSensor1R0Correction_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float value = Converters.TextParser.GetFloat(tbSensor1R0Correction.Text);
                WriteR0Correction(0, value);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи коррекции R0 сенсора 1");
            }
        }

        private void bWriteSensor2R0Correction_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float value = Converters.TextParser.GetFloat(tbSensor2R0Correction.Text);
                WriteR0Correction(1, value);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи коррекции R0 сенсора 2");
            }
        }

        private void WriteR0Correction(int sensorNum, float value)
        {
            // The allowed range is 0.9 to 1.1 inclusive. For example, 1.05 is sent, while 1.2
            // brings up the range message and nothing is sent.
            if ((value < 0.9f) || (value > 1.1f))
            {
                MessageBox.Show("Значение должно быть в диапазоне от 0.9 до 1.1", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }

            ((ZENDAVO_TT306H)HartDevice).CS135_SetR0Correction(sensorNum, value);
        }

        private void bReadHotBack_Click(object sender, RoutedEventArgs e)
        {
            ((ZENDAVO_TT306H)HartDevice).CS185_ReadHotBack();
        }

        private void bWriteHotBack_Click(object sender, RoutedEventArgs e)
        {
            // Same rule as the display inversion: index 1 sends true, and every other index,
            // including none, sends false.
            bool hotBack = cbHotBack.SelectedIndex == 1 ? true : false;
            ((ZENDAVO_TT306H)HartDevice).CS186_SetHotBack(hotBack);
        }

        /// <summary>
        /// Reads the drift mode, the alarm rule and the set point. The separate status read is done
        /// by bReadDriftStatus_Click.
        /// </summary>
        private void bReadDriftSettings_Click(object sender, RoutedEventArgs e)
        {
            ((ZENDAVO_TT306H)HartDevice).CS146_ReadDriftMode();
            ((ZENDAVO_TT306H)HartDevice).CS148_ReadDriftAlarmRule();
            ((ZENDAVO_TT306H)HartDevice).CS150_ReadDriftSetPoint();
        }

        private void bWriteDriftSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbDriftMode.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете правильный режим дрейфа");
                    return;
                }

                if (cbDriftAlarmRule.SelectedIndex == -1)
                {
                    MessageBox.Show("Выберете правильный режим аварийного правила");
                    return;
                }


                // The set point is parsed only after both lists have been checked. Then the mode,
                // the rule and the set point are written in that order.
                float driftSetPoint = Converters.TextParser.GetFloat(tbDriftSetPoint.Text);

                ((ZENDAVO_TT306H)HartDevice).CS147_SetDriftMode(cbDriftMode.SelectedIndex);
                ((ZENDAVO_TT306H)HartDevice).CS149_SetDriftAlarmRule(cbDriftAlarmRule.SelectedIndex);
                ((ZENDAVO_TT306H)HartDevice).CS151_SetDriftSetPoint(driftSetPoint);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи температурного дрейфа");
            }
        }

        private void bReadDriftStatus_Click(object sender, RoutedEventArgs e)
        {
            ((ZENDAVO_TT306H)HartDevice).CS152_ReadDriftDiagnostic();
        }

        /// <summary>
        /// Reads the shared show time once, then the parameters of screens 0 to 3 in turn.
        /// </summary>
        private void bReadLcdParams_Click(object sender, RoutedEventArgs e)
        {
            ((ZENDAVO_TT306H)HartDevice).CS227_ReadDisplayShowTime();
            ((ZENDAVO_TT306H)HartDevice).CS229_ReadDisplayScreenParams(0);
            ((ZENDAVO_TT306H)HartDevice).CS229_ReadDisplayScreenParams(1);
            ((ZENDAVO_TT306H)HartDevice).CS229_ReadDisplayScreenParams(2);
            ((ZENDAVO_TT306H)HartDevice).CS229_ReadDisplayScreenParams(3);
            // Forces a layout pass on the screen tabs after the reads.
            tabLCDScreen.UpdateLayout();
        }

        private void bWriteLcdParam_Click(object sender, RoutedEventArgs e)
        {
            // The selected tab index picks the LcdParams entry. The values are taken from that
            // collection entry, not read from the controls directly.
            var screenNum = tabLCDScreen.SelectedIndex;
            var showTime = ((ZENDAVO_TT306H)HartDevice).LcdParams[screenNum].ShowTime;
            var source = ((ZENDAVO_TT306H)HartDevice).LcdParams[screenNum].Source;
            var decimalPlace = ((ZENDAVO_TT306H)HartDevice).LcdParams[screenNum].DecimalPlace;

            ((ZENDAVO_TT306H)HartDevice).CS228_SetDisplayShowTime(showTime);
            ((ZENDAVO_TT306H)HartDevice).CS230_SetDisplayScreenParams(screenNum, source, decimalPlace);
        }

        /// <summary>
        /// Switching the sensor rebinds both the point-count control and the point grid to that
        /// sensor's Revise entry.
        /// </summary>
        private void cbReviseSensorType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var sensorNum = cbReviseSensorType.SelectedIndex;

            if (sensorNum == -1)
            {
                MessageBox.Show("Выберите сенсор для линеаризации", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }

            // The null checks let the handler run even when these elements have not been created
            // yet, for example if the selection changes while the XAML is still loading.
            if (nudRevisePointCount != null)
            {
                nudRevisePointCount.DataContext = ((ZENDAVO_TT306H)HartDevice).Revise[sensorNum];
                nudRevisePointCount.UpdateLayout();
            }

            if (dgRevisePoints != null)
            {
                dgRevisePoints.DataContext = ((ZENDAVO_TT306H)HartDevice).Revise[sensorNum];
                dgRevisePoints.UpdateLayout();
            }
        }

        /// <summary>
        /// Calling CS234 with only a sensor number reads that sensor's point count. The write
        /// handler uses the two-argument form to set it.
        /// </summary>
        private void bReadRevise_Click(object sender, RoutedEventArgs e)
        {
            if (cbReviseSensorType.SelectedIndex == -1)
            {
                MessageBox.Show("Выберите сенсор для линеаризации", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }

            ((ZENDAVO_TT306H)HartDevice).CS234_ReadSetReviseCount(cbReviseSensorType.SelectedIndex);
        }

        private void bWriteRevisePoints_Click(object sender, RoutedEventArgs e)
        {
            var sensorNum = cbReviseSensorType.SelectedIndex;

            if (sensorNum == -1)
            {
                MessageBox.Show("Выберите сенсор для линеаризации", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }


            // The points are written in sorted order, each under its position in the sorted list.
            // The Y value is passed before X.
            var pointsList = ((ZENDAVO_TT306H)HartDevice).Revise[sensorNum].GetSorted();

            for (int i = 0; i < pointsList.Count; i++)
            {
                ((ZENDAVO_TT306H)HartDevice).CS235_ReadSetRevisePoint(sensorNum, i, pointsList[i].Y, pointsList[i].X);
            }

            ((ZENDAVO_TT306H)HartDevice).CS234_ReadSetReviseCount(sensorNum, ((ZENDAVO_TT306H)HartDevice).Revise[sensorNum].Count);

        }

        private void bResetDefaultRevisePoints_Click(object sender, RoutedEventArgs e)
        {
            var sensorNum = cbReviseSensorType.SelectedIndex;

            if (sensorNum == -1)
            {
                MessageBox.Show("Выберите сенсор для линеаризации", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }

            // The chained assignment sets the sensor's Count to 16 and keeps 16 as the loop bound.
            // Points must already hold at least 16 entries.
            var count = ((ZENDAVO_TT306H)HartDevice).Revise[sensorNum].Count = 16;
            // Only the X values are reset, from -200 up to 850. The Y values are left as they are,
            // and nothing reaches the device until the points are written.
            var xValues = new float[16] { -200, -150, -100, -50, 0, 50, 100, 150, 200, 300, 400, 500, 600, 700, 800, 850 };
            for (int i = 0; i < count; i++)
            {
                ((ZENDAVO_TT306H)HartDevice).Revise[sensorNum].Points[i].X = xValues[i];
            }
        }

        private void bSetPointIdentification_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bReadPVSerial_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }

        private void bWritePVSerial_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // int.Parse uses the current culture and throws on empty text, non-integer text or
                // overflow. The catch then shows the error, and no serial number is sent.
                int num = int.Parse(tbPVSerial.Text);
                ((CommonDevice)HartDevice).C049_WritePrimaryVariableTransducerSerialNumber(num);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи серийного номера PV");
            }
        }

        private void bSetDefaultTDD_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
