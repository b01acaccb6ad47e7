/*
 * Backs a WPF user control that operates one HART device through the Hart command classes: it
 * binds grids and text boxes to collections held by the device object and maps each button to one
 * or more numbered device commands. Assigning HartDevice is the entry point: it wires data
 * contexts and cross-thread collection locks, then issues an initial batch of reads, so it must
 * happen before any button handler runs. Every handler casts the same stored device to
 * UniversalDevice, CommonDevice or SpecialDevice as the command needs. Write handlers parse input
 * fields, send commands, and on any exception show the message and log a fixed error text.
 */
using Hart;
using Hart.UniversalCommands;
using System;
using System.Windows.Controls;

using System.Windows.Data;
using MainApp.Converters;
using Xceed.Wpf.Toolkit;
using System.Globalization;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для PI001_UP_ISO_Form.xaml
    /// </summary>
    public partial class PI001_UP_ISO_Form : UserControl, IHartDevice
    {
        /// <summary>
        /// The assigned object must be usable as both SpecialDevice and UniversalDevice; otherwise
        /// an `as` cast yields null and the next member access throws NullReferenceException.
        /// Bindings and collection locks are set up before the read commands are issued, so data
        /// the reads put into these collections reaches controls that are already bound.
        /// </summary>
        public Device HartDevice { get { return _hd; }
            set {
                _hd = value;
                // The internal-parameters grid reads its rows from InternalParams, so a grid row
                // index matches an index into InternalParams.Data, which
                // dgInternalParams_BeginningEdit relies on.
                dgInternalParams.DataContext = (HartDevice as Hart.SpecialCommands.SpecialDevice).InternalParams;
                // EnableCollectionSynchronization lets WPF bindings use the collection while other
                // threads change it, provided those threads take the same lock object.
                BindingOperations.EnableCollectionSynchronization((HartDevice as Hart.SpecialCommands.SpecialDevice).InternalParams.Data, _lock);

                // Each of the six calibration collections gets its own lock object, indices 0 to 5
                // in a fixed pairing, so calibrationADC must hold at least six entries or this
                // throws.
                BindingOperations.EnableCollectionSynchronization((HartDevice as Hart.SpecialCommands.SpecialDevice).calibrationADC[0].CalibrationAdcData, _lockNothing);
                BindingOperations.EnableCollectionSynchronization((HartDevice as Hart.SpecialCommands.SpecialDevice).calibrationADC[1].CalibrationAdcData, _lockThermopair);
                BindingOperations.EnableCollectionSynchronization((HartDevice as Hart.SpecialCommands.SpecialDevice).calibrationADC[2].CalibrationAdcData, _lockCompenstion);
                BindingOperations.EnableCollectionSynchronization((HartDevice as Hart.SpecialCommands.SpecialDevice).calibrationADC[3].CalibrationAdcData, _lockResistance);
                BindingOperations.EnableCollectionSynchronization((HartDevice as Hart.SpecialCommands.SpecialDevice).calibrationADC[4].CalibrationAdcData, _lockPressure);
                BindingOperations.EnableCollectionSynchronization((HartDevice as Hart.SpecialCommands.SpecialDevice).calibrationADC[5].CalibrationAdcData, _lockCorrection);

                (_hd as Hart.SpecialCommands.SpecialDevice).C210_ReadDeviceAdditionalInfo();
                (_hd as Hart.UniversalCommands.UniversalDevice).C013_ReadTDD();
                (_hd as Hart.UniversalCommands.UniversalDevice).C001_ReadPrimaryVariable();
                (_hd as Hart.UniversalCommands.UniversalDevice).C002_ReadCurrentPercent();
                (_hd as Hart.UniversalCommands.UniversalDevice).C014_ReadPVSensorInfo();
                (_hd as Hart.UniversalCommands.UniversalDevice).C015_ReadDeviceInfo();
                (_hd as Hart.SpecialCommands.SpecialDevice).C214_ReadSensorSettings();

                // The sensor malfunction bit is read on connect only when DeviceRevision is 2 or
                // higher.
                if ((_hd as Hart.UniversalCommands.UniversalDevice).DeviceRevision >= 2)
                {
                    (_hd as Hart.SpecialCommands.SpecialDevice).C222_ReadSensorMalfunctionBit();
                }

                // The simulation group is switched to Visible here for revision 3 and above; this
                // setter has no branch that hides it.
                if((_hd as Hart.UniversalCommands.UniversalDevice).DeviceRevision >= 3)
                {
                    gbSimulationPV.Visibility = System.Windows.Visibility.Visible;
                }

            }
        }
        /// <summary>
        /// Holds a plain Device until the HartDevice setter replaces it with the connected device
        /// object.
        /// </summary>
        Device _hd = new Device();

        /// <summary>
        /// Lock shared with the device code for InternalParams.Data, passed in the HartDevice
        /// setter.
        /// </summary>
        object _lock = new object();

        /// <summary>
        /// One lock per calibration data collection, matched to calibrationADC entries 0 to 5 in
        /// the setter.
        /// </summary>
        object _lockNothing = new object();
        object _lockThermopair = new object();
        object _lockCompenstion = new object();
        object _lockResistance = new object();
        object _lockPressure = new object();
        object _lockCorrection = new object();

        public PI001_UP_ISO_Form()
        {
            // InitializeComponent must run first so that cbPollingAddr and tabFactory exist before
            // they are filled and hidden.
            InitializeComponent();

            // Fills the polling-address list with 64 items, "0" to "63", so an item's
            // SelectedIndex equals the address BSetPollingAddr_Click writes.
            for (int i = 0; i < 64; i++)
            {
                var item = new ComboBoxItem();
                item.Content = i.ToString();
                item.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                cbPollingAddr.Items.Add(item);
            }

            // The factory tab is both disabled and collapsed, so it takes no space and cannot be
            // selected.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Reads the tag, descriptor and date, then the message, into the device object whose
        /// fields the form is bound to.
        /// </summary>
        private void ReadTTD_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            (HartDevice as Hart.UniversalCommands.UniversalDevice).C013_ReadTDD();
            (HartDevice as Hart.UniversalCommands.UniversalDevice).C012_ReadMessage();
        }

        /// <summary>
        /// Writes tag, description and date in one command and the message in a second one.
        /// </summary>
        private void WriteTTD_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // DatePicker.SelectedDate is nullable; without this check the cast to DateTime below
            // would throw.
            if (dpDate.SelectedDate == null)
            {
                System.Windows.MessageBox.Show("Выберете дату");
                return;
            }
            (HartDevice as Hart.UniversalCommands.UniversalDevice).C018_WriteTDD(tbTag.Text, tbDescription.Text, (System.DateTime)dpDate.SelectedDate);
            (HartDevice as Hart.UniversalCommands.UniversalDevice).C017_WriteMessage(tbMessage.Text);
        }

        /// <summary>
        /// Refreshes the primary variable, loop current with percent of range, and sensor info in
        /// that order.
        /// </summary>
        private void BReadCurrentMeasure_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            (HartDevice as Hart.UniversalCommands.UniversalDevice).C001_ReadPrimaryVariable();//основная переменная
            (HartDevice as Hart.UniversalCommands.UniversalDevice).C002_ReadCurrentPercent();//ток и процент диапазона
            (HartDevice as Hart.UniversalCommands.UniversalDevice).C014_ReadPVSensorInfo();
        }
        

        /// <summary>
        /// Reads device settings and primary variable sensor limits used by the
        /// measurement-settings fields.
        /// </summary>
        private void BReadMeasureSettings_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            (HartDevice as Hart.UniversalCommands.UniversalDevice).C015_ReadDeviceInfo();//параметры устройства
            (HartDevice as Hart.UniversalCommands.UniversalDevice).C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// Sends range, damping and transfer function as three separate commands.
        /// </summary>
        private void BWriteMeasureSettings_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // All three numbers are parsed before any command is sent, so bad text in one
                // field sends nothing.
                var PVLowerValue = TextParser.GetFloat(tbPVLowerValue.Text);
                var PVUpperValue = TextParser.GetFloat(tbPVUpperValue.Text);
                var PVDempferValue = TextParser.GetFloat(tbPVDempferValue.Text);
                (HartDevice as Hart.CommonCommands.CommonDevice).C035_WritePVRangeValue(PVLowerValue, PVUpperValue);
                (HartDevice as Hart.CommonCommands.CommonDevice).C034_WritePVDempferValue(PVDempferValue);
                (HartDevice as Hart.CommonCommands.CommonDevice).C047_WritePVTransferFunction(Enums.GetValueFromDescription<Enums.TransferFunction>(cbTransferFunction.SelectedValue.ToString()));
            }
            catch(Exception ex)
            {
                // Shared error path: the exception text is shown to the user and a fixed message
                // is added to the log; the handler then returns normally.
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
            }
        }

        /// <summary>
        /// Asks the device to take its current measured value as the lower range value; no value is
        /// sent from the form.
        /// </summary>
        private void BSetCurrentAsMinimum_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            (HartDevice as Hart.CommonCommands.CommonDevice).C037_SetPVLowerRange();
        }

        private void BSetCurrentAsMaximum_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            (HartDevice as Hart.CommonCommands.CommonDevice).C036_SetPVUpperRange();
        }

        /// <summary>
        /// Sends 0 to the fixed-current command, the same value as tag 0 in BSetFixedSource_Click.
        /// </summary>
        private void BDisableFixedSource_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            (HartDevice as Hart.CommonCommands.CommonDevice).C040_SetFixedCurrentMode(0);
        }

        /// <summary>
        /// Several buttons share this handler and are told apart by their Tag, which is converted
        /// to a byte; a Tag that cannot convert throws, and a byte not listed does nothing.
        /// </summary>
        private void BSetFixedSource_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Example: a button with Tag "7" reaches case 7 and sends 12; tags 5 to 9 send 4, 8,
            // 12, 16 and 20.
            var tag = Convert.ToByte((sender as Button).Tag);
            switch (tag)
            {
                case 0:
                    (HartDevice as Hart.CommonCommands.CommonDevice).C040_SetFixedCurrentMode(0);
                    break;
                case 5:
                    (HartDevice as Hart.CommonCommands.CommonDevice).C040_SetFixedCurrentMode(4);
                    break;
                case 6:
                    (HartDevice as Hart.CommonCommands.CommonDevice).C040_SetFixedCurrentMode(8);
                    break;
                case 7:
                    (HartDevice as Hart.CommonCommands.CommonDevice).C040_SetFixedCurrentMode(12);
                    break;
                case 8:
                    (HartDevice as Hart.CommonCommands.CommonDevice).C040_SetFixedCurrentMode(16);
                    break;
                case 9:
                    (HartDevice as Hart.CommonCommands.CommonDevice).C040_SetFixedCurrentMode(20);
                    break;
            }
        }

        /// <summary>
        /// Sends whatever value the user typed to the same fixed-current command as the preset
        /// buttons.
        /// </summary>
        private void BSetSettedSource_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // A parse failure is caught below, so no command is sent.
                var val = TextParser.GetFloat(tbSettedSource.Text);
                (HartDevice as Hart.CommonCommands.CommonDevice).C040_SetFixedCurrentMode(val);
            }
            catch(Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
            }
        }

        /// <summary>
        /// The confirmation dialog defaults to No, so only an explicit Yes sends the reset command.
        /// </summary>
        private void BResetToFactory_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if(System.Windows.MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно", "Внимание", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes)
            {
                (HartDevice as Hart.SpecialCommands.SpecialDevice).C206_ResetToFactory();
            }
        }

        /// <summary>
        /// The selected index is sent as the address, which works because the list built in the
        /// constructor holds 0 to 63 in order.
        /// </summary>
        private void BSetPollingAddr_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // With nothing selected SelectedIndex is -1; the thrown exception goes to the
                // shared error path below.
                if(cbPollingAddr.SelectedIndex != -1)
                {
                    (HartDevice as Hart.UniversalCommands.UniversalDevice).C006_WritePollingAdr((byte)cbPollingAddr.SelectedIndex);
                }
                else
                {
                    throw new Exception("Номер канала");
                }
            }
            catch(Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных номера канала устройства");
            }
        }

        /// <summary>
        /// Parses and range-checks the assembly number before sending it.
        /// </summary>
        private void BSetAssemblyNumber_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Convert.ToUInt32 uses the current culture and throws on empty, non-numeric,
                // negative or too-large text, all caught below.
                uint assemblyNum = Convert.ToUInt32(tbAssemblyNum.Text);
                // 2^24 is 16777216, so 16777215 is the largest accepted value; the later cast to
                // int cannot overflow for anything that passes.
                if (assemblyNum >= (uint)Math.Pow(2, 24))
                {
                    throw new Exception("Введенное число больше 16777215 (2^24-1)");
                }

                (HartDevice as Hart.UniversalCommands.UniversalDevice).C019_WriteAssemblyNum((int)assemblyNum);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
            }
        }

        /// <summary>
        /// Index of the current row in the calibration grid, -1 when there is none; set only by
        /// DgCalibrationADC_SelectionChanged.
        /// </summary>
        int calibrationADCSelectedRow = -1;

        /// <summary>
        /// Selects the calibration type on the device and rebinds the temperature box, count
        /// control and grid to the matching calibrationADC entry, using the combo's index both as
        /// the enum value and as the list index.
        /// </summary>
        private void CbCalibrationADCType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            (HartDevice as Hart.SpecialCommands.SpecialDevice).SelectedCalibrationADC = (Hart.UniversalCommands.Enums.CalibrationType)(byte)cbCalibrationADCType.SelectedIndex;
            // This event can fire while the XAML is still loading, before the controls below
            // exist, hence the null checks.
            if (tbCalibrationADCTemperature != null)
            {
                tbCalibrationADCTemperature.DataContext = (HartDevice as Hart.SpecialCommands.SpecialDevice).calibrationADC[cbCalibrationADCType.SelectedIndex];
                // UpdateLayout forces a layout pass after the data context changes.
                tbCalibrationADCTemperature.UpdateLayout();
            }
            if (nudCalibrationAdcCount != null)
            {
                nudCalibrationAdcCount.DataContext = (HartDevice as Hart.SpecialCommands.SpecialDevice).calibrationADC[cbCalibrationADCType.SelectedIndex];
                nudCalibrationAdcCount.UpdateLayout();
            }
            if (dgCalibrationADC != null)
            {
                dgCalibrationADC.DataContext = (HartDevice as Hart.SpecialCommands.SpecialDevice).calibrationADC[cbCalibrationADCType.SelectedIndex];
                dgCalibrationADC.UpdateLayout();
            }
        }

        private void BCalibrationADCReadRaw_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void DgCalibrationADC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // IndexOf returns -1 when CurrentItem is null or not among Items, which keeps the -1
            // meaning no row.
            calibrationADCSelectedRow = dgCalibrationADC.Items.IndexOf(dgCalibrationADC.CurrentItem);
        }

        private void BCalibrationADCCalc_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void BReadCalibrationADC_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Reads sensor type, connection scheme and math type from the device.
        /// </summary>
        private void BReadSensorSettings_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            (HartDevice as Hart.SpecialCommands.SpecialDevice).C214_ReadSensorSettings();
        }

        private void BWriteSensorSettings_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // All three selections are checked before the try block, so the user gets a plain
            // message and nothing is logged.
            if(cbSensorType.SelectedIndex == -1)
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
            // Each combo's SelectedValue text is turned into its enum value by matching
            // descriptions; a text with no match throws and is caught below.
            try
            {
                (HartDevice as Hart.SpecialCommands.SpecialDevice).C215_WriteSensorSettings(Enums.GetValueFromDescription<Enums.SensorType>(cbSensorType.SelectedValue.ToString()),
                    Enums.GetValueFromDescription<Enums.SensorConnectionScheme>(cbSensorConnectionSheme.SelectedValue.ToString()),
                    Enums.GetValueFromDescription<Enums.SensorMathType>(cbSensorMathType.SelectedValue.ToString()));
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи сопротивления кабеля");
            }
        }

        /// <summary>
        /// Reads the device info and the sensor malfunction bit.
        /// </summary>
        private void BReadLoopAlarmLevel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            (HartDevice as Hart.UniversalCommands.UniversalDevice).C015_ReadDeviceInfo();
            (HartDevice as Hart.SpecialCommands.SpecialDevice).C222_ReadSensorMalfunctionBit();
        }

        /// <summary>
        /// Sends the high alarm current, the alarm level code and the malfunction bit as three
        /// commands in that order.
        /// </summary>
        private void BWriteLoopAlarmLevel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Only the current value is parsed before sending; the alarm-level and checkbox
                // conversions come after the first command, so a failure there leaves the high
                // value already written.
                var val = TextParser.GetFloat(tbAlarmCurrentHighValue.Text);
                (HartDevice as Hart.SpecialCommands.SpecialDevice).C208_WriteLoopErrorHighValue(val);
                (HartDevice as Hart.CommonCommands.CommonDevice).C100_WritePVAlarmCode(Enums.GetValueFromDescription<Enums.AlarmLevel>(cbLoopAlarmLevel.SelectedValue.ToString()));
                // IsChecked is bool?; a null state makes this cast throw, which is caught below.
                bool isBitSet = (bool)cbIsSensorMalfunctionBit.IsChecked;
                (HartDevice as Hart.SpecialCommands.SpecialDevice).C223_WriteSensorMalfunctionBit(isBitSet);
            }
            catch(Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных уровня значения тока при высокой ошибке");
            }
        }

        /// <summary>
        /// Turns simulation on with the typed value as the fixed primary variable.
        /// </summary>
        private void bSetPvSimulation_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                var value = TextParser.GetFloat(tbPVFixedValue.Text);
                (HartDevice as Hart.SpecialCommands.SpecialDevice).C229_SetPVSimulationValue(Hart.UniversalCommands.Enums.DeviceVariableCommand.Fixed, value);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи значения симуляции VP");
            }
        }

        /// <summary>
        /// Turns simulation off; the value 0 is passed because the command always takes a value.
        /// </summary>
        private void bDisablePvSimulation_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            (HartDevice as Hart.SpecialCommands.SpecialDevice).C229_SetPVSimulationValue(Hart.UniversalCommands.Enums.DeviceVariableCommand.Off, 0);
        }

        /// <summary>
        /// KVD reads and writes here always use sensor number 1.
        /// </summary>
        private void BReadKVDSettings_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            (HartDevice as Hart.SpecialCommands.SpecialDevice).C216_ReadKVD(1);
        }

        private void BWriteKVDSettings_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The three coefficients are parsed as doubles before the write, so a bad field
                // stops the handler before any command is sent.
                var a = TextParser.GetDouble(tbKVDA0.Text);
                var b = TextParser.GetDouble(tbKVDB0.Text);
                var R = TextParser.GetDouble(tbKVDR0.Text);

                (HartDevice as Hart.SpecialCommands.SpecialDevice).C217_WriteKVD(1, Enums.GetValueFromDescription<Enums.SensorCalcType>(cbSensorCalcType0.SelectedValue.ToString()), a, b, R);
            }
            catch(Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров КВД");
            }
        }

        /// <summary>
        /// Toggles cold-junction compensation based on the device's current IsCJEnabled flag.
        /// </summary>
        private void BSetOffColdJunction_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Turning compensation off needs a Yes in the dialog (default No); turning it on is
            // sent without asking.
            if ((HartDevice as Hart.SpecialCommands.SpecialDevice).IsCJEnabled)
            {
                if (System.Windows.MessageBox.Show("Вы уверены что хотите отключить компенсацию ХС термоэлектрического преобразователя?\r\n\r\nОна будет автоматически включена при перезапуске устройства", "Внимание", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes)
                {
                    (HartDevice as Hart.SpecialCommands.SpecialDevice).C218_SetCJ(false);
                }
            }
            else
            {
                (HartDevice as Hart.SpecialCommands.SpecialDevice).C218_SetCJ(true);
            }
        }

        private void BReadAtributeInternalParameter_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void BReadAllAtributesInternalParams_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void BReadInternalParamsCount_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void BReadValueInternalParameter_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void BReadAllValuesInternalParameter_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void BCalibSetLoopOutput_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void bCalibrateSource_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void bCalibWriteToFactory_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Reads the current value used on the calibration tab.
        /// </summary>
        private void bCalibReadCurrent4Value_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            (HartDevice as Hart.UniversalCommands.UniversalDevice).C003_ReadCurrent4Value();
        }

        private void bCalibSetSensorType_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void bCalibWriteUID_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void dgInternalParams_CellEditEnding(object sender, System.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
        }

        /// <summary>
        /// Stops editing of read-only internal parameters before the cell editor opens.
        /// </summary>
        private void dgInternalParams_BeginningEdit(object sender, System.Windows.Controls.DataGridBeginningEditEventArgs e)
        {
            // The row index works as a data index because the grid is bound to InternalParams in
            // the HartDevice setter.
            var index = e.Row.GetIndex();
            if ((HartDevice as Hart.SpecialCommands.SpecialDevice).InternalParams.Data[index].IsReadOnly)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Resets the user adjustment of sensor 1.
        /// </summary>
        private void bResetAdjust_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            (HartDevice as Hart.SpecialCommands.SpecialDevice).C205_ResetSensorAdjust(1);
        }

        /// <summary>
        /// Passed to the calibration dialog as its ReadRawPV callback so the dialog can ask for a
        /// raw sensor reading.
        /// </summary>
        private void ReadRawPV(int sensorNum)
        {
            (HartDevice as Hart.SpecialCommands.SpecialDevice).C204_GetRawSensor(sensorNum);
        }

        /// <summary>
        /// Passed to the calibration dialog as its Adjust callback; IsZeroAdjust picks the zero
        /// command, otherwise the span command, each with the raw and reference values.
        /// </summary>
        private void AdjustPV(int sensorNum, bool IsZeroAdjust, float raw, float etalon)
        {
            if(IsZeroAdjust)
            {
                (HartDevice as Hart.SpecialCommands.SpecialDevice).C202_AdjustSensorZero(sensorNum, raw, etalon);
            }
            else
            {
                (HartDevice as Hart.SpecialCommands.SpecialDevice).C203_AdjustSensorSpan(sensorNum, raw, etalon);
            }
        }

        private void bAdjustZeroInternal_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The zero dialog gets true and the span dialog false as the first constructor
            // argument; both receive the device as DataContext and the two callbacks above.
            UserCalibrationMeasure calibratinForm = new UserCalibrationMeasure(true, 1)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV),
                Adjust = new UserCalibrationMeasure.AdjustHandler(AdjustPV),
            };
            // ShowDialog blocks this handler until the dialog closes, and Owner keeps it over the
            // main window.
            calibratinForm.ShowDialog();
        }

        /// <summary>
        /// Opens the calibration dialog for span adjustment of sensor 1.
        /// </summary>
        private void bAdjustSpanInternal_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            UserCalibrationMeasure calibratinForm = new UserCalibrationMeasure(false, 1)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV),
                Adjust = new UserCalibrationMeasure.AdjustHandler(AdjustPV)
            };
            calibratinForm.ShowDialog();
        }

        /// <summary>
        /// Same command as bResetAdjust_Click, sensor 1.
        /// </summary>
        private void bResetAdjustInternal_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            (HartDevice as Hart.SpecialCommands.SpecialDevice).C205_ResetSensorAdjust(1);
        }

        /// <summary>
        /// Builds the same dialog with the same arguments as bAdjustZeroInternal_Click.
        /// </summary>
        private void bAdjustZero_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            UserCalibrationMeasure calibratinForm = new UserCalibrationMeasure(true, 1)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV),
                Adjust = new UserCalibrationMeasure.AdjustHandler(AdjustPV),
            };
            calibratinForm.ShowDialog();
        }

        /// <summary>
        /// Builds the same dialog with the same arguments as bAdjustSpanInternal_Click.
        /// </summary>
        private void bAdjustSpan_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            UserCalibrationMeasure calibratinForm = new UserCalibrationMeasure(false, 1)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = HartDevice,
                ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV),
                Adjust = new UserCalibrationMeasure.AdjustHandler(AdjustPV)
            };
            calibratinForm.ShowDialog();
        }

        /// <summary>
        /// SelectionChanged is a routed event, so selection changes in combos, grids and nested
        /// tabs bubble up here too.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only a change of the top-level tab control is handled; the check drops events
            // bubbled from inner selectors.
            if(e.OriginalSource == tabControlGeneral)
            {
                if(tabSpecial.IsSelected)
                {
                    // The peak detector group shows for revision 2 and above; Hidden keeps its
                    // layout space, unlike Collapsed.
                    gbPeakDetector.Visibility = (HartDevice as Hart.UniversalCommands.UniversalDevice).DeviceRevision >= 2 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                }
                if(tabSource.IsSelected)
                {
                    // This checkbox is gated on SwVersion rather than DeviceRevision.
                    cbIsSensorMalfunctionBit.Visibility = (HartDevice as Hart.UniversalCommands.UniversalDevice).SwVersion >= 2 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Reads the additional device status.
        /// </summary>
        private void bReadAdditionalStatus_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            (HartDevice as Hart.UniversalCommands.UniversalDevice).C048_ReadAdditionalDeviceStatus();
        }

        /// <summary>
        /// Parses the password as an unsigned 32-bit integer and writes it as the write-protection
        /// value.
        /// </summary>
        private void bWriteDeviceAccessPassword_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Invariant culture makes parsing independent of the user's locale; text that is
                // not an unsigned 32-bit number throws and is caught below.
                uint pass = Convert.ToUInt32(tbDeviceAccessPassword.Text, CultureInfo.InvariantCulture);
                (HartDevice as Hart.SpecialCommands.SpecialDevice).C213_Write_WriteProtection(pass);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных пароля");
            }
        }

        /// <summary>
        /// Restarts the device only after an explicit Yes; the dialog's default button is No.
        /// </summary>
        private void bDeviceReset_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (System.Windows.MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes)
            {
                (HartDevice as Hart.CommonCommands.CommonDevice).C042_DeviceReset();
            }
        }

        /// <summary>
        /// Reads the peak detector values.
        /// </summary>
        private void bReadPeakDetector_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            (HartDevice as Hart.SpecialCommands.SpecialDevice).C227_ReadPeakDetector();
        }

        /// <summary>
        /// Resets the peak detector on the device.
        /// </summary>
        private void bResetPeakDetector_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            (HartDevice as Hart.SpecialCommands.SpecialDevice).C228_ResetPeakDetector();
        }
    }
}
