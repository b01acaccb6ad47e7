/*
 * Implements the WPF control page for one HART device. Assigning HartDevice binds the
 * internal-parameter grid, registers a lock for each shared collection and issues a first batch of
 * read commands. Button handlers then either send read commands directly, or parse and check text
 * boxes and combo boxes first and send write commands only after every input converts. Any
 * exception is shown in a message box and logged. Disruptive actions such as setting range ends
 * from the current value, zeroing, factory reset, restart and forced range run only after a Yes
 * answer to a confirmation whose default is No. Zero and span adjustment are handed to a modal
 * UserCalibrationMeasure dialog that calls back into ReadRawPV and AdjustPV, and every handler
 * acts on whatever device HartDevice currently holds, casting it to the command-set type it needs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Hart;
using Hart.SpecialCommands;
using Hart.UniversalCommands;
using static Hart.UniversalCommands.Enums;
using MainApp.Converters;

namespace MainApp.Forms
{
    public partial class ID_F_Form : UserControl, IHartDevice
    {
        /// <summary>
        /// Holds the device every handler talks to; it starts as a plain Device and is replaced
        /// only when the HartDevice setter runs, which is where bindings and initial reads happen.
        /// </summary>
        private Device _hd = new Device();
        /// <summary>
        /// Lock handed to WPF for InternalParams.Data. The next four play the same role for the
        /// three calibration ADC tables and the temperature calibration collection, one object per
        /// collection, so locking one table never blocks another.
        /// </summary>
        private object _lock = new object();
        private object _lockNothing = new object();
        private object _lockPressure = new object();
        private object _lockCorrection = new object();
        private object _lockTemperatureCompensation = new object();
        /// <summary>
        /// Row index in dgCalibrationADC last reported by its SelectionChanged handler; -1 means no
        /// row, which is also what Items.IndexOf returns when the grid has no current item.
        /// </summary>
        private int calibrationADCSelectedRow = -1;
        /// <summary>
        /// Same meaning as the field above, for dgCalibrationTemperatureADC.
        /// </summary>
        private int calibrationTemperatureADCSelectedRow = -1;
        /// <summary>
        /// The getter only returns the field; all binding and reading work is done in the setter.
        /// </summary>
        public Device HartDevice
        {
            get
            {
                return _hd;
            }
            // Order matters here: store the device, bind the grid, register each shared collection
            // with its lock, then send the reads. Registration comes before any command so that,
            // if a command updates one of these collections from another thread, the binding
            // engine already takes that collection's lock. A value that is not a SpecialDevice
            // fails at the first cast with InvalidCastException, after _hd has already been
            // replaced.
            set
            {
                _hd = value;
                this.dgInternalParams.DataContext = ((SpecialDevice)HartDevice).InternalParams;
                System.Windows.Data.BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).InternalParams.Data, this._lock);

                // The calibration array is indexed by the CalibrationType value cast to int.
                // CbCalibrationADCType_SelectionChanged indexes the same array with the combo's
                // SelectedIndex, so the combo entries must follow this enum order.
                System.Windows.Data.BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[(int)CalibrationType.NOTHING].CalibrationAdcData, _lockNothing);

                System.Windows.Data.BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[(int)CalibrationType.C_PRESSURE].CalibrationAdcData, _lockPressure);

                System.Windows.Data.BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[(int)CalibrationType.C_CORRECTION].CalibrationAdcData, _lockCorrection);

                System.Windows.Data.BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).CalibrationTemperature, _lockTemperatureCompensation);

                ((SpecialDevice)this._hd).C210_ReadDeviceAdditionalInfo();

                ((Hart.UniversalCommands.UniversalDevice)this._hd).C015_ReadDeviceInfo();
                ((Hart.UniversalCommands.UniversalDevice)this._hd).C001_ReadPrimaryVariable();
                ((Hart.UniversalCommands.UniversalDevice)this._hd).C002_ReadCurrentPercent();
                ((SpecialDevice)this._hd).C214_ReadSensorSettings();
                ((Hart.UniversalCommands.UniversalDevice)this._hd).C013_ReadTDD();
                ((Hart.UniversalCommands.UniversalDevice)this._hd).C014_ReadPVSensorInfo();

                ((SpecialDevice)this._hd).C201_ReadSqrtParams();
            }
        }
        /// <summary>
        /// Fills the selection lists in code. The write handlers use the position of the selected
        /// item, not its displayed text.
        /// </summary>
        public ID_F_Form()
        {
            this.InitializeComponent();
            // Adds 64 items, 0 to 63, so SelectedIndex equals the polling address that
            // BSetPollingAddr_Click sends.
            for (int i = 0; i < 64; i++)
            {
                var comboBoxItem = new ComboBoxItem();
                comboBoxItem.Content = ((i)).ToString();
                comboBoxItem.HorizontalAlignment = HorizontalAlignment.Center;
                this.cbPollingAddr.Items.Add(comboBoxItem);
            }

            // Adds 51 items from 0.0 to 10.0 in steps of 0.2. i * 0.2f may not be exact in float,
            // but F1 rounds it, so i = 7 shows "1.4". BWriteMeasureSettings_Click sends the index
            // (7), not the shown value. The text uses the current culture, so the decimal
            // separator may be a comma.
            for (int i = 0; i <= 50; i++)
            {
                var comboBoxItem = new ComboBoxItem();
                comboBoxItem.Content = ((i * 0.2f)).ToString("F1");
                comboBoxItem.HorizontalAlignment = HorizontalAlignment.Center;
                this.cbSqrtLinear.Items.Add(comboBoxItem);
            }

            // Builds the same 0.0–10.0 list for the cut-off combo; its index becomes the second
            // C221 argument.
            for (int i = 0; i <= 50; i++)
            {
                var comboBoxItem = new ComboBoxItem();
                comboBoxItem.Content = ((i * 0.2f)).ToString("F1");
                comboBoxItem.HorizontalAlignment = HorizontalAlignment.Center;
                this.cbSqrtCutOff.Items.Add(comboBoxItem);
            }

            // Builds the same list for hysteresis; its index becomes the third C221 argument.
            for (int i = 0; i <= 50; i++)
            {
                var comboBoxItem = new ComboBoxItem();
                comboBoxItem.Content = ((i * 0.2f)).ToString("F1");
                comboBoxItem.HorizontalAlignment = HorizontalAlignment.Center;
                this.cbSqrtHyst.Items.Add(comboBoxItem);
            }
            // The factory tab is both disabled and collapsed, so its controls cannot be reached
            // from the UI while these two lines stay.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Reads tag, descriptor and date (C013), then the message (C012), in one click.
        /// </summary>
        private void ReadTTD_Click(object sender, RoutedEventArgs e)
        {
            ((Hart.UniversalCommands.UniversalDevice)this.HartDevice).C013_ReadTDD();
            ((Hart.UniversalCommands.UniversalDevice)this.HartDevice).C012_ReadMessage();
        }
        /// <summary>
        /// Writes the tag data and then the message. The date check runs first, so a missing date
        /// sends neither command.
        /// </summary>
        private void WriteTTD_Click(object sender, RoutedEventArgs e)
        {
            // SelectedDate is a nullable DateTime; the .Value below is only reached once a date
            // has been chosen.
            if (this.dpDate.SelectedDate == null)
            {
                MessageBox.Show("Выберете дату", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }
            ((Hart.UniversalCommands.UniversalDevice)this.HartDevice).C018_WriteTDD(this.tbTag.Text, this.tbDescription.Text, this.dpDate.SelectedDate.Value);
            ((Hart.UniversalCommands.UniversalDevice)this.HartDevice).C017_WriteMessage(this.tbMessage.Text);
        }

        /// <summary>
        /// Refreshes PV, percent of range and sensor info, in that order.
        /// </summary>
        private void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
        {
            ((Hart.UniversalCommands.UniversalDevice)this.HartDevice).C001_ReadPrimaryVariable();
            ((Hart.UniversalCommands.UniversalDevice)this.HartDevice).C002_ReadCurrentPercent();
            ((Hart.UniversalCommands.UniversalDevice)this.HartDevice).C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// Reads PV, sensor info, device info and the square-root parameters. Unlike the matching
        /// write handler, it needs no input and shows no error dialog.
        /// </summary>
        private void BReadMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            ((Hart.UniversalCommands.UniversalDevice)this.HartDevice).C001_ReadPrimaryVariable();
            ((Hart.UniversalCommands.UniversalDevice)this.HartDevice).C014_ReadPVSensorInfo();
            ((Hart.UniversalCommands.UniversalDevice)this.HartDevice).C015_ReadDeviceInfo();
            ((SpecialDevice)this.HartDevice).C201_ReadSqrtParams();
        }

        /// <summary>
        /// All inputs are converted and checked before the first write, so a bad number, an empty
        /// square-root combo or a missing transfer function sends nothing. Once writing starts, the
        /// commands go range, damping, transfer function, square-root parameters. An exception from
        /// one of them lands in the same catch and leaves the earlier writes applied.
        /// </summary>
        private void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An exception from TextParser.GetFloat on any of the three boxes is caught below,
                // and its message is what the user sees.
                float pvLowerValue = TextParser.GetFloat(this.tbPVLowerValue.Text);
                float pvUpperValue = TextParser.GetFloat(this.tbPVUpperValue.Text);
                float pvDamferValue = TextParser.GetFloat(this.tbPVDempferValue.Text);
                // SelectedIndex -1 means nothing is chosen. Throwing sends the text to the catch,
                // which shows it as the error.
                if (this.cbSqrtLinear.SelectedIndex == -1)
                {
                    throw new Exception("Выберите процент линеаризации сигнала для корнеизвлекающей ф-ции");
                }
                if (this.cbSqrtCutOff.SelectedIndex == -1)
                {
                    throw new Exception("Выберите процент отсчечки сигнала для корнеизвлекающей ф-ции");
                }
                if (this.cbSqrtHyst.SelectedIndex == -1)
                {
                    throw new Exception("Выберите процент гистерезиса сигнала для корнеизвлекающей ф-ции");
                }
                // Maps the combo's selected value back to the enum through its description text.
                // With no selection, SelectedValue is null and ToString throws a
                // NullReferenceException, which the catch reports.
                var transferFunction = Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.TransferFunction>(this.cbTransferFunction.SelectedValue.ToString());

                ((Hart.CommonCommands.CommonDevice)this.HartDevice).C035_WritePVRangeValue(pvLowerValue, pvUpperValue);
                ((Hart.CommonCommands.CommonDevice)this.HartDevice).C034_WritePVDempferValue(pvDamferValue);
                ((Hart.CommonCommands.CommonDevice)this.HartDevice).C047_WritePVTransferFunction(transferFunction);
                ((SpecialDevice)this.HartDevice).C221_WriteSqrtParams((byte)this.cbSqrtLinear.SelectedIndex, (byte)this.cbSqrtCutOff.SelectedIndex, (byte)this.cbSqrtHyst.SelectedIndex);
            }
            catch (Exception ex)
            {
                // Each catch in this file shows the exception message but logs a fixed text; the
                // log entry does not include ex.Message.
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
            }            
        }

        /// <summary>
        /// Only an explicit Yes sends C037; the dialog's default button is No.
        /// </summary>
        private void BSetCurrentAsMinimum_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxResult.Yes == MessageBox.Show("Вы уверены что хотите осуществить данное действие?", "Внимание",
                                                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
            {
                ((Hart.CommonCommands.CommonDevice)this.HartDevice).C037_SetPVLowerRange();
            }
        }

        /// <summary>
        /// Same confirmation pattern for the upper range end via C036.
        /// </summary>
        private void BSetCurrentAsMaximum_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxResult.Yes == MessageBox.Show("Вы уверены что хотите осуществить данное действие?", "Внимание",
                                                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
            {
                ((Hart.CommonCommands.CommonDevice)this.HartDevice).C036_SetPVUpperRange();
            }
        }

        /// <summary>
        /// Same confirmation before C052 is sent for DeviceVariable.PV.
        /// </summary>
        private void bSetZero_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxResult.Yes == MessageBox.Show("Вы уверены что хотите осуществить данное действие?", "Внимание",
                                                       MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
            {
                ((Hart.CommonCommands.CommonDevice)this.HartDevice).C052_SetDeviceVariableZero(DeviceVariable.PV);
            }
        }

        /// <summary>
        /// Sends 0.0 through C040, the same value as the Tag 0 case of BSetFixedSource_Click.
        /// </summary>
        private void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
        {
            ((Hart.CommonCommands.CommonDevice)this.HartDevice).C040_SetFixedCurrentMode(0.0f);
        }

        /// <summary>
        /// The button's Tag picks the value, and Convert.ToByte also parses a string Tag such as
        /// "7". Tags 5 to 9 map to 4, 8, 12, 16 and 20, i.e. (Tag − 4) × 4, so Tag 7 sends 12.0.
        /// Tag 0 sends 0.0 and any other number sends nothing. A Tag that does not convert throws
        /// here, outside any try.
        /// </summary>
        private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
        {
            switch (Convert.ToByte(((Button)sender).Tag))
            {
                case 0:
                    ((Hart.CommonCommands.CommonDevice)this.HartDevice).C040_SetFixedCurrentMode(0.0f);
                    break;
                case 5:
                    ((Hart.CommonCommands.CommonDevice)this.HartDevice).C040_SetFixedCurrentMode(4.0f);
                    break;
                case 6:
                    ((Hart.CommonCommands.CommonDevice)this.HartDevice).C040_SetFixedCurrentMode(8.0f);
                    break;
                case 7:
                    ((Hart.CommonCommands.CommonDevice)this.HartDevice).C040_SetFixedCurrentMode(12.0f);
                    break;
                case 8:
                    ((Hart.CommonCommands.CommonDevice)this.HartDevice).C040_SetFixedCurrentMode(16.0f);
                    break;
                case 9:
                    ((Hart.CommonCommands.CommonDevice)this.HartDevice).C040_SetFixedCurrentMode(20.0f);
                    break;
            }            
        }

        /// <summary>
        /// Sends whatever number the user typed through C040, with no range check in this handler;
        /// only a parse failure is caught, shown and logged.
        /// </summary>
        private void BSetSettedSource_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float settedSource = TextParser.GetFloat(this.tbSettedSource.Text);

                ((Hart.CommonCommands.CommonDevice)this.HartDevice).C040_SetFixedCurrentMode(settedSource);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
            }            
        }

        /// <summary>
        /// Factory reset is sent only on Yes; the default button is No.
        /// </summary>
        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxResult.Yes == MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно", "Внимание",
                                                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
            {
                ((SpecialDevice)this.HartDevice).C206_ResetToFactory();
            }
        }

        /// <summary>
        /// The address is the combo index, 0–63 as filled by the constructor. No selection throws
        /// into the catch, which shows the text as the error.
        /// </summary>
        private void BSetPollingAddr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.cbPollingAddr.SelectedIndex != -1)
                {
                    byte pollingAddr = (byte)(this.cbPollingAddr.SelectedIndex);
                    ((Hart.UniversalCommands.UniversalDevice)this.HartDevice).C006_WritePollingAdr(pollingAddr);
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

        /// <summary>
        /// Convert.ToUInt32 uses the current culture and throws on empty, non-numeric, negative or
        /// too-large text, and each case reaches the catch. The value must also fit in 24 bits:
        /// 16777215 is sent, 16777216 is rejected. Because of that bound, the cast to int below
        /// cannot overflow.
        /// </summary>
        private void BSetAssemblyNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var assemblyNum = Convert.ToUInt32(this.tbAssemblyNum.Text);
                if (assemblyNum >= 16777216)
                {
                    throw new Exception("Введенное число больше 16777215 (2^24-1)");
                }
                else
                {
                    ((Hart.UniversalCommands.UniversalDevice)this.HartDevice).C019_WriteAssemblyNum((int)assemblyNum);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
            }            
        }

        /// <summary>
        /// Points the three calibration views at the table for the selected type. The selected
        /// index serves both as the CalibrationType value and as the array index, matching the
        /// layout used in the HartDevice setter.
        /// </summary>
        private void CbCalibrationADCType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((SpecialDevice)this.HartDevice).SelectedCalibrationADC = (CalibrationType)((byte)this.cbCalibrationADCType.SelectedIndex);
            
            // The null checks matter because SelectionChanged can fire while InitializeComponent
            // is still building the tree, before controls declared later in the XAML exist.
            if (this.tbCalibrationADCTemperature != null)
            {
                this.tbCalibrationADCTemperature.DataContext =
                ((SpecialDevice)this.HartDevice).calibrationADC[this.cbCalibrationADCType.SelectedIndex];
                // UpdateLayout forces an immediate layout pass so the control reflects its new
                // DataContext at once.
                this.tbCalibrationADCTemperature.UpdateLayout();
            }

            if (this.nudCalibrationAdcCount != null)
            {
                this.nudCalibrationAdcCount.DataContext =
                    ((SpecialDevice)this.HartDevice).calibrationADC[this.cbCalibrationADCType.SelectedIndex];
                this.nudCalibrationAdcCount.UpdateLayout();
            }

            if (this.dgCalibrationADC != null)
            {
                this.dgCalibrationADC.DataContext =
                    ((SpecialDevice)this.HartDevice).calibrationADC[this.cbCalibrationADCType.SelectedIndex];
                this.dgCalibrationADC.UpdateLayout();
            }
        }
        private void BCalibrationADCReadRaw_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// IndexOf returns -1 when CurrentItem is null or not among Items, so the field falls back
        /// to "no row".
        /// </summary>
        private void DgCalibrationADC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            calibrationADCSelectedRow = this.dgCalibrationADC.Items.IndexOf(this.dgCalibrationADC.CurrentItem);
        }

        private void BCalibrationADCCalc_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadCalibrationADC_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)this.HartDevice).C214_ReadSensorSettings();
        }

        private void BWriteSensorSettings_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Reads device info via C015 and then the high alarm current via C207.
        /// </summary>
        private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            ((Hart.UniversalCommands.UniversalDevice)this.HartDevice).C015_ReadDeviceInfo();
            ((SpecialDevice)this.HartDevice).C207_ReadLoopErrorHighValue();
        }

        /// <summary>
        /// If C208 throws, C100 is never sent; the catch shows the error instead.
        /// </summary>
        private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The alarm current is written before the alarm level. Both fields are read
                // before the first write, so an empty level combo sends nothing.
                float alarmValue = TextParser.GetFloat(this.tbAlarmCurrentHighValue.Text);
                var alarmLevel = Enums.GetValueFromDescription<Enums.AlarmLevel>(this.cbLoopAlarmLevel.SelectedValue.ToString());
                ((SpecialDevice)this.HartDevice).C208_WriteLoopErrorHighValue(alarmValue);

                ((Hart.CommonCommands.CommonDevice)this.HartDevice).C100_WritePVAlarmCode(alarmLevel);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных уровня значения тока при высокой ошибке");
            }            
        }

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
            ((Hart.UniversalCommands.UniversalDevice)this.HartDevice).C003_ReadCurrent4Value();
        }

        private void bCalibWriteUID_Click(object sender, RoutedEventArgs e)
        {

        }

        private void dgInternalParams_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {

        }

        /// <summary>
        /// Vetoes editing of rows whose parameter is marked read-only. The row index from GetIndex
        /// is used directly as an index into InternalParams.Data, so grid rows must appear in the
        /// same order as that collection.
        /// </summary>
        private void dgInternalParams_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            int rowIndex = e.Row.GetIndex();
            if (((SpecialDevice)this.HartDevice).InternalParams.Data[rowIndex].IsReadOnly)
                e.Cancel = true;
        }

        /// <summary>
        /// Sends C205 for sensor 1, the same call as bResetAdjustInternal_Click.
        /// </summary>
        private void bResetAdjust_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)this.HartDevice).C205_ResetSensorAdjust(1);
        }
        /// <summary>
        /// Callback handed to UserCalibrationMeasure; the dialog decides when to call it and with
        /// which sensor number.
        /// </summary>
        private void ReadRawPV(int sensorNum)
        {
            ((SpecialDevice)this.HartDevice).C204_GetRawSensor(sensorNum);
        }

        /// <summary>
        /// Second callback for the dialog. IsZeroAdjust picks C202 for a zero point or C203 for a
        /// span point, and raw and etalon are passed through unchanged.
        /// </summary>
        private void AdjustPV(int sensorNum, bool IsZeroAdjust, float raw, float etalon)
        {
            if (IsZeroAdjust)
                ((SpecialDevice)this.HartDevice).C202_AdjustSensorZero(sensorNum, raw, etalon);
            else
                ((SpecialDevice)this.HartDevice).C203_AdjustSensorSpan(sensorNum, raw, etalon);
        }
        /// <summary>
        /// Opens the calibration dialog for a zero adjustment on sensor 1. ShowDialog blocks until
        /// it closes, and the device is given as DataContext so the dialog binds to the same object
        /// this page uses.
        /// </summary>
        private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
        {
            var _userCalibration = new UserCalibrationMeasure(IsZeroTarget: true, SensorNum: 1)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(this.ReadRawPV),
                Adjust = new UserCalibrationMeasure.AdjustHandler(this.AdjustPV),
            };
            _userCalibration.ShowDialog();
        }

        /// <summary>
        /// Same dialog set up for a span adjustment on sensor 1.
        /// </summary>
        private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
        {
            var _userCalibration = new UserCalibrationMeasure(IsZeroTarget: false, SensorNum: 1)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(this.ReadRawPV),
                Adjust = new UserCalibrationMeasure.AdjustHandler(this.AdjustPV),
            };
            _userCalibration.ShowDialog();
        }

        private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)this.HartDevice).C205_ResetSensorAdjust(1);
        }

        /// <summary>
        /// Same setup as bAdjustZeroInternal_Click, with zero target and sensor 1.
        /// </summary>
        private void bAdjustZero_Click(object sender, RoutedEventArgs e)
        {
            var _userCalibration = new UserCalibrationMeasure(IsZeroTarget: true, SensorNum: 1)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(this.ReadRawPV),
                Adjust = new UserCalibrationMeasure.AdjustHandler(this.AdjustPV),
            };
            _userCalibration.ShowDialog();
        }

        /// <summary>
        /// Same setup as bAdjustSpanInternal_Click, with span target and sensor 1.
        /// </summary>
        private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
        {
            var _userCalibration = new UserCalibrationMeasure(IsZeroTarget: false, SensorNum: 1)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(this.ReadRawPV),
                Adjust = new UserCalibrationMeasure.AdjustHandler(this.AdjustPV),
            };
            _userCalibration.ShowDialog();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
            ((Hart.UniversalCommands.UniversalDevice)this.HartDevice).C048_ReadAdditionalDeviceStatus();
        }

        /// <summary>
        /// Parses with the invariant culture, so the accepted range is 0 to 4294967295. Negative or
        /// larger values throw OverflowException and non-digits throw FormatException, and both are
        /// shown by the catch.
        /// </summary>
        private void bWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UInt32 devicePassword = Convert.ToUInt32(tbDeviceAccessPassword.Text, System.Globalization.CultureInfo.InvariantCulture);
                ((SpecialDevice)this.HartDevice).C213_Write_WriteProtection(((UInt32)devicePassword));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных пароля");
            }
        }

        /// <summary>
        /// Restart via C042 is sent only after Yes.
        /// </summary>
        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxResult.Yes == MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание",
                                                        MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
            {
                ((Hart.CommonCommands.CommonDevice)this.HartDevice).C042_DeviceReset();
            }
        }

        private void bFactoryReadSensorSettings_Click(object sender, RoutedEventArgs e)
        {

        }

        private void bFactoryWriteSensorSettings_Click(object sender, RoutedEventArgs e)
        {

        }

        private void bReadFilterUA_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)this.HartDevice).C225_ReadLoopFilter();
        }

        private void bWriteFilterUA_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // tbFilterUA is declared with ValueDataType Byte, so Value is unboxed as a byte;
                // an empty box gives null and the catch reports it.
                byte loopFilter = (byte)this.tbFilterUA.Value;
                ((SpecialDevice)this.HartDevice).C226_WriteLoopFilter(loopFilter);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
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

        private void bCalibrationTemperatureADCCalc_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bCalibrationTemperatureADCCalcAll_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bReadPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)this.HartDevice).C227_ReadPeakDetector();
        }

        private void bResetPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)this.HartDevice).C228_ResetPeakDetector();
        }

        private void dgCalibrationTemperatureADC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            calibrationTemperatureADCSelectedRow = this.dgCalibrationTemperatureADC.Items.IndexOf(this.dgCalibrationTemperatureADC.CurrentItem);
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

        private void bReadMeasureRangeSettingsFactory_Click(object sender, RoutedEventArgs e)
        {
        }

        private void bWriteMeasureRangeSettingsFactory_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Writes the PV units and, only when that succeeds, rereads PV, device info and sensor
        /// info so the displayed values are refreshed after the unit change.
        /// </summary>
        private void bWriteSi_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // No unit chosen throws into the catch, so nothing is written and the refresh
                // below is skipped.
                if (this.cbPVUnits.SelectedIndex == -1)
                {
                    throw new Exception("Выберите величину пересчета измеренного давления");
                }
                ((Hart.CommonCommands.CommonDevice)this.HartDevice).C044_WritePVUnits(Enums.GetValueFromDescription<Enums.UnitsCodes>(this.cbPVUnits.SelectedValue.ToString()));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных единиц измерения");
                // Without this return, the three reads below would also run after a failed or
                // skipped unit write.
                return;
            }
            ((Hart.UniversalCommands.UniversalDevice)this.HartDevice).C001_ReadPrimaryVariable();
            ((Hart.UniversalCommands.UniversalDevice)this.HartDevice).C015_ReadDeviceInfo();
            ((Hart.UniversalCommands.UniversalDevice)this.HartDevice).C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// Sends the typed value with DeviceVariableCommand.FixedValue; a parse error sends
        /// nothing.
        /// </summary>
        private void bSetPvSimulation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float fixedValue = TextParser.GetFloat(this.tbPVFixedValue.Text);
                ((SpecialDevice)this.HartDevice).C229_SetPVSimulationValue(DeviceVariableCommand.FixedValue, fixedValue);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи значения симуляции VP");
            }
            
        }

        /// <summary>
        /// Sends DeviceVariableCommand.Normal with a value of 0 to end the simulation set by
        /// bSetPvSimulation_Click.
        /// </summary>
        private void bDisablePvSimulation_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)this.HartDevice).C229_SetPVSimulationValue(DeviceVariableCommand.Normal, 0);
        }

        private void cbReadTrimZeroUser_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)this.HartDevice).C246_ReadTrimpot(TrimPotType.TRIMPOT_ZERO);
        }

        /// <summary>
        /// IsChecked is a nullable bool; GetValueOrDefault turns an indeterminate box into false,
        /// which is then written.
        /// </summary>
        private void cbWriteTrimZeroUser_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)this.HartDevice).C247_WriteTrimpot(TrimPotType.TRIMPOT_ZERO, this.cbTrimZeroActiveUser.IsChecked.GetValueOrDefault());
        }

        private void cbReadTrimSpanUser_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)this.HartDevice).C246_ReadTrimpot(TrimPotType.TRIMPOT_SPAN);
        }

        /// <summary>
        /// Same rule for the span trim pot: an indeterminate box writes false.
        /// </summary>
        private void cbWriteTrimSpanUser_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)this.HartDevice).C247_WriteTrimpot(TrimPotType.TRIMPOT_SPAN, this.cbTrimSpanActiveUser.IsChecked.GetValueOrDefault());
        }

        /// <summary>
        /// Forces the range through C224 after a Yes. Both bounds are parsed before the version
        /// check, so bad text is reported even on a device that would fail the check.
        /// </summary>
        private void bSetPVRangeForce_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxResult.Yes == MessageBox.Show("Вы уверены что хотите принудительно установить диапазон измерения устройства ?\r\n\r\nДанный метод игнорирует разрешенный диапазон из параметров сенсора", "Внимание",
               MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No))
            {
                try
                {
                    float pvLowerValue = TextParser.GetFloat(this.tbPVLowerValue.Text);
                    float pvUpperValue = TextParser.GetFloat(this.tbPVUpperValue.Text);

                    // Only the low six bits of SwVersion are compared. 0x4B gives 0x0B = 11 and
                    // passes; 0x0A gives 10 and throws, which the catch shows as an error.
                    if ((((Hart.UniversalCommands.UniversalDevice)this.HartDevice).SwVersion & 0x3F) >= 11)
                        ((SpecialDevice)this.HartDevice).C224_WriteForcePVRangeValue(pvLowerValue, pvUpperValue);
                    else
                        throw new Exception("Данная ф-ция реализована начиная с 11 версии ПО устройства");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                    Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
                }
            }
        }
    }
}
