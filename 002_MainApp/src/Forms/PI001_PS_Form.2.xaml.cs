/*
 * Code-behind for the transmitter panel. Each button handler reads control values, parses them and
 * sends one or more device commands through the object held in _hd, casting it to the universal,
 * common or special command view each call needs. Assigning HartDevice binds the
 * internal-parameter grid, registers the six calibration collections and the parameter list with
 * their own lock objects, runs a series of initial reads, and shows controls that depend on the
 * device revision. Write handlers share one pattern: parse inside try, send, and on any exception
 * show the message in a box and log an error. The factory tab is hidden from construction, and its
 * adjust buttons open a dialog that calls back into ReadRawPV and AdjustPV.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для PI001_PS_Form.xaml
    /// </summary>
    public partial class PI001_PS_Form : UserControl, IHartDevice
    {
        /// <summary>
        /// Свойство устройства
        /// </summary>
        public Hart.Device HartDevice
        {
            // Returns the last assigned device, or the default Hart.Device created by the field
            // initializer if nothing has been assigned yet.
            get
            {
                return _hd;
            }
            // The setter expects an object that is both a SpecialDevice and a UniversalDevice.
            // Each as-cast yields null for any other type, and the member access on that null then
            // throws NullReferenceException from inside the assignment.
            set
            {
                _hd = value;

                // The grid's ItemsSource is bound to Data, so pointing its DataContext at
                // InternalParams makes the grid list InternalParams.Data.
                dgInternalParams.DataContext = (_hd as Hart.SpecialCommands.SpecialDevice).InternalParams;

                // EnableCollectionSynchronization lets WPF accept changes to a bound collection
                // from threads other than the UI thread. Any code that changes the collection off
                // the UI thread must lock the same object. Each collection gets its own lock, so
                // work on one does not block another.
                BindingOperations.EnableCollectionSynchronization((_hd as Hart.SpecialCommands.SpecialDevice).InternalParams.Data, _lock);
                // Index order 0 to 5 of calibrationADC matches the item order of
                // cbCalibrationADCType, and the lock names follow that order.
                // CbCalibrationADCType_SelectionChanged indexes calibrationADC by SelectedIndex,
                // so the two orders must stay aligned.
                BindingOperations.EnableCollectionSynchronization((_hd as Hart.SpecialCommands.SpecialDevice).calibrationADC[0].CalibrationAdcData, _lockNothing);
                BindingOperations.EnableCollectionSynchronization((_hd as Hart.SpecialCommands.SpecialDevice).calibrationADC[1].CalibrationAdcData, _lockThermopair);
                BindingOperations.EnableCollectionSynchronization((_hd as Hart.SpecialCommands.SpecialDevice).calibrationADC[2].CalibrationAdcData, _lockCompenstion);
                BindingOperations.EnableCollectionSynchronization((_hd as Hart.SpecialCommands.SpecialDevice).calibrationADC[3].CalibrationAdcData, _lockResistance);
                BindingOperations.EnableCollectionSynchronization((_hd as Hart.SpecialCommands.SpecialDevice).calibrationADC[4].CalibrationAdcData, _lockPressure);
                BindingOperations.EnableCollectionSynchronization((_hd as Hart.SpecialCommands.SpecialDevice).calibrationADC[5].CalibrationAdcData, _lockCorrection);

                (_hd as Hart.SpecialCommands.SpecialDevice).C210_ReadDeviceAdditionalInfo();
                (_hd as Hart.UniversalCommands.UniversalDevice).C013_ReadTDD();

                (_hd as Hart.UniversalCommands.UniversalDevice).C001_ReadPrimaryVariable();
                (_hd as Hart.UniversalCommands.UniversalDevice).C002_ReadCurrentPercent();
                (_hd as Hart.UniversalCommands.UniversalDevice).C014_ReadPVSensorInfo();
                (_hd as Hart.UniversalCommands.UniversalDevice).C015_ReadDeviceInfo();
                (_hd as Hart.SpecialCommands.SpecialDevice).C214_ReadSensorSettings();

                // The sensor-malfunction bit is only read when DeviceRevision is 2 or higher; a
                // device with revision 0 or 1 skips the command.
                if ((_hd as Hart.UniversalCommands.UniversalDevice).DeviceRevision >= 2)
                {
                    (_hd as Hart.SpecialCommands.SpecialDevice).C222_ReadSensorMalfunctionBit();
                }

                // gbSimulationPV starts collapsed in the markup and is only ever made visible
                // here. Once a revision-3 device has been assigned, the group stays visible for
                // any device assigned later.
                if ((_hd as Hart.UniversalCommands.UniversalDevice).DeviceRevision >= 3)
                {
                    this.gbSimulationPV.Visibility = Visibility.Visible;
                }

            }
        }

        /// <summary>
        /// Initial value that the HartDevice setter replaces. It keeps the getter from returning
        /// null before the first assignment.
        /// </summary>
        private Hart.Device _hd = new Hart.Device();
        /// <summary>
        /// Lock for InternalParams.Data, registered in the HartDevice setter.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// The six locks below pair one-to-one with calibrationADC[0] through [5], in that index
        /// order.
        /// </summary>
        private object _lockNothing = new object();
        private object _lockThermopair = new object();
        private object _lockCompenstion = new object();
        private object _lockResistance = new object();
        private object _lockPressure = new object();
        private object _lockCorrection = new object();

        /// <summary>
        /// Position of the current item in dgCalibrationADC. It is -1 when no item is current and
        /// is set only by DgCalibrationADC_SelectionChanged.
        /// </summary>
        private int calibrationADCSelectedRow = -1;

        public PI001_PS_Form()
        {
            // InitializeComponent must run first, because the loop below fills cbPollingAddr,
            // which only exists once the markup has loaded.
            InitializeComponent();

            // Fills the polling-address combo with 0 through 63 in order, so SelectedIndex equals
            // the displayed address. BSetPollingAddr_Click sends SelectedIndex directly, so no
            // item may be inserted or reordered.
            for (int i = 0; i < 64; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = i.ToString();
                item.HorizontalAlignment = HorizontalAlignment.Center;
                cbPollingAddr.Items.Add(item);
            }

            // Disabled and collapsed together, so the tab is neither shown nor reachable by
            // keyboard. Nothing in this class turns it back on.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Collapsed;
        }

        // read TDD + read message
        private void ReadTTD_Click(object sender, RoutedEventArgs e)
        {
            (this.HartDevice as Hart.UniversalCommands.UniversalDevice).C013_ReadTDD();
            (this.HartDevice as Hart.UniversalCommands.UniversalDevice).C012_ReadMessage();
        }

        // write TDD + write message
        private void WriteTTD_Click(object sender, RoutedEventArgs e)
        {
            if (!dpDate.SelectedDate.HasValue)
            {
                MessageBox.Show("Выберете дату", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            (this.HartDevice as Hart.UniversalCommands.UniversalDevice).C018_WriteTDD(tbTag.Text, tbDescription.Text, dpDate.SelectedDate.Value);
            (this.HartDevice as Hart.UniversalCommands.UniversalDevice).C017_WriteMessage(tbMessage.Text);
        }

        /// <summary>
        /// Same three reads the HartDevice setter runs at load: primary variable, percent of range
        /// and PV sensor info. None of these read handlers writes to a control directly.
        /// </summary>
        private void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
        {
            (this.HartDevice as Hart.UniversalCommands.UniversalDevice).C001_ReadPrimaryVariable();
            (this.HartDevice as Hart.UniversalCommands.UniversalDevice).C002_ReadCurrentPercent();
            (this.HartDevice as Hart.UniversalCommands.UniversalDevice).C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// Re-reads device info and PV sensor info, the pair the setter also reads at load.
        /// </summary>
        private void BReadMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            (this.HartDevice as Hart.UniversalCommands.UniversalDevice).C015_ReadDeviceInfo();
            (this.HartDevice as Hart.UniversalCommands.UniversalDevice).C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// All three numbers are parsed before anything is sent, so bad text in any box aborts
        /// before the device changes. The transfer-function lookup, however, is evaluated only
        /// after range and damping have been written. A null SelectedValue therefore throws inside
        /// the catch block's scope after those two writes have already gone out.
        /// </summary>
        private void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from GetFloat lands in the catch below, which reports it and sends
                // nothing further.
                float PVLowerValue = Converters.TextParser.GetFloat(tbPVLowerValue.Text);
                float PVUpperValue = Converters.TextParser.GetFloat(tbPVUpperValue.Text);
                float PVDempferValue = Converters.TextParser.GetFloat(tbPVDempferValue.Text);
                
                (this.HartDevice as Hart.CommonCommands.CommonDevice).C035_WritePVRangeValue(PVLowerValue, PVUpperValue);
                (this.HartDevice as Hart.CommonCommands.CommonDevice).C034_WritePVDempferValue(PVDempferValue);
                (this.HartDevice as Hart.CommonCommands.CommonDevice).C047_WritePVTransferFunction(Hart.UniversalCommands.Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.TransferFunction>(cbTransferFunction.SelectedValue.ToString()));
            }
            catch (Exception ex)
            {
                // The exception text goes to the user and a fixed description goes to the log, so
                // the log entry does not contain the parse error itself.
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, $"Ошибка подготовки данных для записи параметров измерения");
                return;
            }
        }

        /// <summary>
        /// A single command with no arguments and no confirmation prompt.
        /// </summary>
        private void BSetCurrentAsMinimum_Click(object sender, RoutedEventArgs e)
        {
            (this.HartDevice as Hart.CommonCommands.CommonDevice).C037_SetPVLowerRange();
        }

        /// <summary>
        /// A single command with no arguments and no confirmation prompt, like
        /// BSetCurrentAsMinimum_Click.
        /// </summary>
        private void BSetCurrentAsMaximum_Click(object sender, RoutedEventArgs e)
        {
            (this.HartDevice as Hart.CommonCommands.CommonDevice).C036_SetPVUpperRange();
        }


        /// <summary>
        /// Sends 0.0 through C040. The panel uses that value to switch fixed-current mode off, the
        /// same value used by case 0 of BSetFixedSource_Click.
        /// </summary>
        private void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
        {
            (this.HartDevice as Hart.CommonCommands.CommonDevice).C040_SetFixedCurrentMode(0.0f);
        }

        /// <summary>
        /// The five fixed-current buttons share this handler and are told apart by their XAML Tag
        /// string.
        /// </summary>
        private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
        {
            // Convert.ToByte parses the Tag string; for example Tag "7" becomes 7 and selects 12.0
            // mA. A null Tag converts to 0 and disables fixed mode, while non-numeric text throws
            // FormatException, which nothing here catches.
            switch (Convert.ToByte((sender as Button).Tag))
            {
                // No button in the markup carries Tag 0, so this branch is reached only through a
                // null or "0" Tag.
                case 0:
                    (this.HartDevice as Hart.CommonCommands.CommonDevice).C040_SetFixedCurrentMode(0.0f);
                    break;
                // Tags 5 to 9 map in steps to 4, 8, 12, 16 and 20 mA.
                case 5:
                    (this.HartDevice as Hart.CommonCommands.CommonDevice).C040_SetFixedCurrentMode(4.0f);
                    break;
                case 6:
                    (this.HartDevice as Hart.CommonCommands.CommonDevice).C040_SetFixedCurrentMode(8.0f);
                    break;
                case 7:
                    (this.HartDevice as Hart.CommonCommands.CommonDevice).C040_SetFixedCurrentMode(12.0f);
                    break;
                case 8:
                    (this.HartDevice as Hart.CommonCommands.CommonDevice).C040_SetFixedCurrentMode(16.0f);
                    break;
                case 9:
                    (this.HartDevice as Hart.CommonCommands.CommonDevice).C040_SetFixedCurrentMode(20.0f);
                    break;
                // Any other tag value does nothing and sends no command.
                default:
                    break;
            }
        }

        /// <summary>
        /// The typed value is sent unchanged. There is no range check on the current here, so any
        /// float that parses is passed to C040.
        /// </summary>
        private void BSetSettedSource_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A parse failure throws here, before C040, so the device output is left as it
                // was.
                float newCurrent = Converters.TextParser.GetFloat(tbSettedSource.Text);
                (this.HartDevice as Hart.CommonCommands.CommonDevice).C040_SetFixedCurrentMode(newCurrent);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, $"Ошибка подготовки данных для установки фиксированного выхода");
                return;
            }
        }

        /// <summary>
        /// The default result is No, so pressing Enter or closing the box does not reset. C206 is
        /// sent only on an explicit Yes.
        /// </summary>
        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
               (this.HartDevice as Hart.SpecialCommands.SpecialDevice).C206_ResetToFactory();
            }
        }

        /// <summary>
        /// Sends the combo position as the polling address; the constructor's fill order makes that
        /// position equal the address shown.
        /// </summary>
        private void BSetPollingAddr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SelectedIndex is -1 when nothing is chosen. That case is routed into the shared
                // catch with a short message instead of sending anything.
                if (cbPollingAddr.SelectedIndex != -1)
                {
                    (this.HartDevice as Hart.UniversalCommands.UniversalDevice).C006_WritePollingAdr((byte)(cbPollingAddr.SelectedIndex));
                }
                else
                {
                    // Thrown only to reach the catch below, which shows this text in the error box
                    // and logs the fixed description.
                    throw new Exception("Номер канала");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, $"Ошибка подготовки данных номера канала устройства");
                return;
            }
        }

        /// <summary>
        /// The assembly number is limited to 24 bits before it is sent.
        /// </summary>
        private void BSetAssemblyNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Convert.ToUInt32 throws on empty, negative, non-numeric or over-range text, and
                // each of those ends in the catch.
                uint num = Convert.ToUInt32(tbAssemblyNum.Text);

                // Values of 2^24 or more are rejected, so 16777215 passes and 16777216 throws.
                // Because of this limit, the cast to int below cannot overflow.
                if (num >= 16777216)
                {
                    throw new Exception("Введенное число больше 16777215 (2^24-1)");
                }
                
                (this.HartDevice as Hart.UniversalCommands.UniversalDevice).C019_WriteAssemblyNum((int)num);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, $"Ошибка подготовки данных для установки номера сборки");
                return;
            }
        }

        /// <summary>
        /// Switches the calibration controls to the collection for the chosen calibration type. It
        /// also tells the device which type is selected, by casting the combo index to
        /// CalibrationType.
        /// </summary>
        private void CbCalibrationADCType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (this.HartDevice as Hart.SpecialCommands.SpecialDevice).SelectedCalibrationADC = (Hart.UniversalCommands.Enums.CalibrationType)(byte)cbCalibrationADCType.SelectedIndex;

            // The null checks cover the handler running before controls declared later in the
            // markup have been created.
            if (nudCalibrationAdcCount != null)
            {
                // The Correction type allows up to 10 points and every other type allows up to 5.
                // For example, choosing Correction lets nudCalibrationAdcCount reach 10.
                nudCalibrationAdcCount.Maximum = (this.HartDevice as Hart.SpecialCommands.SpecialDevice).SelectedCalibrationADC == Hart.UniversalCommands.Enums.CalibrationType.Correction ? 10 : 5;
            }

            if (tbCalibrationADCTemperature != null)
            {
                // Replacing DataContext re-resolves each control's bindings against calibrationADC
                // at the selected index. For the grid, this swaps which of the six
                // CalibrationAdcData collections its ItemsSource shows; UpdateLayout then forces a
                // layout pass immediately.
                tbCalibrationADCTemperature.DataContext = (this.HartDevice as Hart.SpecialCommands.SpecialDevice).calibrationADC[cbCalibrationADCType.SelectedIndex];
                tbCalibrationADCTemperature.UpdateLayout();
            }

            if (nudCalibrationAdcCount != null)
            {
                nudCalibrationAdcCount.DataContext = (this.HartDevice as Hart.SpecialCommands.SpecialDevice).calibrationADC[cbCalibrationADCType.SelectedIndex];
                nudCalibrationAdcCount.UpdateLayout();
            }

            if (dgCalibrationADC != null)
            {
                dgCalibrationADC.DataContext = (this.HartDevice as Hart.SpecialCommands.SpecialDevice).calibrationADC[cbCalibrationADCType.SelectedIndex];
                dgCalibrationADC.UpdateLayout();
            }
        }

        private void BCalibrationADCReadRaw_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void DgCalibrationADC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // IndexOf on CurrentItem gives the row position in the grid's items, or -1 when there
            // is no current item.
            this.calibrationADCSelectedRow = dgCalibrationADC.Items.IndexOf(dgCalibrationADC.CurrentItem);
        }

        private void BCalibrationADCCalc_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void BReadCalibrationADC_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Reads the sensor settings with the same C214 command the HartDevice setter runs at load.
        /// </summary>
        private void BReadSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            (this.HartDevice as Hart.SpecialCommands.SpecialDevice).C214_ReadSensorSettings();
        }

        /// <summary>
        /// The three combos are checked in order, and the first one without a selection shows its
        /// prompt and returns before any command is sent.
        /// </summary>
        private void BWriteSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            if (cbSensorType.SelectedIndex == -1)
            {
                MessageBox.Show("Выберете правильный тип ЧЭ");
                return;
            }

            if (cbSensorConnectionSheme.SelectedIndex == -1)
            {
                MessageBox.Show("Выберете правильный тип подключения ЧЭ");
                return;
            }

            if (cbSensorMathType.SelectedIndex == -1)
            {
                MessageBox.Show("Выберете правильный тип мат. ф-ции для двух ЧЭ");
                return;
            }

            // Each combo's SelectedValue text is mapped back to an enum value by its description.
            // All three lookups run before C215 is called, so a failed lookup sends nothing.
            try
            {
                (this.HartDevice as Hart.SpecialCommands.SpecialDevice).C215_WriteSensorSettings(Hart.UniversalCommands.Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.SensorType>((cbSensorType.SelectedValue.ToString())),
                                                Hart.UniversalCommands.Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.SensorConnectionScheme>(cbSensorConnectionSheme.SelectedValue.ToString()),
                                                Hart.UniversalCommands.Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.SensorMathType>(cbSensorMathType.SelectedValue.ToString()));
            }
            catch (Exception ex)
            {
                // The log text here mentions cable resistance, but the value sent comes from the
                // three sensor combos.
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, $"Ошибка подготовки данных для записи сопротивления кабеля");
                return;
            }
        }

        /// <summary>
        /// Reads device info first, then reads the sensor-malfunction bit only when SwVersion is 2
        /// or higher.
        /// </summary>
        private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            (this.HartDevice as Hart.UniversalCommands.UniversalDevice).C015_ReadDeviceInfo();

            if ((this.HartDevice as Hart.UniversalCommands.UniversalDevice).SwVersion >= 2)
            {
                (this.HartDevice as Hart.SpecialCommands.SpecialDevice).C222_ReadSensorMalfunctionBit();
            }
        }

        /// <summary>
        /// Sends three writes in order: the high alarm current, the alarm code, then the
        /// malfunction bit when SwVersion is at least 2. An exception stops the sequence at that
        /// point, and any earlier writes remain sent.
        /// </summary>
        private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parsed before any send, so bad text in this box leaves the device untouched.
                float AlarmCurrenHighValue = Converters.TextParser.GetFloat(tbAlarmCurrentHighValue.Text);

                (this.HartDevice as Hart.SpecialCommands.SpecialDevice).C208_WriteLoopErrorHighValue(AlarmCurrenHighValue);
                (this.HartDevice as Hart.CommonCommands.CommonDevice).C100_WritePVAlarmCode(Hart.UniversalCommands.Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.AlarmLevel>(cbLoopAlarmLevel.SelectedValue.ToString()));

                if ((this.HartDevice as Hart.UniversalCommands.UniversalDevice).SwVersion >= 2)
                {
                    // IsChecked.Value throws InvalidOperationException if IsChecked is null, and
                    // that exception is caught below.
                    bool bitValue = cbIsSensorMalfunctionBit.IsChecked.Value;
                    (this.HartDevice as Hart.SpecialCommands.SpecialDevice).C223_WriteSensorMalfunctionBit(bitValue);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, $"Ошибка подготовки данных уровня значения тока при высокой ошибке");
                return;
            }
        }

        /// <summary>
        /// Reads KVD set number 1.
        /// </summary>
        private void BReadKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            (this.HartDevice as Hart.SpecialCommands.SpecialDevice).C216_ReadKVD(1);
        }

        /// <summary>
        /// Only the controls ending in 0 (cbSensorCalcType0, tbKVDA0, tbKVDB0, tbKVDR0) are read
        /// and written as set 1; the controls ending in 1 are not used by this handler.
        /// </summary>
        private void BWriteKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {   
                // KVD_Num всегда = 1
                double A, B, R;

                // All three coefficients are parsed before C217 is called, so one bad box means
                // nothing is written.
                A = Converters.TextParser.GetDouble(tbKVDA0.Text);
                B = Converters.TextParser.GetDouble(tbKVDB0.Text);
                R = Converters.TextParser.GetDouble(tbKVDR0.Text);

                (this.HartDevice as Hart.SpecialCommands.SpecialDevice).C217_WriteKVD(1, Hart.UniversalCommands.Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.SensorCalcType>(cbSensorCalcType0.SelectedValue.ToString()), A, B, R);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, $"Ошибка подготовки данных для записи параметров КВД");
                return;
            }
        }

        // включение/отключение компенсации ХС
        private void BSetOffColdJunction_Click(object sender, RoutedEventArgs e)
        {
            // Two buttons, on the measure tab and the factory tab, share this handler. The current
            // IsCJEnabled value picks the direction: disabling asks for confirmation with No as
            // the default, while enabling is sent at once.
            if ((this.HartDevice as Hart.SpecialCommands.SpecialDevice).IsCJEnabled)
            {
                // Only an explicit Yes sends C218(false); any other answer leaves compensation on.
                if (MessageBox.Show("Вы уверены что хотите отключить компенсацию ХС термоэлектрического преобразователя?\r\n\r\nОна будет автоматически включена при перезапуске устройства", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    (this.HartDevice as Hart.SpecialCommands.SpecialDevice).C218_SetCJ(false);
                }
            }
            else
            {
                (this.HartDevice as Hart.SpecialCommands.SpecialDevice).C218_SetCJ(true);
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

        /// <summary>
        /// Sends C003 with no arguments and does not touch any control directly.
        /// </summary>
        private void bCalibReadCurrent4Value_Click(object sender, RoutedEventArgs e)
        {
            (this.HartDevice as Hart.UniversalCommands.UniversalDevice).C003_ReadCurrent4Value();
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
        /// Cancels editing of any row whose parameter is marked read-only, before the cell enters
        /// edit mode.
        /// </summary>
        private void dgInternalParams_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // The row's item is looked up in Data itself, so the index stays correct whether or
            // not the grid view is sorted or filtered.
            int index = ((System.Collections.IList)(this.HartDevice as Hart.SpecialCommands.SpecialDevice).InternalParams.Data).IndexOf(e.Row.Item);
            if ((this.HartDevice as Hart.SpecialCommands.SpecialDevice).InternalParams.Data[index].IsReadOnly)
            {
                e.Cancel = true;
            }
        }

        // корректировка измеренного значения ЧЭ0
        private void bResetAdjust_Click(object sender, RoutedEventArgs e)
        {
            (this.HartDevice as Hart.SpecialCommands.SpecialDevice).C205_ResetSensorAdjust(1);
        }

        /// <summary>
        /// Функция чтения входного значения
        /// </summary>
        private void ReadRawPV(int sensorNum)
        {
            (this.HartDevice as Hart.SpecialCommands.SpecialDevice).C204_GetRawSensor(sensorNum);
        }

        /// <summary>
        /// Функция корректировки
        /// </summary>
        private void AdjustPV(int sensorNum, bool IsZeroAdjust, float raw, float etalon)
        {
            // The flag selects between C202 (zero) and C203 (span). The raw reading and the
            // reference value are passed through unchanged for the given sensor.
            if (IsZeroAdjust)
            {
                (this.HartDevice as Hart.SpecialCommands.SpecialDevice).C202_AdjustSensorZero(sensorNum, raw, etalon);
            }
            else
            {
                (this.HartDevice as Hart.SpecialCommands.SpecialDevice).C203_AdjustSensorSpan(sensorNum, raw, etalon);
            }
        }

        /// <summary>
        /// Opens the calibration dialog for a zero adjustment of sensor 1. The dialog receives the
        /// device as its DataContext and the two methods above as callbacks for reading the raw
        /// input and applying the adjustment.
        /// </summary>
        private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
        {
            // The named arguments fix the adjustment kind and sensor number. The initializer then
            // hands over the callbacks before ShowDialog blocks until the dialog closes.
            new UserCalibrationMeasure(isZeroAdjust: true, sensorNum: 1)
            {
                // Setting Owner to the main window keeps the dialog above the main window and
                // minimizes it together with the main window.
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this.HartDevice,
                ReadRawPV = ReadRawPV,
                Adjust = AdjustPV
            }.ShowDialog();
        }

        /// <summary>
        /// Same as bAdjustZeroInternal_Click, except that isZeroAdjust is false, so AdjustPV sends
        /// the span command C203.
        /// </summary>
        private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
        {
            new UserCalibrationMeasure(isZeroAdjust: false, sensorNum: 1)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this.HartDevice,
                ReadRawPV = ReadRawPV,
                Adjust = AdjustPV
            }.ShowDialog();
        }

        /// <summary>
        /// Sends the same C205 reset for sensor 1 that bResetAdjust_Click sends.
        /// </summary>
        private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e)
        {
            (this.HartDevice as Hart.SpecialCommands.SpecialDevice).C205_ResetSensorAdjust(1);
        }

        // корректировка измеренного значения ЧЭ1
        private void bAdjustZero_Click(object sender, RoutedEventArgs e)
        {
            // Same dialog and arguments as bAdjustZeroInternal_Click: a zero adjustment on sensor
            // number 1.
            new UserCalibrationMeasure(isZeroAdjust: true, sensorNum: 1)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this.HartDevice,
                ReadRawPV = ReadRawPV,
                Adjust = AdjustPV
            }.ShowDialog();
        }

        /// <summary>
        /// Same dialog and arguments as bAdjustSpanInternal_Click: a span adjustment on sensor
        /// number 1.
        /// </summary>
        private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
        {
            new UserCalibrationMeasure(isZeroAdjust: false, sensorNum: 1)
            {
                Owner = System.Windows.Application.Current.MainWindow,
                DataContext = this.HartDevice,
                ReadRawPV = ReadRawPV,
                Adjust = AdjustPV
            }.ShowDialog();
        }


        /// <summary>
        /// Refreshes revision-dependent visibility each time the user switches to the special or
        /// current-output tab, so the controls follow whichever device is currently assigned.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from the combos, data grids and nested tab control
            // inside this tab control. Comparing OriginalSource limits the work to real switches
            // of the outer tabs.
            if (e.OriginalSource == this.tabControlGeneral)
            {
                if (this.tabSpecial.IsSelected)
                {
                    // The peak-detector group needs DeviceRevision 2 or higher. Hidden, unlike
                    // Collapsed, keeps the group's space in the layout.
                    gbPeakDetector.Visibility = (this.HartDevice as Hart.UniversalCommands.UniversalDevice).DeviceRevision >= 2 ? Visibility.Visible : Visibility.Hidden;
                }

                if (this.tabSource.IsSelected)
                {
                    // The malfunction-bit checkbox appears only for SwVersion 2 or higher, the
                    // same gate the loop-alarm read and write handlers use.
                    cbIsSensorMalfunctionBit.Visibility = (this.HartDevice as Hart.UniversalCommands.UniversalDevice).SwVersion >= 2 ? Visibility.Visible : Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Reads the additional device status with C048; no control is set directly here.
        /// </summary>
        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
            (this.HartDevice as Hart.UniversalCommands.UniversalDevice).C048_ReadAdditionalDeviceStatus();
        }

        /// <summary>
        /// Writes the access password to the device as an unsigned 32-bit number.
        /// </summary>
        private void bWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The password is parsed with InvariantCulture. Empty, negative, non-numeric or
                // over-range text throws, so the command is never sent.
                UInt32 password = Convert.ToUInt32(tbDeviceAccessPassword.Text, System.Globalization.CultureInfo.InvariantCulture);
                (this.HartDevice as Hart.SpecialCommands.SpecialDevice).C213_Write_WriteProtection(password);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, $"Ошибка подготовки данных пароля");
                return;
            }
        }

        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            // The default result is No, so C042 is sent only on an explicit Yes.
            if (MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                (this.HartDevice as Hart.CommonCommands.CommonDevice).C042_DeviceReset();
            }
        }

        /// <summary>
        /// Reads the peak detector with C227; no control is set directly here.
        /// </summary>
        private void bReadPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            (this.HartDevice as Hart.SpecialCommands.SpecialDevice).C227_ReadPeakDetector();
        }

        /// <summary>
        /// Resets the peak detector with C228, without asking for confirmation.
        /// </summary>
        private void bResetPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            (this.HartDevice as Hart.SpecialCommands.SpecialDevice).C228_ResetPeakDetector();
        }

        /// <summary>
        /// Puts the primary variable into simulation with the typed value, sent with the
        /// SetNewValue command.
        /// </summary>
        private void bSetPvSimulation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parsed before C229 is called, so unparsable text leaves the current simulation
                // state unchanged.
                float newValue = Converters.TextParser.GetFloat(tbPVFixedValue.Text);
                (this.HartDevice as Hart.SpecialCommands.SpecialDevice).C229_SetPVSimulationValue(Hart.UniversalCommands.Enums.DeviceVariableCommand.SetNewValue, newValue);
            }
            catch (Exception ex)
            {
                // Shows the exception text, then logs a fixed description of the failed simulation
                // write.
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, $"Ошибка подготовки данных для записи значения симуляции VP");
                return;
            }
        }

        /// <summary>
        /// Sends ResetToMeasuredValue with a value argument of 0, which returns the primary
        /// variable to its measured value.
        /// </summary>
        private void bDisablePvSimulation_Click(object sender, RoutedEventArgs e)
        {
            (this.HartDevice as Hart.SpecialCommands.SpecialDevice).C229_SetPVSimulationValue(Hart.UniversalCommands.Enums.DeviceVariableCommand.ResetToMeasuredValue, 0);
        }
    }
}
