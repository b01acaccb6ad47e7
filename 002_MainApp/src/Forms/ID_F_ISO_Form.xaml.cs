/*
 * Wraps one Hart.Device and turns each button on the panel into one or more numbered device
 * commands, sent by casting that single object to SpecialDevice, UniversalDevice or CommonDevice.
 * Assigning HartDevice is the setup step: it points the internal-parameter grid at the device,
 * registers the device's collections for cross-thread access, and runs a first batch of reads.
 * Every handler goes through the HartDevice property, so a device must be assigned before any
 * button is clicked. Write handlers parse and check all input first, then send. Parse or check
 * failures land in a catch block that shows the exception text and adds a fixed line to Log.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Hart;
using Hart.UniversalCommands;
using Hart.SpecialCommands;
using Hart.CommonCommands;
using MainApp.Converters;
using Xceed.Wpf.Toolkit;
using System.Globalization;

using System.ComponentModel;
using System.Xml.Serialization;
using System.Windows.Resources;
using MessageBox = System.Windows.MessageBox;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для ID_F_ISO_Form.xaml
    /// </summary>
    public partial class ID_F_ISO_Form : UserControl, IHartDevice
    {
        #region Fields
        // устройство
        private Hart.Device _hd = new Hart.Device();
        /// <summary>
        /// The setter is the only place where grid bindings and collection locks are set up.
        /// Reassigning the device repeats all of it against the new object. Any assigned device
        /// must also be a SpecialDevice, or the first cast throws InvalidCastException before
        /// anything is read.
        /// </summary>
        public Hart.Device HartDevice
        {
            get { return _hd; }
            set
            {
                // Stored before anything else because every following line reaches the device
                // through the HartDevice getter, which returns this field.
                _hd = value;

                // The grid's ItemsSource is {Binding Data}, so this DataContext makes the grid
                // list InternalParams.Data.
                dgInternalParams.DataContext = ((SpecialDevice)HartDevice).InternalParams;

                // Registers a lock object so WPF collection views can read this collection while
                // another thread changes it. The changing code has to lock on the same object for
                // this to hold.
                System.Windows.Data.BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).InternalParams.Data, _lock);
                // Only the calibrationADC entries at indexes 0, 4, 5 and 6 are registered, each
                // with its own lock. The array must have at least seven entries, or index 6 throws
                // IndexOutOfRangeException inside the setter.
                System.Windows.Data.BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[0].CalibrationAdcData, _lockNothing);
                System.Windows.Data.BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[4].CalibrationAdcData, _lockPressure);
                System.Windows.Data.BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[5].CalibrationAdcData, _lockCorrection);
                System.Windows.Data.BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[6].CalibrationAdcData, _lockPressureSv);
                // The temperature-compensation collection gets its own lock, separate from the ADC
                // tables above.
                System.Windows.Data.BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).CalibrationTemperature, _lockTemperatureCompensation);

                // чтение общей информации об устройстве
                ((SpecialDevice)_hd).C210_ReadDeviceAdditionalInfo();
                ((UniversalDevice)_hd).C015_ReadDeviceInfo();
                ((UniversalDevice)_hd).C013_ReadTDD();
                ((UniversalDevice)_hd).C001_ReadPrimaryVariable();
                ((UniversalDevice)_hd).C002_ReadCurrentPercent();
                ((UniversalDevice)_hd).C009_ReadDeviceVariablesWStatus(new Byte[] { 4, 5, 6 });

                // чтение данных датчика
                ((SpecialDevice)_hd).C214_ReadSensorSettings();
                ((SpecialDevice)_hd).C236_ReadSvSensorSettings();
                ((UniversalDevice)_hd).C014_ReadPVSensorInfo();
                ((SpecialDevice)_hd).C201_ReadSqrtParams();
                ((SpecialDevice)_hd).C232_ReadScalingParams();
                ((SpecialDevice)_hd).C234_ReadDensityCorrection();
            }
        }

        //только для работы механизма синхронизации, ради рандомного значения, дабы остальные могли считывать
        object _lock = new object();

        /// <summary>
        /// These objects hold no data; only their identity matters. A separate object per
        /// collection means a thread filling one table does not block readers of another.
        /// </summary>
        object _lockNothing = new object();
        object _lockPressure = new object();
        object _lockCorrection = new object();
        object _lockPressureSv = new object();
        object _lockTemperatureCompensation = new object();
        #endregion


        #region Working with widgets

        // конструктор окна
        public ID_F_ISO_Form()
        {
            // Must run first: the named combo boxes filled below are created here, and would be
            // null before this call.
            InitializeComponent();

            // Fills addresses 0 to 63 in order, so an item's index equals the address it shows.
            // BSetPollingAddr_Click relies on this, because it sends SelectedIndex rather than the
            // item text.
            for (int i = 0; i < 64; i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = i.ToString();
                cbi.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                cbPollingAddr.Items.Add(cbi);
            }

            // Builds 51 items from 0.0 to 10.0 in steps of 0.2. The write handler sends the index,
            // not the text, so choosing "0.6" sends byte 3 and choosing "10.0" sends 50.
            // ToString("F1") uses the current culture, so the text may show a comma.
            for (int i = 0; i <= 50; i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = (i * 0.2f).ToString("F1");
                cbi.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                cbSqrtLinear.Items.Add(cbi);
            }

            // Same 0.0 to 10.0 list for the cut-off setting; the index is likewise what gets sent.
            for (int i = 0; i <= 50; i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = (i * 0.2f).ToString("F1");
                cbi.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                cbSqrtCutOff.Items.Add(cbi);
            }

            // Same 0.0 to 10.0 list for the hysteresis setting; the index is likewise what gets
            // sent.
            for (int i = 0; i <= 50; i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = (i * 0.2f).ToString("F1");
                cbi.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                cbSqrtHyst.Items.Add(cbi);
            }

            // The factory tab starts both disabled and collapsed. Its handlers cannot be reached
            // from the panel until something outside the constructor changes these two properties.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = System.Windows.Visibility.Collapsed;
        }

        // чтение Tag, Description и текстового сообщения из устройства
        private void ReadTTD_Click(object sender, RoutedEventArgs e)
        {
            // чтение TTD
            ((UniversalDevice)HartDevice).C013_ReadTDD();
            ((UniversalDevice)HartDevice).C012_ReadMessage();
        }

        /// <summary>
        /// Sends tag, description and date first, then the message, as two separate commands.
        /// With no date chosen the user is asked for one, and neither command is sent.
        /// </summary>
        private void WriteTTD_Click(object sender, RoutedEventArgs e)
        {
            if (dpDate.SelectedDate == null)
            {
                MessageBox.Show("Выберете дату", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            ((UniversalDevice)HartDevice).C018_WriteTDD(tbTag.Text, tbDescription.Text, dpDate.SelectedDate.Value);
            ((UniversalDevice)HartDevice).C017_WriteMessage(tbMessage.Text);
        }

        // измерения
        private void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
        {
            // чтение измерений
            ((UniversalDevice)HartDevice).C001_ReadPrimaryVariable();
            ((UniversalDevice)HartDevice).C002_ReadCurrentPercent();
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();

            // чтение всех возможных измерений
            ((UniversalDevice)HartDevice).C009_ReadDeviceVariablesWStatus(new Byte[] { 4, 5, 6 });
        }

        /// <summary>
        /// Reads primary-variable, sensor and device info, then the sqrt, scaling and density
        /// settings. This is the same group the HartDevice setter reads on assignment, minus the
        /// sensor-settings reads.
        /// </summary>
        private void BReadMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C001_ReadPrimaryVariable();
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo();

            // чтение параметров измерения
            ((SpecialDevice)HartDevice).C201_ReadSqrtParams();
            ((SpecialDevice)HartDevice).C232_ReadScalingParams();
            ((SpecialDevice)HartDevice).C234_ReadDensityCorrection();
        }

        /// <summary>
        /// All six numbers are parsed and all four combo selections checked before the first write.
        /// A bad entry therefore sends nothing. The three sqrt combos send their index as a byte,
        /// which counts 0.2 % steps (for example "1.0" is sent as 5). The scaling combo's index is
        /// cast straight to ScalingType, so its item order must match that enum.
        /// </summary>
        private void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from TextParser.GetFloat goes to the catch below, before any
                // command has been sent.
                float lowerValue = TextParser.GetFloat(tbPVLowerValue.Text);
                float upperValue = TextParser.GetFloat(tbPVUpperValue.Text);
                float dempferValue = TextParser.GetFloat(tbPVDempferValue.Text);

                float scalingMin = TextParser.GetFloat(tbScalingMin.Text);
                float scalingMax = TextParser.GetFloat(tbScalingMax.Text);

                float densityCorrection = TextParser.GetFloat(tbDensityCorrection.Text);

                // SelectedIndex is -1 when nothing is chosen. The thrown text is what the user
                // sees in the error box.
                if (cbSqrtLinear.SelectedIndex == -1)
                {
                    throw new Exception("Выберите процент линеаризации сигнала для корнеизвлекающей ф-ции");
                }
                if (cbSqrtCutOff.SelectedIndex == -1)
                {
                    throw new Exception("Выберите процент отсчечки сигнала для корнеизвлекающей ф-ции");
                }
                if (cbSqrtHyst.SelectedIndex == -1)
                {
                    throw new Exception("Выберите процент гистерезиса сигнала для корнеизвлекающей ф-ции");
                }
                if (cbScalingType.SelectedIndex == -1)
                {
                    throw new Exception("Выберите тип величины масштабирования");
                }
                var transferFunction = Enums.GetValueFromDescription<Enums.TransferFunction>(cbTransferFunction.SelectedValue.ToString());

                ((CommonDevice)HartDevice).C035_WritePVRangeValue(lowerValue, upperValue);
                ((CommonDevice)HartDevice).C034_WritePVDempferValue(dempferValue);
                ((CommonDevice)HartDevice).C047_WritePVTransferFunction(transferFunction);

                ((SpecialDevice)HartDevice).C221_WriteSqrtParams((byte)cbSqrtLinear.SelectedIndex, (byte)cbSqrtCutOff.SelectedIndex, (byte)cbSqrtHyst.SelectedIndex);
                ((SpecialDevice)HartDevice).C233_WriteScalingParams(scalingMin, scalingMax, (Hart.UniversalCommands.Enums.ScalingType)(byte)cbScalingType.SelectedIndex);
                ((SpecialDevice)HartDevice).C235_WriteDensityCorrection(densityCorrection);
            }
            catch (Exception ex)
            {
                // Shows the exception's own message. The log line below is fixed text and does not
                // include that message.
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
            }
        }

        /// <summary>
        /// The default result is No, so dismissing the box or pressing Enter sends nothing.
        /// C037_SetPVLowerRange runs only on an explicit Yes.
        /// </summary>
        private void BSetCurrentAsMinimum_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Вы уверены что хотите осуществить данное действие?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // конфигурация устройства
                ((CommonDevice)HartDevice).C037_SetPVLowerRange();
            }
        }

        /// <summary>
        /// Same Yes/No guard as the minimum button, here around C036_SetPVUpperRange.
        /// </summary>
        private void BSetCurrentAsMaximum_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Вы уверены что хотите осуществить данное действие?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // конфигурация устройства
                ((CommonDevice)HartDevice).C036_SetPVUpperRange();
            }
        }

        /// <summary>
        /// Same guard, here around zeroing device variable Enums.DeviceVariable.PV.
        /// </summary>
        private void bSetZero_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Вы уверены что хотите осуществить данное действие?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // конфигурация устройства
                ((CommonDevice)HartDevice).C052_SetDeviceVariableZero(Enums.DeviceVariable.PV);
            }
        }


        // генерация тока
        private void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
        {
            ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(0f);
        }

        /// <summary>
        /// Maps the button's Tag to a current in mA. Tag is the XAML string, and Convert.ToByte
        /// turns it into a number. For example, the "12 мА" button has Tag "7", which sends 12f.
        /// Tag 0 sends 0f, the same value the disable button uses. A tag outside 0 and 5–9 falls
        /// through the switch and sends nothing.
        /// </summary>
        private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
        {
            switch (Convert.ToByte(((Button)sender).Tag))
            {
                case 0:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(0f);
                    break;
                case 5:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(4f);
                    break;
                case 6:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(8f);
                    break;
                case 7:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(12f);
                    break;
                case 8:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(16f);
                    break;
                case 9:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(20f);
                    break;
            }
        }

        /// <summary>
        /// Sends whatever float is typed, with no range check in this handler. Typing 0 sends the
        /// same value as the disable button.
        /// </summary>
        private void BSetSettedSource_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float value = TextParser.GetFloat(tbSettedSource.Text);

                ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(value);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
            }
        }

        // стандартные действия
        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            // Same No-default guard as the other confirmations. The text warns that the factory
            // reset cannot be undone.
            if (MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\n" + "Отменить данное действие невозможно", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // конфигурация устройства
                ((SpecialDevice)HartDevice).C206_ResetToFactory();
            }
        }

        /// <summary>
        /// Sends SelectedIndex as the address, which works because the constructor added items 0 to
        /// 63 in order. For example, the item "15" sends byte 15.
        /// </summary>
        private void BSetPollingAddr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbPollingAddr.SelectedIndex != -1)
                {
                    ((UniversalDevice)HartDevice).C006_WritePollingAdr((byte)cbPollingAddr.SelectedIndex);
                }
                else
                {
                    // Thrown only to reach the catch below, so the missing selection is reported
                    // the same way as other errors.
                    throw new Exception("Номер канала");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных номера канала устройства");
            }
        }


        /// <summary>
        /// Convert.ToUInt32 parses with the current culture. Negative, non-numeric or over-large
        /// text throws inside the try and is reported below.
        /// </summary>
        private void BSetAssemblyNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // проверка данных
                UInt32 value = Convert.ToUInt32(tbAssemblyNum.Text);
                // The assembly number must fit in 24 bits. 16777215 passes and 16777216 is
                // rejected. Below 2^24, the later cast to int cannot change the value.
                if (value >= 16777216)
                {
                    throw new Exception("Введенное число больше 16777215 (2^24-1)");
                }

                ((UniversalDevice)HartDevice).C019_WriteAssemblyNum((int)value);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
            }
        }

        /// <summary>
        /// The combo's index is used in two ways: as a CalibrationType value stored on the device,
        /// and as the index into calibrationADC for the bindings below. The combo's item order must
        /// therefore match both the enum and the array.
        /// </summary>
        private void CbCalibrationADCType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((SpecialDevice)HartDevice).SelectedCalibrationADC = (Enums.CalibrationType)(byte)cbCalibrationADCType.SelectedIndex;

            // Each control is checked for null before it is re-pointed, so the handler does not
            // fail if it runs while the control is not yet assigned.
            if (tbCalibrationADCTemperature != null)
            {
                // Re-pointing DataContext makes the CountPoints and CalibrationAdcData bindings
                // follow the chosen calibration entry. UpdateLayout forces the layout pass right
                // away instead of waiting for the next one.
                tbCalibrationADCTemperature.DataContext = ((SpecialDevice)HartDevice).calibrationADC[(int)cbCalibrationADCType.SelectedIndex];
                tbCalibrationADCTemperature.UpdateLayout();
            }
            if (nudCalibrationAdcCount != null)
            {
                nudCalibrationAdcCount.DataContext = ((SpecialDevice)HartDevice).calibrationADC[(int)cbCalibrationADCType.SelectedIndex];
                nudCalibrationAdcCount.UpdateLayout();
            }
            if (dgCalibrationADC != null)
            {
                dgCalibrationADC.DataContext = ((SpecialDevice)HartDevice).calibrationADC[(int)cbCalibrationADCType.SelectedIndex];
                dgCalibrationADC.UpdateLayout();
            }
        }

        private void BCalibrationADCReadRaw_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Holds the index of the current row in dgCalibrationADC. A value of -1 means no row.
        /// </summary>
        int calibrationADCSelectedRow = -1;
        private void DgCalibrationADC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // IndexOf returns -1 when CurrentItem is null or not in Items, so the field falls back
            // to -1 after a selection is cleared.
            calibrationADCSelectedRow = dgCalibrationADC.Items.IndexOf(dgCalibrationADC.CurrentItem);
        }

        private void BCalibrationADCCalc_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadCalibrationADC_Click(object sender, RoutedEventArgs e)
        {
        }

        // -- чтение/запись данных датчика
        private void BReadSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            // чтение данных сенсора датчика
            ((SpecialDevice)HartDevice).C214_ReadSensorSettings();
        }

        private void bReadSvSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            // чтение данных сенсора датчика
            ((SpecialDevice)HartDevice).C236_ReadSvSensorSettings();
        }

        private void BWriteSensorSettings_Click(object sender, RoutedEventArgs e)
        {

        }


        // аварийное значение тока
        private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo();
            ((SpecialDevice)HartDevice).C207_ReadLoopErrorHighValue();
        }
        private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // чтение настроек
                float iError = TextParser.GetFloat(tbAlarmCurrentHighValue.Text);
                var alarmLevel = Enums.GetValueFromDescription<Enums.AlarmLevel>(cbLoopAlarmLevel.SelectedValue.ToString());
                // запись в устройство
                ((SpecialDevice)HartDevice).C208_WriteLoopErrorHighValue(iError);
                ((CommonDevice)HartDevice).C100_WritePVAlarmCode(alarmLevel);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных уровня значения тока при высокой ошибке");
            }
        }


        #region InternalParams
        private void BReadAtributeInternalParameter_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BReadAllAtributesInternalParams_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BReadInternalParamsCount_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadValueInternalParameter_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BReadAllValuesInternalParameter_Click(object sender, RoutedEventArgs e)
        {

        }


        #endregion


        // калибровка ПИД
        private void BCalibSetLoopOutput_Click(object sender, RoutedEventArgs e)
        {

        }

        private void bCalibrateSource_Click(object sender, RoutedEventArgs e)
        {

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

        private void dgInternalParams_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
        }

        /// <summary>
        /// Cancels any edit of a parameter marked IsReadOnly. The row's index is used as an index
        /// into InternalParams.Data, which matches only while the grid shows that collection in its
        /// own order.
        /// </summary>
        private void dgInternalParams_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            int rowIndex = e.Row.GetIndex();

            if (((SpecialDevice)HartDevice).InternalParams.Data[rowIndex].IsReadOnly)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Resets the sensor adjustment for sensor number 1, the same number the adjust dialogs are
        /// given.
        /// </summary>
        private void bResetAdjust_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C205_ResetSensorAdjust(1);
        }

        /// <summary>
        /// Passed to the adjust dialog as a delegate. It asks the device for the raw reading of the
        /// given sensor through C204_GetRawSensor.
        /// </summary>
        private void ReadRawPV(int sensorNum)
        {
            ((SpecialDevice)HartDevice).C204_GetRawSensor(sensorNum);
        }

        /// <summary>
        /// The flag picks the command: true sends C202_AdjustSensorZero, false sends
        /// C203_AdjustSensorSpan. The sensor number, raw value and reference value are passed on
        /// unchanged.
        /// </summary>
        private void AdjustPV(int sensorNum, Boolean IsZeroAdjust, float raw, float etalon)
        {
            if (IsZeroAdjust)
            {
                ((SpecialDevice)HartDevice).C202_AdjustSensorZero(sensorNum,
                                                                  raw,
                                                                  etalon);
            }
            else
            {
                ((SpecialDevice)HartDevice).C203_AdjustSensorSpan(sensorNum,
                                                                  raw,
                                                                  etalon);

            }
        }

        /// <summary>
        /// Opens the zero-adjust dialog with this device as DataContext and ReadRawPV and AdjustPV
        /// as its callbacks. Owner keeps the dialog above the main window, and ShowDialog blocks
        /// until it closes.
        /// </summary>
        private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
        {
            UserCalibrationMeasure dlg = new UserCalibrationMeasure(true, 1);
            dlg.Owner = Application.Current.MainWindow;
            dlg.DataContext = HartDevice;

            dlg.ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV);
            dlg.Adjust = new UserCalibrationMeasure.AdjustHandler(AdjustPV);
            dlg.ShowDialog();
        }

        /// <summary>
        /// Same as above, but the dialog is created with false, the value AdjustPV treats as span
        /// adjustment.
        /// </summary>
        private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
        {
            UserCalibrationMeasure dlg = new UserCalibrationMeasure(false, 1);
            dlg.Owner = Application.Current.MainWindow;
            dlg.DataContext = HartDevice;

            dlg.ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV);
            dlg.Adjust = new UserCalibrationMeasure.AdjustHandler(AdjustPV);
            dlg.ShowDialog();
        }

        /// <summary>
        /// Sends the same reset as bResetAdjust_Click, for sensor 1.
        /// </summary>
        private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C205_ResetSensorAdjust(1);
        }

        /// <summary>
        /// Zero adjustment from the measurement tab. It builds the dialog the same way as
        /// bAdjustZeroInternal_Click.
        /// </summary>
        private void bAdjustZero_Click(object sender, RoutedEventArgs e)
        {
            UserCalibrationMeasure dlg = new UserCalibrationMeasure(true, 1);
            dlg.Owner = Application.Current.MainWindow;
            dlg.DataContext = HartDevice;

            dlg.ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV);
            dlg.Adjust = new UserCalibrationMeasure.AdjustHandler(AdjustPV);
            dlg.ShowDialog();
        }

        /// <summary>
        /// Span adjustment from the measurement tab. The constructor's first argument is false,
        /// matching the span branch of AdjustPV.
        /// </summary>
        private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
        {
            UserCalibrationMeasure dlg = new UserCalibrationMeasure(false, 1);
            dlg.Owner = Application.Current.MainWindow;
            dlg.DataContext = HartDevice;

            dlg.ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV);
            dlg.Adjust = new UserCalibrationMeasure.AdjustHandler(AdjustPV);
            dlg.ShowDialog();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Reads the additional device status through C048. Nothing in this handler touches the LED
        /// controls on the same tab.
        /// </summary>
        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C048_ReadAdditionalDeviceStatus();
        }

        /// <summary>
        /// Unlike the assembly number, the password is parsed with InvariantCulture, so its result
        /// does not depend on the user's locale. Empty or non-numeric text throws and is reported
        /// below.
        /// </summary>
        private void bWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // чтение данных
                UInt32 pass = Convert.ToUInt32(tbDeviceAccessPassword.Text, CultureInfo.InvariantCulture);

                ((SpecialDevice)HartDevice).C213_Write_WriteProtection(pass);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных пароля");
            }
        }

        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            // Restarts the device only after an explicit Yes; the default result is No.
            if (MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // конфигурация устройства
                ((CommonDevice)HartDevice).C042_DeviceReset();
            }
        }

        #endregion

        private void bFactoryReadSensorSettings_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bFactoryWriteSensorSettings_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Reads the loop-current filter setting with C225_ReadLoopFilter.
        /// </summary>
        private void bReadFilterUA_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C225_ReadLoopFilter();
        }

        /// <summary>
        /// The unboxing cast to byte relies on the box's ValueDataType being System.Byte in the
        /// XAML. A boxed value of any other type would throw InvalidCastException, and there is no
        /// try block here.
        /// </summary>
        private void bWriteFilterUA_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // an empty box gives a null Value, which the catch reports
                byte filter = (byte)tbFilterUA.Value;
                ((SpecialDevice)HartDevice).C226_WriteLoopFilter(filter);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных фильтра токового выхода");
            }
        }

        private void cbReadTrimZero_Click(object sender, RoutedEventArgs e)
        {
        }

        private void cbWriteTrimZero_Click(object sender, RoutedEventArgs e)
        {
        }

        private void cbReadTrimSpan_Click(object sender, RoutedEventArgs e)
        {
        }

        private void cbWriteTrimSpan_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bReadTemperaturePointsCount_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bWriteTemperaturePointsCount_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bReadCompensationStatus_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bWriteCompensationStatus_Click(object sender, RoutedEventArgs e)
        {
        }

        #region ТЕРМОКОМПЕНСАЦИЯ
        private void bCalibrationTemperatureADCReadRaw_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bCalibrationTemperatureDacWrite(object sender, RoutedEventArgs e)
        {
        }

        private void bCalibrationTemperatureDacWriteReg(object sender, RoutedEventArgs e)
        {
        }

        private void bCalibrationTemperatureDacWriteAdjust_Click(object sender, RoutedEventArgs e)
        {
        }

        private void lvTemperaturePoints_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void bReadTemperatureCompensationPoint_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bReadAllTemperaturePoints_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Row index for the temperature table, kept the same way as calibrationADCSelectedRow; -1
        /// means no row.
        /// </summary>
        int calibrationTemperatureADCSelectedRow = -1;
        private void dgCalibrationTemperatureADC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            calibrationTemperatureADCSelectedRow = dgCalibrationTemperatureADC.Items.IndexOf(dgCalibrationTemperatureADC.CurrentItem);
        }


        private void dgCalibrationADC_MenuItem_FillPressureData_Click(object sender, RoutedEventArgs e)
        {
        }

        private void dgCalibrationTemperatureADC_MenuItem_FillTemperaturePressureData_Click(object sender, RoutedEventArgs e)
        {
        }

        private void dgCalibrationTemperatureADC_MenuItem_FillTemperaturePressureDataAsTemplate_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bCalibrationTemperatureWriteSettings_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bCalibrationTemperatureADCCalc_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bCalibrationTemperatureADCCalcAll_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region Чтение/запись подстроечных резисторов и детектора пиков
        /// <summary>
        /// Reads the peak detector with C227_ReadPeakDetector.
        /// </summary>
        private void bReadPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C227_ReadPeakDetector();
        }

        /// <summary>
        /// Sends C228_ResetPeakDetector, with no confirmation step, unlike the reset buttons on the
        /// special tab.
        /// </summary>
        private void bResetPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C228_ResetPeakDetector();
        }
        #endregion

        private void bReadMeasureRangeSettingsFactory_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bWriteMeasureRangeSettingsFactory_Click(object sender, RoutedEventArgs e)
        {
        }

        #region работа с физ. величинами
        /// <summary>
        /// Writes the new units, then re-reads the primary variable, device info and sensor info,
        /// so the values held by the device object are read again after the change.
        /// </summary>
        private void bWriteSi_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbPVUnits.SelectedIndex == -1)
                {
                    throw new Exception("Выберите величину пересчета измеренного давления");
                }

                // конфигурация устройства
                ((CommonDevice)HartDevice).C044_WritePVUnits(Enums.GetValueFromDescription<Enums.UnitsCodes>(cbPVUnits.SelectedValue.ToString()));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных единиц измерения");
                return;
            }
            ((UniversalDevice)HartDevice).C001_ReadPrimaryVariable();
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo();
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }
        #endregion

        // 06-04-2014 работа со значением для симуляции сигнала
        private void bSetPvSimulation_Click(object sender, RoutedEventArgs e)
        {
            // The value is parsed before anything is sent. C229 is called with the PV target, so
            // this one call both sets the value and selects which variable is simulated.
            try
            {
                // получение значения симуляционного сигнала
                float simulationValue = TextParser.GetFloat(tbPVFixedValue.Text);

                // запись значения симуляционного сигнала в устройство и включение режима симуляции
                ((SpecialDevice)HartDevice).C229_SetPVSimulationValue(Enums.DeviceVariableCommand.FixedValue, simulationValue);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи значения симуляции VP");
            }
        }

        /// <summary>
        /// Stops simulation through the same command, with target None; the 0f value goes along
        /// with it.
        /// </summary>
        private void bDisablePvSimulation_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C229_SetPVSimulationValue(Enums.DeviceVariableCommand.Normal, 0f);
        }
        // 06-04-2014

        // 09/06/14 -- Работа с подстроечными резисторами
        private void cbReadTrimZeroUser_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C246_ReadTrimpot(Enums.TrimPotType.TRIMPOT_ZERO);
        }

        /// <summary>
        /// IsChecked is a nullable bool. GetValueOrDefault turns a null state into false, so only a
        /// ticked box sends true.
        /// </summary>
        private void cbWriteTrimZeroUser_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C247_WriteTrimpot(Enums.TrimPotType.TRIMPOT_ZERO, cbTrimZeroActiveUser.IsChecked.GetValueOrDefault() == true);
        }

        private void cbReadTrimSpanUser_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C246_ReadTrimpot(Enums.TrimPotType.TRIMPOT_SPAN);
        }

        /// <summary>
        /// Same rule for the span trimpot: only a ticked box sends true.
        /// </summary>
        private void cbWriteTrimSpanUser_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C247_WriteTrimpot(Enums.TrimPotType.TRIMPOT_SPAN, cbTrimSpanActiveUser.IsChecked.GetValueOrDefault() == true);
        }


        // работа с новыми диапазонами измерения устройства
        private void bSetPVRangeForce_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same two range boxes as BWriteMeasureSettings_Click, so the typed range
            // goes to whichever button is pressed. Only the range is sent here, through C224;
            // damping, transfer function and the other settings are not written.
            if (Xceed.Wpf.Toolkit.MessageBox.Show("Вы уверены что хотите принудительно установить диапазон измерения устройства ?\r\n\r\n"
                                        + "Данный метод игнорирует разрешенный диапазон из параметров сенсора", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                try
                {
                    // Both values are parsed before C224 is sent, so a bad entry sends nothing and
                    // is reported below.
                    float lowerValue = TextParser.GetFloat(tbPVLowerValue.Text);
                    float upperValue = TextParser.GetFloat(tbPVUpperValue.Text);

                    ((SpecialDevice)HartDevice).C224_WriteForcePVRangeValue(lowerValue, upperValue);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
                }
            }
        }
    }
}
