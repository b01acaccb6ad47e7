/*
 * Code-behind for a WPF user control that reads and writes settings of a HART field device through
 * the object held in HartDevice. Assigning HartDevice binds the internal-parameter grid, registers
 * a lock for each observable collection, sends a batch of read commands and shows controls
 * according to the device revision. Each click handler then turns input into one or more device
 * command calls. Text inputs are parsed before any command is sent. Parse and command exceptions
 * are caught, shown in a message box and logged. Most handlers cast HartDevice to SpecialDevice,
 * so they need a SpecialDevice to have been assigned through the setter first.
 */
using Hart;
using Hart.UniversalCommands.ResponseInfo;
using System;
using System.Windows;
using System.Windows.Controls;
using MainApp.Converters;
using MainApp.Forms;
using Hart.PacketParsers;
using MainApp.PI001_PSForms;
using System.ComponentModel;
using System.Globalization;
using Hart.SpecialCommands;
using System.Windows.Data;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для PI001_PS_Form.xaml
    /// </summary>
    public partial class PI001_PS_Form : System.Windows.Controls.UserControl, IHartDevice
    {
        /// <summary>
        /// Default placeholder until the setter runs; handlers that cast it to SpecialDevice throw
        /// InvalidCastException while it is still a plain Device.
        /// </summary>
        private Device _hd = new Device();
        

        #region Local HART Variables

        /// <summary>
        /// One lock object per synchronized collection: _lock guards InternalParams.Data and the
        /// six others guard calibrationADC[0] through calibrationADC[5] in that order.
        /// </summary>
        object _lock = new object();
        object _lockNothing = new object();
        object _lockThermopair = new object();
        object _lockCompenstion = new object();
        object _lockResistance = new object();
        object _lockPressure = new object();
        object _lockCorrection = new object();

        #endregion

        #region Public HART Variables

        /// <summary>
        /// Assigning a device is what starts the form talking to it, so this setter is the entry
        /// point for every handler below.
        /// </summary>
        public Device HartDevice
        {
            get
            {
                return _hd;
            }
            set
            {
                _hd = value;

                // The value must be a SpecialDevice; the cast throws otherwise, before any lock is
                // registered or command is sent.
                dgInternalParams.DataContext = ((SpecialDevice)HartDevice).InternalParams;

                // EnableCollectionSynchronization lets WPF bindings read a collection that is
                // changed on another thread, as long as the writer holds the same lock. These are
                // registered before the read commands below, so any collection updates those reads
                // make already go through the locks.
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).InternalParams.Data, _lock);

                // Indexes 0 to 5 are used here, so calibrationADC needs at least six entries; each
                // entry gets its own lock so the six collections do not block one another.
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[0].CalibrationAdcData, _lockNothing);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[1].CalibrationAdcData, _lockThermopair);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[2].CalibrationAdcData, _lockCompenstion);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[3].CalibrationAdcData, _lockResistance);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[4].CalibrationAdcData, _lockPressure);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[5].CalibrationAdcData, _lockCorrection);

                ((SpecialDevice)_hd).C210_ReadDeviceAdditionalInfo();
                // Initial refresh: tag/descriptor/date, primary variable, loop current percent,
                // sensor limits, device info, then sensor settings, so the bound fields are filled
                // as soon as the form gets the device.
                _hd.C013_ReadTDD();
                _hd.C001_ReadPrimaryVariable();
                _hd.C002_ReadCurrentPercent();
                _hd.C014_ReadPVSensorInfo();
                _hd.C015_ReadDeviceInfo();
                ((SpecialDevice)_hd).C214_ReadSensorSettings();

                // The sensor malfunction bit is only read for revision 2 and above; revision 1
                // skips it.
                if (_hd.DeviceRevision >= 2)
                {
                    ((SpecialDevice)_hd).C222_ReadSensorMalfunctionBit();
                }

                // The setter only ever makes the simulation group visible; whether it starts
                // hidden depends on the XAML.
                if(_hd.DeviceRevision >= 3)
                {
                    gbSimulationPV.Visibility = Visibility.Visible;
                }
            }
        }

        #endregion
        
        /// <summary>
        /// Index of the row selected in the calibration grid, kept by
        /// DgCalibrationADC_SelectionChanged; -1 means no row.
        /// </summary>
        int calibrationADCSelectedRow = -1;
        /// <summary>
        /// Builds the polling address list and hides the factory tab; the device is attached later
        /// through HartDevice.
        /// </summary>
        public PI001_PS_Form()
        {
            InitializeComponent();

            // Item i shows the text i, so SelectedIndex equals the address: selecting the item
            // "12" gives index 12. That makes 64 choices, 0 to 63.
            for (int i = 0; i < 64; i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = i.ToString();
                cbi.HorizontalAlignment = HorizontalAlignment.Center;

                cbPollingAddr.Items.Add(cbi);
            }

            // The tab is both disabled and collapsed, so it neither takes space nor can be
            // selected.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Collapsed;
        }

        #region HART methods

        //Read Tag, Description, Date and Message
        private void ReadTTD_Click(object sender, RoutedEventArgs e)
        {
            // Reads tag, descriptor and date, then the separate message field.
            HartDevice.C013_ReadTDD();
            HartDevice.C012_ReadMessage();
        }

        //Write Tag, Description, Date and Message
        private void WriteTTD_Click(object sender, RoutedEventArgs e)
        {
            // The date is required because C018 sends tag, descriptor and date in one command.
            // Without a date neither command is sent.
            if (!dpDate.SelectedDate.HasValue)
            {
                System.Windows.MessageBox.Show("Выберете дату");
                return;
            }

            // Tag/descriptor/date goes first and the message second; if the first call throws, the
            // message is not written.
            HartDevice.C018_WriteTDD(tbTag.Text, tbDescription.Text, dpDate.SelectedDate.Value);
            HartDevice.C017_WriteMessage(tbMessage.Text);
        }

        //Read Primery Variables
        private void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
        {
            // Refreshes the value, the loop current percent and the sensor limits shown with them.
            HartDevice.C001_ReadPrimaryVariable();
            HartDevice.C002_ReadCurrentPercent();
            HartDevice.C014_ReadPVSensorInfo();
        }

        //Read Measure Settings
        private void BReadMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            // Device info and sensor limits together fill the range, damping and transfer function
            // fields.
            HartDevice.C015_ReadDeviceInfo();
            HartDevice.C014_ReadPVSensorInfo();
        }

        //Write Measure settings
        private void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            // All three numbers and the transfer function are resolved before any write. A bad
            // entry, or no transfer function chosen (SelectedValue is null), throws here and sends
            // nothing.
            try
            {
                float PVLowerValue = TextParser.GetFloat(tbPVLowerValue.Text);
                float PVUpperValue = TextParser.GetFloat(tbPVUpperValue.Text);
                float PVDempferValue = TextParser.GetFloat(tbPVDempferValue.Text);
                // The combo box shows enum descriptions; GetValueFromDescription maps the selected
                // text back to the enum value.
                var transferFunction = Hart.UniversalCommands.Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.TransferFunction>(cbTransferFunction.SelectedValue.ToString());

                // Written in order range, damping, transfer function. An exception in a later call
                // leaves the earlier writes already sent.
                HartDevice.C035_WritePVRangeValue(PVLowerValue, PVUpperValue);
                HartDevice.C034_WritePVDempferValue(PVDempferValue);
                HartDevice.C047_WritePVTransferFunction(transferFunction);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
            }
        }

        //Set Current As Minimum
        private void BSetCurrentAsMinimum_Click(object sender, RoutedEventArgs e)
        {
            // Takes the device's present measured value as the new lower range value; C036 below
            // does the same for the upper one.
            HartDevice.C037_SetPVLowerRange();
        }

        //Set Current As Maximum
        private void BSetCurrentAsMaximum_Click(object sender, RoutedEventArgs e)
        {
            HartDevice.C036_SetPVUpperRange();
        }

        //Disable fixed current mode
        private void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
        {
            // Sends 0, the same value that Tag 0 sends in BSetFixedSource_Click.
            HartDevice.C040_SetFixedCurrentMode(0f);
        }

        //Set fixed current
        private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag picks the loop current. For example Tag 7 sends 12, the middle of
            // the 4 to 20 mA range. Tags 1 to 4, and any other value, fall to default and send
            // nothing.
            switch (Convert.ToByte(((Button)sender).Tag))
            {
                case 0:
                    HartDevice.C040_SetFixedCurrentMode(0f);
                    break;

                case 5:
                    HartDevice.C040_SetFixedCurrentMode(4f);
                    break;
                case 6:
                    HartDevice.C040_SetFixedCurrentMode(8f);
                    break;
                case 7:
                    HartDevice.C040_SetFixedCurrentMode(12f);
                    break;
                case 8:
                    HartDevice.C040_SetFixedCurrentMode(16f);
                    break;
                case 9:
                    HartDevice.C040_SetFixedCurrentMode(20f);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Fixed current from free text, for values other than the preset steps.
        /// </summary>
        private void BSetSettedSource_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unparsable text throws before the command, so nothing is sent.
                float FC = TextParser.GetFloat(tbSettedSource.Text);
                HartDevice.C040_SetFixedCurrentMode(FC);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
            }
        }
       
        //Reset device to factory settings
        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            // The dialog's default result is No, so closing it or pressing Enter does not reset
            // the device.
            if (System.Windows.MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                ((SpecialDevice)HartDevice).C206_ResetToFactory();
            }
        }

        //Write polling adress to device
        private void BSetPollingAddr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // -1 means no item is chosen. The throw sends that case into the same catch block
                // as other failures, so it is shown and logged the same way.
                if (cbPollingAddr.SelectedIndex != -1)
                {
                    // SelectedIndex equals the address because of how the constructor fills the
                    // list, so the cast to byte always fits for 0 to 63.
                    HartDevice.C006_WritePollingAdr((byte)cbPollingAddr.SelectedIndex);
                }
                else
                {
                    throw (new Exception("Номер канала"));
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных номера канала устройства");
            }
        }

        //Write assembly number
        private void BSetAssemblyNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Convert.ToUInt32 throws on text that is not a whole number, on a negative number
                // and on values above 4294967295. All of these end in the catch block.
                uint num = Convert.ToUInt32(tbAssemblyNum.Text);
                // The assembly number must fit in 24 bits. For example 16777215 (0xFFFFFF) is
                // accepted and 16777216 (0x1000000) is rejected. Because of this check the later
                // cast to int cannot overflow.
                if (num >= 0x1000000)
                {
                    throw (new Exception("Введенное число больше 16777215 (2^24-1)"));
                }
                HartDevice.C019_WriteAssemblyNum((int)num);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
            }
        }
        #endregion

       

        #region Factory functions

        /// <summary>
        /// The combo box index serves two purposes. It is cast to the CalibrationType enum and it
        /// selects the matching calibrationADC entry, so the list order must follow both the enum
        /// and the array.
        /// </summary>
        private void CbCalibrationADCType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((SpecialDevice)HartDevice).SelectedCalibrationADC = (Hart.UniversalCommands.Enums.CalibrationType)(Byte)cbCalibrationADCType.SelectedIndex;

            // The null checks cover the event firing before these controls exist, for example
            // while the XAML is still being loaded.
            if (tbCalibrationADCTemperature != null)
            {
                tbCalibrationADCTemperature.DataContext = ((SpecialDevice)HartDevice).calibrationADC[cbCalibrationADCType.SelectedIndex];
                tbCalibrationADCTemperature.UpdateLayout();
            }

            if (nudCalibrationAdcCount != null)
            {
                nudCalibrationAdcCount.DataContext = ((SpecialDevice)HartDevice).calibrationADC[cbCalibrationADCType.SelectedIndex];
                nudCalibrationAdcCount.UpdateLayout();
            }

            if (dgCalibrationADC != null)
            {
                dgCalibrationADC.DataContext = ((SpecialDevice)HartDevice).calibrationADC[cbCalibrationADCType.SelectedIndex];
                dgCalibrationADC.UpdateLayout();
            }
        }

        private void BCalibrationADCReadRaw_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// IndexOf returns -1 when CurrentItem is null or not in the list, which matches the
        /// field's "no row" value.
        /// </summary>
        private void DgCalibrationADC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            calibrationADCSelectedRow = dgCalibrationADC.Items.IndexOf(dgCalibrationADC.CurrentItem);
        }

        private void BCalibrationADCCalc_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void BReadCalibrationADC_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region Device Settings_Try

        private void BReadSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C214_ReadSensorSettings();
        }

        private void BWriteSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            // Each of the three lists must have a selection. These checks report which one is
            // missing, before the enum lookups below would throw on a null SelectedValue.
            if (cbSensorType.SelectedIndex == -1)
            {
                System.Windows.MessageBox.Show("Выберете правильный тип ЧЭ");
                return;
            }

            if (cbSensorConnectionSheme.SelectedIndex == -1)
            {
                System.Windows.MessageBox.Show("Выберете правильный тип подключения ЧЭ");
                return;
            }

            if (cbSensorMathType.SelectedIndex == -1)
            {
                System.Windows.MessageBox.Show("Выберете правильный тип мат. ф-ции для двух ЧЭ");
                return;
            }

            try
            {
                ((SpecialDevice)HartDevice).C215_WriteSensorSettings(
                    Hart.UniversalCommands.Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.SensorType>(cbSensorType.SelectedValue.ToString()),
                    Hart.UniversalCommands.Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.SensorConnectionScheme>(cbSensorConnectionSheme.SelectedValue.ToString()),
                    Hart.UniversalCommands.Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.SensorMathType>(cbSensorMathType.SelectedValue.ToString()));
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи сопротивления кабеля");
            }
        }

        private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            HartDevice.C015_ReadDeviceInfo();
            // The malfunction bit is read only when SwVersion is 2 or above, the same test used
            // when writing it and when showing its checkbox.
            if (_hd.SwVersion >= 2)
            {
                ((SpecialDevice)HartDevice).C222_ReadSensorMalfunctionBit();
            }
        }

        private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            // The steps run in a fixed order: high error current, alarm level, then the
            // malfunction bit. An exception at any step leaves the earlier writes already sent.
            try
            {
                float loopErrorHighValue = TextParser.GetFloat(tbAlarmCurrentHighValue.Text);
                ((SpecialDevice)HartDevice).C208_WriteLoopErrorHighValue(loopErrorHighValue);

                // The alarm level combo box shows enum descriptions, which are mapped back to
                // AlarmLevel before writing.
                HartDevice.C100_WritePVAlarmCode(Hart.UniversalCommands.Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.AlarmLevel>(cbLoopAlarmLevel.SelectedValue.ToString()));

                // The checkbox is only visible for SwVersion 2 and above, so the bit is only
                // written for those devices.
                if (_hd.SwVersion >= 2)
                {
                    Boolean isMalfunctionOnError = cbIsSensorMalfunctionBit.IsChecked.Value;
                    ((SpecialDevice)HartDevice).C223_WriteSensorMalfunctionBit(isMalfunctionOnError);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных уровня значения тока при высокой ошибке");
            }
            
        }

        #endregion

        #region Calibration KVD Block_Try

        /// <summary>
        /// Sensor number 1 is used for both reading and writing the KVD block; the fields with
        /// suffix 0 on the form belong to it.
        /// </summary>
        private void BReadKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C216_ReadKVD(1);
        }

        private void BWriteKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All three coefficients are parsed as double before the write, so one bad field
                // sends nothing.
                double KVDA = TextParser.GetDouble(tbKVDA0.Text);
                double KVDB = TextParser.GetDouble(tbKVDB0.Text);
                double KVDR = TextParser.GetDouble(tbKVDR0.Text);

                ((SpecialDevice)HartDevice).C217_WriteKVD(1,
                    Hart.UniversalCommands.Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.SensorCalcType>(cbSensorCalcType0.SelectedValue.ToString()),
                    KVDA,
                    KVDB,
                    KVDR);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров КВД");
            }
        }
        #endregion

        #region Calibration CJ_Try

        private void BSetOffColdJunction_Click(object sender, RoutedEventArgs e)
        {
            // Acts as a toggle on the IsCJEnabled value last known for the device. Only turning
            // compensation off asks for confirmation, with No as the default; turning it on is
            // sent at once.
            if (((SpecialDevice)HartDevice).IsCJEnabled)
            {
                if (System.Windows.MessageBox.Show("Вы уверены что хотите отключить компенсацию ХС термоэлектрического преобразователя?\r\n\r\nОна будет автоматически включена при перезапуске устройства", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    ((SpecialDevice)HartDevice).C218_SetCJ(false);
                }
            }
            else
            {
                ((SpecialDevice)HartDevice).C218_SetCJ(true);
            }
            
        }
        #endregion

        #region Factory Params _Try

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

        #region Calibration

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
            // Reads the loop current value into the device object; the result is shown through
            // bindings.
            HartDevice.C003_ReadCurrent4Value();
        }

        private void bCalibSetSensorType_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bCalibWriteUID_Click(object sender, RoutedEventArgs e)
        {
        }

        private void dgInternalParams_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
        }

        /// <summary>
        /// Cancels editing of rows whose parameter is read-only. The grid row index is used
        /// directly as an index into InternalParams.Data, so this needs the grid to show Data in
        /// its own order, with no sorting or filtering.
        /// </summary>
        private void dgInternalParams_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            Int32 row = e.Row.GetIndex();

            if (((SpecialDevice)HartDevice).InternalParams.Data[row].IsReadOnly)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Resets the adjustment of sensor 1, the same sensor the adjust dialogs below work on.
        /// </summary>
        private void bResetAdjust_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C205_ResetSensorAdjust(1);
        }

        /// <summary>
        /// Callback given to the calibration dialog; it asks the device for the raw reading of the
        /// given sensor.
        /// </summary>
        private void ReadRawPV(int sensorNum)
        {
            ((SpecialDevice)HartDevice).C204_GetRawSensor(sensorNum);
        }

        /// <summary>
        /// Second dialog callback: the flag picks a zero adjustment or a span adjustment. The raw
        /// reading and the reference value are passed on unchanged.
        /// </summary>
        private void AdjustPV(int sensorNum, bool IsZeroAdjust, float raw, float etalon)
        {
            if (IsZeroAdjust)
            {
                ((SpecialDevice)HartDevice).C202_AdjustSensorZero(sensorNum, raw, etalon);
            }
            else
            {
                ((SpecialDevice)HartDevice).C203_AdjustSensorSpan(sensorNum, raw, etalon);
            }
        }

        /// <summary>
        /// The dialog is built for a zero adjustment on sensor 1. It reads values from the device
        /// through DataContext and uses the two callbacks to send commands. ShowDialog blocks until
        /// the dialog closes and keeps it above the main window.
        /// </summary>
        private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
        {
            UserCalibrationMeasure userCalibration = new UserCalibrationMeasure(true, 1);
            userCalibration.Owner = Application.Current.MainWindow;
            userCalibration.DataContext = HartDevice;
            userCalibration.ReadRawPV = ReadRawPV;
            userCalibration.Adjust = AdjustPV;
            userCalibration.ShowDialog();
        }

        /// <summary>
        /// Same setup as the zero adjustment, but with false, so the dialog calls back into the
        /// span adjustment.
        /// </summary>
        private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
        {
            UserCalibrationMeasure userCalibration = new UserCalibrationMeasure(false, 1);
            userCalibration.Owner = Application.Current.MainWindow;
            userCalibration.DataContext = HartDevice;
            userCalibration.ReadRawPV = ReadRawPV;
            userCalibration.Adjust = AdjustPV;
            userCalibration.ShowDialog();

        }


        /// <summary>
        /// Sends the same command as bResetAdjust_Click, for sensor 1.
        /// </summary>
        private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C205_ResetSensorAdjust(1);
        }

        /// <summary>
        /// Same setup as bAdjustZeroInternal_Click, used by a second button on another tab.
        /// </summary>
        private void bAdjustZero_Click(object sender, RoutedEventArgs e)
        {
            UserCalibrationMeasure userCalibration = new UserCalibrationMeasure(true, 1);
            userCalibration.Owner = Application.Current.MainWindow;
            userCalibration.DataContext = HartDevice;
            userCalibration.ReadRawPV = ReadRawPV;
            userCalibration.Adjust = AdjustPV;
            userCalibration.ShowDialog();
        }

        /// <summary>
        /// Same setup as bAdjustSpanInternal_Click, used by a second button on another tab.
        /// </summary>
        private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
        {
            UserCalibrationMeasure userCalibration = new UserCalibrationMeasure(false, 1);
            userCalibration.Owner = Application.Current.MainWindow;
            userCalibration.DataContext = HartDevice;
            userCalibration.ReadRawPV = ReadRawPV;
            userCalibration.Adjust = AdjustPV;
            userCalibration.ShowDialog();
        }
       
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event, so it also bubbles up from combo boxes and grids
            // inside the tabs. Checking OriginalSource limits this handler to real tab switches.
            if (e.OriginalSource == tabControlGeneral)
            {
                if (tabSpecial.IsSelected)
                {
                    // The peak detector group needs device revision 2 or above. Hidden is used
                    // rather than Collapsed, so the group still keeps its space in the layout.
                    if (_hd.DeviceRevision >= 2)
                    {
                        gbPeakDetector.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        gbPeakDetector.Visibility = Visibility.Hidden;
                    }
                }

                if (tabSource.IsSelected)
                {
                    // The checkbox visibility follows the same SwVersion test used by the alarm
                    // read and write handlers.
                    if (_hd.SwVersion >= 2)
                    {
                        cbIsSensorMalfunctionBit.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        cbIsSensorMalfunctionBit.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        #endregion
        
        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
            ((Hart.CommonCommands.CommonDevice)HartDevice).C048_ReadAdditionalDeviceStatus();
        }
        private void bWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The password is parsed with the invariant culture, so the number is read the
                // same way whatever the regional settings. The valid range is 0 to 4294967295;
                // anything else throws and nothing is sent.
                uint password = Convert.ToUInt32(tbDeviceAccessPassword.Text, CultureInfo.InvariantCulture);
                ((Hart.SpecialCommands.SpecialDevice)HartDevice).C213_Write_WriteProtection(password);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных пароля");
            }
        }

        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation with No as the default before the device is restarted.
            if (System.Windows.MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                ((Hart.CommonCommands.CommonDevice)HartDevice).C042_DeviceReset();
            }
        }

        private void bReadPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C227_ReadPeakDetector();
        }

        private void bResetPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C228_ResetPeakDetector();
        }

        /// <summary>
        /// The value is parsed first, then simulation is enabled with it. Bad text throws before
        /// any command, so simulation stays in its previous state.
        /// </summary>
        private void bSetPvSimulation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float PVFixedValue = TextParser.GetFloat(tbPVFixedValue.Text);
                ((SpecialDevice)HartDevice).C229_SetPVSimulationValue(Hart.UniversalCommands.Enums.DeviceVariableCommand.ENABLE_SIMULATION, PVFixedValue);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи значения симуляции VP");
            }
        }

        /// <summary>
        /// Disabling simulation sends 0 as the value.
        /// </summary>
        private void bDisablePvSimulation_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C229_SetPVSimulationValue(Hart.UniversalCommands.Enums.DeviceVariableCommand.DISABLE_SIMULATION, 0);
        }
    }
}
