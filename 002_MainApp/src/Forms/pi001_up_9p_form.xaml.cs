/*
 * A WPF control for one HART device. Setting HartDevice binds the internal-parameter grid and
 * registers locks on the device's collections. It then sends a first set of read commands:
 * additional info, tag/descriptor/date, primary variable, current percent, sensor info, device
 * info and sensor settings. Click handlers cast the stored device to UniversalDevice, CommonDevice
 * or SpecialDevice and send one or more numbered commands. Write handlers parse the text and combo
 * fields first, and a catch block turns any failure into a message box and a log entry. The zero
 * and span adjustment buttons open a modal UserCalibrationMeasure dialog and pass it this form's
 * ReadRawPV and AdjustPV as callbacks.
 */
using Hart;
using Hart.UniversalCommands;
using MainApp.LEDControl;
using MainApp;
using MainApp.Converters;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Xceed.Wpf.Toolkit;


namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для PI001_UP_9P_Form.xaml
    /// </summary>
    public partial class PI001_UP_9P_Form : UserControl, IHartDevice
    {
        /// <summary>
        /// Ссылка на Hart-Device
        /// </summary>
        public Hart.Device HartDevice
        {
            // The getter only returns the stored field. All binding and the first reads happen in
            // the setter, so they run again each time a new device is assigned.
            get => _hd;
            set
            {
                // The field is stored first because the lines below read the device back through
                // the HartDevice getter. Without this they would bind to the old device.
                _hd = value;

                // The grid's DataContext is the device's InternalParams object.
                // dgInternalParams_BeginningEdit later uses a grid row index to look up an entry
                // in its Data collection.
                dgInternalParams.DataContext = ((Hart.SpecialCommands.SpecialDevice)HartDevice).InternalParams;

                // EnableCollectionSynchronization lets WPF bindings read a collection that other
                // threads change, provided those threads lock the same object. For the internal
                // parameter Data collection that object is _lock.
                BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).InternalParams.Data, _lock);


                // Each of the four calibration ADC collections, at indices 0 to 3, gets its own
                // lock object. CbCalibrationADCType_SelectionChanged later uses the same indices
                // to pick which entry the calibration controls show.
                BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).calibrationADC[0].CalibrationAdcData, _lockNothing );
                BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).calibrationADC[1].CalibrationAdcData, _lockThermopair);
                BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).calibrationADC[2].CalibrationAdcData, _lockCompenstion);
                BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).calibrationADC[3].CalibrationAdcData, _lockResistance);

              
                ((Hart.SpecialCommands.SpecialDevice)_hd).C210_ReadDeviceAdditionalInfo();
                ((Hart.UniversalCommands.UniversalDevice)_hd).C013_ReadTDD();
                ((Hart.UniversalCommands.UniversalDevice)_hd).C001_ReadPrimaryVariable();
                ((Hart.UniversalCommands.UniversalDevice)_hd).C002_ReadCurrentPercent();
                ((Hart.UniversalCommands.UniversalDevice)_hd).C014_ReadPVSensorInfo();
                ((Hart.UniversalCommands.UniversalDevice)_hd).C015_ReadDeviceInfo();
                ((Hart.SpecialCommands.SpecialDevice)_hd).C214_ReadSensorSettings();
            }
        }

        /// <summary>
        /// Ссылка на Hart-Device
        /// </summary>
        private Hart.Device _hd = new Hart.Device();

        /// <summary>
        /// Объект для блокировки доступа к памяти (Calibration ADC)
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// Each of these four lock objects is registered for exactly one calibrationADC collection
        /// in the HartDevice setter. WPF locks on that instance whenever it reads the matching
        /// collection.
        /// </summary>
        private object _lockNothing = new object();
        private object _lockThermopair = new object();
        private object _lockCompenstion = new object(); 
        private object _lockResistance = new object();

        /// <summary>
        /// Holds the row index last selected in the calibration ADC grid. It starts at -1, which
        /// also means no row is selected, and DgCalibrationADC_SelectionChanged updates it.
        /// </summary>
        private int calibrationADCSelectedRow = -1;

        /// <summary>
        /// Конструктор формы
        /// </summary>
        public PI001_UP_9P_Form()
        {
            // InitializeComponent has to run first because it creates cbPollingAddr and
            // tabFactory, which the following lines use.
            InitializeComponent();

            // Adds polling addresses 0 to 63 in order, so each item's position equals its address.
            // BSetPollingAddr_Click depends on this and sends SelectedIndex as the address: the
            // fifth item, index 4, sends address 4.
            for (int i = 0; i < 64; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = i.ToString();
                item.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                cbPollingAddr.Items.Add(item);
            }

            // The factory tab is both disabled and collapsed, so at construction it can neither be
            // reached nor seen.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Чтение даты, тега и сообщения
        /// </summary>
        private void ReadTTD_Click(object sender, RoutedEventArgs e)
        {
            ((Hart.UniversalCommands.UniversalDevice)HartDevice).C013_ReadTDD();
            ((Hart.UniversalCommands.UniversalDevice)HartDevice).C012_ReadMessage();
        }
        /// <summary>
        /// Запись даты, тега и сообщения
        /// </summary>
        private void WriteTTD_Click(object sender, RoutedEventArgs e)
        {
            // SelectedDate is nullable, and reading .Value on it would throw without this check.
            // When it is empty, nothing is written. Otherwise the tag, descriptor and date are
            // written first, then the message.
            if (dpDate.SelectedDate == null)
            {
                System.Windows.MessageBox.Show("Выберете дату");
                return;
            }
            ((Hart.UniversalCommands.UniversalDevice)HartDevice).C018_WriteTDD(tbTag.Text, tbDescription.Text, dpDate.SelectedDate.Value);
            ((Hart.UniversalCommands.UniversalDevice)HartDevice).C017_WriteMessage(tbMessage.Text);
        }
        /// <summary>
        /// Чтение текущего измерения
        /// </summary>
        private void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
        {
            ((Hart.UniversalCommands.UniversalDevice)HartDevice).C001_ReadPrimaryVariable();
            ((Hart.UniversalCommands.UniversalDevice)HartDevice).C002_ReadCurrentPercent();
            ((Hart.UniversalCommands.UniversalDevice)HartDevice).C009_ReadDeviceVariablesWStatus(new byte[] { 246, 247, 248, 249, 4, 5, 244, 245 });
            ((Hart.UniversalCommands.UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// Чтение настроек измерений
        /// </summary>
        private void BReadMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            ((Hart.UniversalCommands.UniversalDevice)HartDevice).C015_ReadDeviceInfo();
            ((Hart.UniversalCommands.UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// Запись настроек измерений
        /// </summary>
        private void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            // Any parse failure on the three fields or an empty transfer function shows a message
            // and writes nothing. The writes go out in order: range, then damping, then transfer
            // function.
            try
            {
                float InMin, InMax, InDamp;
                InMin = TextParser.GetFloat(tbPVLowerValue.Text);
                InMax = TextParser.GetFloat(tbPVUpperValue.Text);
                InDamp = TextParser.GetFloat(tbPVDempferValue.Text);
                // If nothing is selected in the combo, SelectedValue is null and ToString throws.
                // That happens before any write, so the catch reports it and nothing is sent. The
                // selected text is turned back into an enum value by its description.
                var transferFunction = Enums.GetValueFromDescription<Enums.TransferFunction>(cbTransferFunction.SelectedValue.ToString());

                ((Hart.CommonCommands.CommonDevice)HartDevice).C035_WritePVRangeValue(InMin, InMax);
                ((Hart.CommonCommands.CommonDevice)HartDevice).C034_WritePVDempferValue(InDamp);
                ((Hart.CommonCommands.CommonDevice)HartDevice).C047_WritePVTransferFunction(transferFunction);
            }
            catch (Exception ex)
            {
                // The message box shows the exception's own text, while the log records only a
                // fixed description of which write failed. The same pairing is used by every write
                // handler below.
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
            }
        }
        /// <summary>
        /// Установка текущего значения в качестве минимального
        /// </summary>
        private void BSetCurrentAsMinimum_Click(object sender, RoutedEventArgs e)
        {
            ((Hart.CommonCommands.CommonDevice)HartDevice).C037_SetPVLowerRange();
        }
        /// <summary>
        /// Установка текущего значения в качестве максимального
        /// </summary>
        private void BSetCurrentAsMaximum_Click(object sender, RoutedEventArgs e)
        {
            ((Hart.CommonCommands.CommonDevice)HartDevice).C036_SetPVUpperRange();
        }

        /// <summary>
        /// Отключение режима фиксированного выхода
        /// </summary>
        private void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
        {
            ((Hart.CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(0);
        }

        /// <summary>
        /// Установка режима фиксированного выхода на один из предустановленных уровней
        /// </summary>
        private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag selects a preset fixed output value. Tag 0 sends 0, tags 5 to 8
            // send 4, 8, 12 and 16, and tag 9 sends 20. For example, a button tagged 7 sends 12.
            // Any other number sends nothing, and a Tag that cannot be converted to a byte makes
            // Convert.ToByte throw.
            switch (Convert.ToByte(((Button)sender).Tag))
            {
                // Tag 0 sends the same value 0 that BDisableFixedSource_Click sends.
                case 0: 
                    ((Hart.CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(0);
                    break;
                case 9:
                    ((Hart.CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(20);
                    break;
                case 5:
                    ((Hart.CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(4);
                    break;
                case 6:
                    ((Hart.CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(8);
                    break;
                case 7:
                    ((Hart.CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(12);
                    break;
                case 8:
                    ((Hart.CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(16);
                    break;
            }
        }
        /// <summary>
        /// Устновка режима фиксированного выхода на некоторое значение
        /// </summary>
        private void BSetSettedSource_Click(object sender, RoutedEventArgs e)
        {
            // The typed value goes to C040 unchanged, with no range check in this handler. A parse
            // failure is caught and reported, and nothing is sent.
            try
            {
                float source = TextParser.GetFloat(tbSettedSource.Text);
                ((Hart.CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(source);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
            }
        }

        /// <summary>
        /// Сброс устройства на заводские настройки
        /// </summary>
        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            // The default result is No, and C206 is sent only when the user answers Yes.
            if (System.Windows.MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно"
             , "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                ((Hart.SpecialCommands.SpecialDevice)HartDevice).C206_ResetToFactory();
            }
        }

        /// <summary>
        /// Запись адреса опроса
        /// </summary>
        private void BSetPollingAddr_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SelectedIndex is -1 when nothing is chosen. Otherwise it equals the address,
                // because the constructor added items 0 to 63 in order, and it fits in a byte.
                if (cbPollingAddr.SelectedIndex != -1)
                {
                    ((Hart.UniversalCommands.UniversalDevice)HartDevice).C006_WritePollingAdr((byte)cbPollingAddr.SelectedIndex);
                }
                else
                {
                    // Throwing here sends an empty selection through the same catch as other
                    // errors, so it is shown and logged in the same way.
                    throw new Exception("Номер канала");
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных номера канала устройства");
            }
        }

        /// <summary>
        /// Установить номер производства
        /// </summary>
        private void BSetAssemblyNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Convert.ToUInt32 uses the current culture and throws on text that is negative,
                // non-numeric or above the unsigned 32-bit range. Each of those cases ends in the
                // catch.
                uint AssemblyNumber = System.Convert.ToUInt32(tbAssemblyNum.Text);
                // The assembly number must fit in 24 bits. 16777215 is accepted and 16777216 is
                // rejected. After this check the cast to int below cannot change the value.
                if (AssemblyNumber > 0xFFFFFF) throw new Exception("Введенное число больше 16777215 (2^24-1)");
                ((Hart.UniversalCommands.UniversalDevice)HartDevice).C019_WriteAssemblyNum((int)AssemblyNumber);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
            }
        }

        /// <summary>
        /// Смена типа калибруемого АЦП
        /// </summary>
        private void CbCalibrationADCType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((Hart.SpecialCommands.SpecialDevice)HartDevice).SelectedCalibrationADC = (Hart.UniversalCommands.Enums.CalibrationType)(byte)cbCalibrationADCType.SelectedIndex;

            // This handler can fire while the XAML is still loading, before these later controls
            // exist, so each one is null-checked before use. The line above casts SelectedIndex to
            // byte first, so an index of -1 becomes 255 before the enum conversion.
            if (tbCalibrationADCTemperature != null)
            {
                // The temperature box, the count spinner and the grid all bind to the same
                // calibrationADC entry, chosen by the combo index 0 to 3. These are the same
                // entries whose collections got locks in the HartDevice setter.
                tbCalibrationADCTemperature.DataContext = ((Hart.SpecialCommands.SpecialDevice)HartDevice).calibrationADC[cbCalibrationADCType.SelectedIndex];
                tbCalibrationADCTemperature.UpdateLayout();
            }

            if (nudCalibrationAdcCount != null)
            {
                nudCalibrationAdcCount.DataContext = ((Hart.SpecialCommands.SpecialDevice)HartDevice).calibrationADC[cbCalibrationADCType.SelectedIndex];
                nudCalibrationAdcCount.UpdateLayout();
            }
            if (dgCalibrationADC != null)
            {
                dgCalibrationADC.DataContext = ((Hart.SpecialCommands.SpecialDevice)HartDevice).calibrationADC[cbCalibrationADCType.SelectedIndex];
                dgCalibrationADC.UpdateLayout();
            }

        }

        private void BCalibrationADCReadRaw_Click(object sender, RoutedEventArgs e)
        {
        }

        private void DgCalibrationADC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The index is looked up from the grid's CurrentItem, not from the event arguments.
            // IndexOf gives -1 when there is no current item.
            calibrationADCSelectedRow = dgCalibrationADC.Items.IndexOf(dgCalibrationADC.CurrentItem);
        }

        private void BCalibrationADCCalc_Click(object sender, RoutedEventArgs e)
        {

        }
        private void BReadCalibrationADC_Click(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Чтение свойств датчика
        /// </summary>
        private void BReadSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            ((Hart.SpecialCommands.SpecialDevice)HartDevice).C214_ReadSensorSettings();
        }
        /// <summary>
        /// Запись свойств датчика
        /// </summary>
        private void BWriteSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            // The three combos are checked in order, and the first one without a selection shows
            // its message and returns. No parsing or writing happens until all three are selected.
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
                // Both cable resistances are parsed before C215 is built. A bad number therefore
                // ends in the catch and no sensor settings are sent.
                float cableResistance1 = TextParser.GetFloat(tbCableResistance1.Text);
                float cableResistance2 = TextParser.GetFloat(tbCableResistance2.Text);

                ((Hart.SpecialCommands.SpecialDevice)HartDevice).C215_WriteSensorSettings(Enums.GetValueFromDescription<Enums.SensorType>(cbSensorType.SelectedValue.ToString()),
                                                                                          Enums.GetValueFromDescription<Enums.SensorConnectionScheme>(cbSensorConnectionSheme.SelectedValue.ToString()),
                                                                                          Enums.GetValueFromDescription<Enums.SensorMathType>(cbSensorMathType.SelectedValue.ToString()),
                                                                                          cableResistance1, cableResistance2);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи сопротивления кабеля");
            }
        }

        /// <summary>
        /// Чтение уровня выхода при ошибки
        /// </summary>
        private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            ((Hart.UniversalCommands.UniversalDevice)HartDevice).C015_ReadDeviceInfo();
            ((Hart.SpecialCommands.SpecialDevice)HartDevice).C207_ReadLoopErrorHighValue();
        }

        /// <summary>
        /// Запись уровня выхода при ошибке
        /// </summary>
        private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float AlarmHigh;
                // The high alarm current is written before the alarm level code; both are read
                // first, so a bad field writes nothing.
                AlarmHigh = TextParser.GetFloat(tbAlarmCurrentHighValue.Text);
                var alarmLevel = Enums.GetValueFromDescription<Enums.AlarmLevel>(cbLoopAlarmLevel.SelectedValue.ToString());
                ((Hart.SpecialCommands.SpecialDevice)HartDevice).C208_WriteLoopErrorHighValue(AlarmHigh);
                ((Hart.CommonCommands.CommonDevice)HartDevice).C100_WritePVAlarmCode(alarmLevel);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных уровня значения тока при высокой ошибке");
            }
        }

        /// <summary>
        /// Чтение настроек КВД
        /// </summary>
        private void BReadKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            ((Hart.SpecialCommands.SpecialDevice)HartDevice).C216_ReadKVD((byte)1);
            ((Hart.SpecialCommands.SpecialDevice)HartDevice).C216_ReadKVD((byte)2);
        }

        /// <summary>
        /// Запись настроек КВД
        /// </summary>
        private void BWriteKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The coefficients are parsed as double, unlike the float fields in the other
                // write handlers, and are passed to C217 as doubles.
                double KVDA0, KVDB0, KVDR0, KVDA1, KVDB1, KVDR1;

                // All six coefficients and both calculation types are read before either C217
                // write is sent, so a bad field leaves both sensors untouched.
                KVDA0 = TextParser.GetDouble(tbKVDA0.Text);
                KVDB0 = TextParser.GetDouble(tbKVDB0.Text);
                KVDR0 = TextParser.GetDouble(tbKVDR0.Text);

                KVDA1 = TextParser.GetDouble(tbKVDA1.Text);
                KVDB1 = TextParser.GetDouble(tbKVDB1.Text);
                KVDR1 = TextParser.GetDouble(tbKVDR1.Text);

                // The fields numbered 0 are written to sensor 1 and the fields numbered 1 to
                // sensor 2. These are the same two sensor numbers the KVD read handler requests.
                var calcType0 = Enums.GetValueFromDescription<Enums.SensorCalcType>(cbSensorCalcType0.SelectedValue.ToString());
                var calcType1 = Enums.GetValueFromDescription<Enums.SensorCalcType>(cbSensorCalcType1.SelectedValue.ToString());
                ((Hart.SpecialCommands.SpecialDevice)HartDevice).C217_WriteKVD((byte)1, calcType0, KVDA0, KVDB0, KVDR0);
                ((Hart.SpecialCommands.SpecialDevice)HartDevice).C217_WriteKVD((byte)2, calcType1, KVDA1, KVDB1, KVDR1);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров КВД");
            }
        }

        /// <summary>
        /// Выключение компенсации холодного спая
        /// </summary>
        private void BSetOffColdJunction_Click(object sender, RoutedEventArgs e)
        {

            // The button works as a toggle based on the device object's IsCJEnabled value. Turning
            // compensation off needs a Yes in the confirmation box, while turning it on is sent
            // with no prompt. The prompt text says the device turns it back on after a restart.
            if (((Hart.SpecialCommands.SpecialDevice)HartDevice).IsCJEnabled)
            {
                if (System.Windows.MessageBox.Show("Вы уверены что хотите отключить компенсацию ХС термоэлектрического преобразователя?\r\n\r\nОна будет автоматически включена при перезапуске устройства"
                    , "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    ((Hart.SpecialCommands.SpecialDevice)HartDevice).C218_SetCJ(false);
                }
            }
            else
            {
                ((Hart.SpecialCommands.SpecialDevice)HartDevice).C218_SetCJ(true);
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
        /// Sends the C003 read and nothing else. The command's result is kept on the device object.
        /// </summary>
        private void bCalibReadCurrent4Value_Click(object sender, RoutedEventArgs e)
        {
            ((Hart.UniversalCommands.UniversalDevice)HartDevice).C003_ReadCurrent4Value();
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

        private void dgInternalParams_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // The grid row index is used directly as an index into InternalParams.Data. This
            // assumes the grid shows Data in its own order with no sorting or filtering.
            int index = e.Row.GetIndex();
            if (((Hart.SpecialCommands.SpecialDevice)HartDevice).InternalParams.Data[index].IsReadOnly)
            {
                // Cancelling BeginningEdit stops any cell of a read-only parameter from being
                // edited in the grid.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Sends C205 for sensor 1 or 2. Four buttons share this method: the plain and Internal
        /// buttons for each sensor pass the same sensor number.
        /// </summary>
        private void ResetAdjust(int sensorNum)
        {
            ((Hart.SpecialCommands.SpecialDevice)HartDevice).C205_ResetSensorAdjust(sensorNum);
        }

        private void bResetAdjust_Click(object sender, RoutedEventArgs e)
        {
            ResetAdjust(1);
        }

        private void bResetAdjustS2_Click(object sender, RoutedEventArgs e)
        {
            ResetAdjust(2);
        }

        /// <summary>
        /// Sends the same reset as bResetAdjust_Click, for sensor 1.
        /// </summary>
        private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e)
        {
            ResetAdjust(1);
        }

        private void bResetAdjustS2Internal_Click(object sender, RoutedEventArgs e)
        {
            ResetAdjust(2);
        }

        /// <summary>
        /// This is handed to UserCalibrationMeasure as a callback, so the dialog can request a C204
        /// raw reading for the sensor number it was opened with.
        /// </summary>
        private void ReadRawPV(int sensorNum)
        {
            ((Hart.SpecialCommands.SpecialDevice)HartDevice).C204_GetRawSensor(sensorNum);
        }

        /// <summary>
        /// Also handed to the dialog as a callback. The flag chooses C202 for a zero adjustment or
        /// C203 for a span adjustment, and the sensor number, raw value and reference value are
        /// passed on unchanged.
        /// </summary>
        private void AdjustPV(int sensorNum, bool IsZeroAdjust, float raw, float etalon)
        {
            if (IsZeroAdjust)
            {
                ((Hart.SpecialCommands.SpecialDevice)HartDevice).C202_AdjustSensorZero(sensorNum, raw, etalon);
            }
            else
            {
                ((Hart.SpecialCommands.SpecialDevice)HartDevice).C203_AdjustSensorSpan(sensorNum, raw, etalon);
            }
        }

        private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
        {
            // Each adjust button builds the same dialog and differs only in the two constructor
            // arguments: true for the zero buttons, false for the span buttons, then sensor 1 or
            // 2. This one passes true and sensor 1. ShowDialog blocks until the dialog closes, and
            // the dialog reads the device through its DataContext.
            UserCalibrationMeasure window = new UserCalibrationMeasure(true, 1);
            window.Owner = Application.Current.MainWindow;
            window.DataContext = HartDevice;
            // The dialog gets delegates to this form's ReadRawPV and AdjustPV, so commands it
            // triggers go through this form's current HartDevice.
            window.ReadRawPV = ReadRawPV;
            window.Adjust = AdjustPV;
            window.ShowDialog();
        }

        private void bAdjustZeroS2Internal_Click(object sender, RoutedEventArgs e)
        {
            // Zero adjustment for sensor 2. It has the same arguments as bAdjustZeroS2_Click.
            UserCalibrationMeasure window = new UserCalibrationMeasure(true, 2);
            window.Owner = Application.Current.MainWindow;
            window.DataContext = HartDevice;
            window.ReadRawPV = ReadRawPV;
            window.Adjust = AdjustPV;
            window.ShowDialog();
        }

        private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
        {
            // Span adjustment for sensor 1. It has the same arguments as bAdjustSpan_Click.
            UserCalibrationMeasure window = new UserCalibrationMeasure(false, 1);
            window.Owner = Application.Current.MainWindow;
            window.DataContext = HartDevice;
            window.ReadRawPV = ReadRawPV;
            window.Adjust = AdjustPV;
            window.ShowDialog();
        }

        private void bAdjustSpanS2Internal_Click(object sender, RoutedEventArgs e)
        {
            // Span adjustment for sensor 2. It has the same arguments as bAdjustSpanS2_Click.
            UserCalibrationMeasure window = new UserCalibrationMeasure(false, 2);
            window.Owner = Application.Current.MainWindow;
            window.DataContext = HartDevice;
            window.ReadRawPV = ReadRawPV;
            window.Adjust = AdjustPV;
            window.ShowDialog();
        }


        private void bAdjustZeroS2_Click(object sender, RoutedEventArgs e)
        {
            // Zero adjustment for sensor 2, with the main window as owner so the dialog stays in
            // front of it.
            UserCalibrationMeasure window = new UserCalibrationMeasure(true, 2);
            window.Owner = Application.Current.MainWindow;
            window.DataContext = HartDevice;
            window.ReadRawPV = ReadRawPV;
            window.Adjust = AdjustPV;
            window.ShowDialog();
        }

        private void bAdjustSpanS2_Click(object sender, RoutedEventArgs e)
        {
            // Span adjustment for sensor 2. Only the constructor arguments differ from the other
            // adjust buttons.
            UserCalibrationMeasure window = new UserCalibrationMeasure(false, 2);
            window.Owner = Application.Current.MainWindow;
            window.DataContext = HartDevice;
            window.ReadRawPV = ReadRawPV;
            window.Adjust = AdjustPV;
            window.ShowDialog();
        }

        private void bAdjustZero_Click(object sender, RoutedEventArgs e)
        {
            // Zero adjustment for sensor 1. It has the same arguments as
            // bAdjustZeroInternal_Click.
            UserCalibrationMeasure window = new UserCalibrationMeasure(true, 1);
            window.Owner = Application.Current.MainWindow;
            window.DataContext = HartDevice;
            window.ReadRawPV = ReadRawPV;
            window.Adjust = AdjustPV;
            window.ShowDialog();

        }

        private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
        {
            // Span adjustment for sensor 1. It has the same arguments as
            // bAdjustSpanInternal_Click.
            UserCalibrationMeasure window = new UserCalibrationMeasure(false, 1);
            window.Owner = Application.Current.MainWindow;
            window.DataContext = HartDevice;
            window.ReadRawPV = ReadRawPV;
            window.Adjust = AdjustPV;
            window.ShowDialog();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Sends only C048. The status it reads is kept on the device object and shown through
        /// bindings.
        /// </summary>
        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
            ((Hart.UniversalCommands.UniversalDevice)HartDevice).C048_ReadAdditionalDeviceStatus();
        }

        private void bWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The password is parsed with the invariant culture as an unsigned 32-bit number.
                // Negative, non-digit or too-large text throws, ends in the catch, and no password
                // is sent.
                uint password = System.Convert.ToUInt32(tbDeviceAccessPassword.Text, CultureInfo.InvariantCulture);
                ((Hart.SpecialCommands.SpecialDevice)HartDevice).C213_Write_WriteProtection(password);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных пароля");
            }
        }

        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            // The default result is No, so C042 is sent only after an explicit Yes.
            if (System.Windows.MessageBox.Show("Вы уверены что хотите перезапустить устройство ?"
                 , "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                ((Hart.CommonCommands.CommonDevice)HartDevice).C042_DeviceReset();
            }

        }

        private void bForceBootloader_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
