/*
 * Provides the WPF control panel for one HART field device. Each button or selection handler casts
 * the shared device object to the command layer it needs (universal, common, special or
 * device-specific) and sends one or more numbered HART commands through it. Assigning HartDevice
 * is the required first step. It hooks the device's observable collections up for cross-thread
 * binding, runs the initial read sequence, and shows optional controls by device revision. Later
 * handlers assume that object is already set. Input-driven writes parse the text boxes inside try
 * blocks, and a parse or send failure ends up as a message box plus a log entry.
 */
using MainApp.Converters;
using Hart;
using Hart.CommonCommands;
using Hart.SpecialCommands;
using Hart.UniversalCommands;
using MainApp.HartDevices;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using static MainApp.HartDevices.PI001_PE_HART5;
using System.Globalization;
using static Hart.UniversalCommands.Enums;
using System.Data;
using MainApp.Forms;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для PI001_PE_HART5_Form.xaml
    /// </summary>
    public partial class PI001_PE_HART5_Form : UserControl, IHartDevice
    {
        /// <summary>
        /// Starts as a plain Device so the getter never returns null before a real device is
        /// assigned. Handlers cast this same instance to different command layers, so the assigned
        /// object must support every layer they use.
        /// </summary>
        Device _hd = new Device();

        // объекты синхронизации коллекций для случаев
        // когда коллекция изменяется не в основном потоке, что запрещают многие UI-библиотеки .NET
        object _lock = new object();
        /// <summary>
        /// Each calibration collection gets its own lock object. _lockNothing through
        /// _lockCorrection pair with calibrationADC entries 0 to 5 in that order, and _lock pairs
        /// with InternalParams.Data.
        /// </summary>
        object _lockNothing = new object();
        object _lockThermopair = new object();
        object _lockCompenstion = new object();
        object _lockResistance = new object();
        object _lockPressure = new object();
        object _lockCorrection = new object();

        /// <summary>
        /// Хранилище для команд HART
        /// </summary>
        public Device HartDevice
        {
            get => _hd;
            // The order matters here. Bindings and collection synchronization are registered
            // before any command is sent, so collections filled by the initial reads are already
            // safe to change off the UI thread. The object must support SpecialDevice,
            // UniversalDevice and PI001_PE_HART5, and must expose at least six calibrationADC
            // entries.
            set
            {
                _hd = value;

                // источник данных внутренних параметров
                dgInternalParams.DataContext = ((SpecialDevice)HartDevice).InternalParams;

                // EnableCollectionSynchronization lets WPF take the given lock when it reads a
                // collection that another thread changes. Without it, an update from a worker
                // thread would throw once the collection is bound.
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).InternalParams.Data, _lock);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[0].CalibrationAdcData, _lockNothing);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[1].CalibrationAdcData, _lockThermopair);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[2].CalibrationAdcData, _lockCompenstion);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[3].CalibrationAdcData, _lockResistance);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[4].CalibrationAdcData, _lockPressure);
                BindingOperations.EnableCollectionSynchronization(((SpecialDevice)HartDevice).calibrationADC[5].CalibrationAdcData, _lockCorrection);

                // считывание дополнительной информации о преобразователе
                ((SpecialDevice)_hd).C210_ReadDeviceAdditionalInfo();
                ((UniversalDevice)_hd).C013_ReadTDD(); // выполняем начальное чтение TTD

                // начальное чтение регулярно требующихся для отображения параметров
                ((UniversalDevice)_hd).C001_ReadPrimaryVariable();
                ((UniversalDevice)_hd).C002_ReadCurrentPercent();
                ((UniversalDevice)_hd).C014_ReadPVSensorInfo();

                // считывание базовой информации о преобразователе
                ((UniversalDevice)_hd).C015_ReadDeviceInfo();

                // Чтение типа датчика
                ((PI001_PE_HART5)(object)_hd).C219_ReadInputType();

                // Optional features are gated only after the initial reads have run. A revision of
                // 1 gets neither the malfunction read nor the simulation panel. A revision of 2
                // gets the malfunction read only. A revision of 3 or higher gets both.
                if (((UniversalDevice)_hd).DeviceRevision >=2) //если ревизия больше или равна 2 то доступен датчик "обрыв датчика"
                {
                    ((SpecialDevice)_hd).C222_ReadSensorMalfunctionBit();
                }
                //если ревизия больше или равна 3 то доступна симуляция PV
                if (((UniversalDevice)_hd).DeviceRevision >= 3)
                {
                    gbSimulationPV.Visibility = Visibility.Visible; //делаем доступной симуляцию PV
                }
            }
        }
        /// <summary>
        /// Builds the polling address list before any device is attached. It also keeps the factory
        /// tab disabled and collapsed, so its handlers cannot be reached from the UI.
        /// </summary>
        public PI001_PE_HART5_Form()
        {
            InitializeComponent();

            // Adds the items in order 0 to 15, so an item's index equals the address it displays.
            // BSetPollingAddr_Click relies on this and sends SelectedIndex directly.
            for (int i = 0; i < 16; i++)
            {
                var cbItem = new ComboBoxItem();
                cbItem.Content = i.ToString();
                cbItem.HorizontalAlignment = HorizontalAlignment.Center;
                cbPollingAddr.Items.Add(cbItem);
            }

            tabFactory.IsEnabled = false;
            tabFactory.Visibility = System.Windows.Visibility.Collapsed;
        }

        #region General
        /// <summary>
        /// Re-reads the tag, descriptor and date block (command 13) and then the message text
        /// (command 12). Together they refresh everything WriteTTD_Click writes.
        /// </summary>
        private void ReadTTD_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C013_ReadTDD();
            ((UniversalDevice)HartDevice).C012_ReadMessage();
        }

        /// <summary>
        /// The date picker is checked first because SelectedDate.Value would throw on null. The
        /// text boxes are not checked, so they may be empty. Tag, descriptor and date go out in one
        /// command (18), and the message goes out as a separate command (17).
        /// </summary>
        private void WriteTTD_Click(object sender, RoutedEventArgs e)
        {
            if (dpDate.SelectedDate == null)
            {
                MessageBox.Show("Выберете дату");
                return;
            }
            ((UniversalDevice)HartDevice).C018_WriteTDD(tbTag.Text, tbDescription.Text, dpDate.SelectedDate.Value);
            ((UniversalDevice)HartDevice).C017_WriteMessage(tbMessage.Text);
        }

        #endregion

        #region Measure

        /// <summary>
        /// Refreshes the live measurement, which is the primary variable, the loop current
        /// percentage and the PV sensor limits, in the same order the HartDevice setter uses.
        /// </summary>
        private void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C001_ReadPrimaryVariable();
            ((UniversalDevice)HartDevice).C002_ReadCurrentPercent();
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }

        private void BReadMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo();
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// All four inputs are parsed before anything is sent, so a bad number or an empty
        /// transfer-function selection raises an exception before any write. A failure while
        /// sending, though, can leave the range written and the damping or transfer function
        /// unwritten. For example, lower 0, upper 100 and damping 1.5 send range 0..100, then
        /// damping 1.5, then the selected transfer function.
        /// </summary>
        private void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float lowerValue = TextParser.GetFloat(tbPVLowerValue.Text);
                float upperValue = TextParser.GetFloat(tbPVUpperValue.Text);
                float dempferValue = TextParser.GetFloat(tbPVDempferValue.Text);
                // The combo holds description strings, so the selected text is mapped back to its
                // TransferFunction member by description. A null SelectedValue throws here and is
                // caught below.
                var transferFunction = Enums.GetValueFromDescription<TransferFunction>(cbTransferFunction.SelectedValue.ToString());

                ((CommonDevice)HartDevice).C035_WritePVRangeValue(lowerValue, upperValue);
                ((CommonDevice)HartDevice).C034_WritePVDempferValue(dempferValue);
                ((CommonDevice)HartDevice).C047_WritePVTransferFunction(transferFunction);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
            }
        }

        /// <summary>
        /// Commands 37 and 36 take no value. The device itself uses its current reading as the new
        /// lower or upper range value.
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
        /// In HART command 40, a current of 0 means leaving fixed-current mode and returning the
        /// loop to the measured value.
        /// </summary>
        private void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
        {
            ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(0.0f);
        }

        /// <summary>
        /// The button's Tag picks the action. Tag 0 leaves fixed-current mode, and tags 5 to 9 fix
        /// the loop at 4, 8, 12, 16 or 20 mA. For example, a button tagged "7" goes through
        /// Convert.ToByte to 7 and sends 12.0. Tags 1 to 4 and any value above 9 send nothing.
        /// </summary>
        private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
        {
            switch (Convert.ToByte(((Button)sender).Tag))
            {
                case 0:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(0.0f);
                    break;
                case 1:
                case 2:
                case 3:
                case 4:
                break;
                case 5:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(4.0f);
                break;
                case 6:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(8.0f);
                break;
                case 7:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(12.0f);
                break;
                case 8:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(16.0f);
                break;
                case 9:
                    ((CommonDevice)HartDevice).C040_SetFixedCurrentMode(20.0f);
                break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Fixes the loop at any current typed by the user, parsed by TextParser.GetFloat. Entering
        /// 0 has the same effect as BDisableFixedSource_Click.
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
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
            }
        }

        /// <summary>
        /// Asks for confirmation with No as the default, because the factory reset (command 206)
        /// cannot be undone from this form.
        /// </summary>
        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно","Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                ((SpecialDevice)HartDevice).C206_ResetToFactory();
            }
        }
        /// <summary>
        /// With no selection, SelectedIndex is -1, so the code throws to reach the shared error
        /// path and sends no command. Any other index is already a valid address from 0 to 15, so
        /// the byte cast cannot overflow.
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
                    throw new System.Exception("Номер канала");
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных номера канала устройства");
            }
        }

        /// <summary>
        /// Convert.ToUInt32 rejects text that is not a number, that is negative, or that exceeds
        /// UInt32. The explicit check then limits the value to 24 bits. For example, "16777215" is
        /// sent, while "16777216" raises the message below. Because the value is at most 16777215,
        /// the cast to int is always exact.
        /// </summary>
        private void BSetAssemblyNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                uint number = Convert.ToUInt32(tbAssemblyNum.Text);

                if (number >= 16777216)//2^24-1
                {
                    throw new Exception("Введенное число больше 16777215 (2^24-1)");
                }
                else
                {
                    ((UniversalDevice)HartDevice).C019_WriteAssemblyNum((int)number);
                }


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
            }
        }

        #endregion

        #region Factory

        /// <summary>
        /// SelectedIndex is used both as the CalibrationType value and as the calibrationADC index,
        /// so the combo item order must match both. The count limit is 10 for C_PRESSURE and 5
        /// for every other type.
        /// </summary>
        private void CbCalibrationADCType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((SpecialDevice)HartDevice).SelectedCalibrationADC = (CalibrationType)(byte)cbCalibrationADCType.SelectedIndex;

            // условие нужно чтобы при вызове от смены вкладки не выполнялся код и не возникали ошибки
            if (nudCalibrationAdcCount != null)
                nudCalibrationAdcCount.Maximum = ((SpecialDevice)HartDevice).SelectedCalibrationADC == CalibrationType.C_PRESSURE ? 10 : 5;

            // условие нужно чтобы при вызове от смены вкладки не выполнялся код и не возникали ошибки
            if (nudCalibrationAdcCount != null)
                nudCalibrationAdcCount.Maximum = ((SpecialDevice)HartDevice).SelectedCalibrationADC == CalibrationType.C_PRESSURE ? 10 : 5;

            // The temperature box, count control and grid all get the calibration entry at the
            // same index, so all three show data for the selected calibration type.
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

            // список калибровочных ацп в датагриде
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
        /// Holds the position of the grid's current item. IndexOf returns -1 when there is no
        /// current item or it is not in the list.
        /// </summary>
        int calibrationADCSelectedRow = -1;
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

        #region Sensor
        private void BReadSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            ((PI001_PE_HART5)(object)HartDevice).C219_ReadInputType();
        }

        /// <summary>
        /// The selected description string is converted back to its SensorType member. The index
        /// check first prevents a null SelectedValue from reaching ToString.
        /// </summary>
        private void BWriteSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            if (cbSensorType.SelectedIndex == -1)
            {
                MessageBox.Show("Выберете правильный тип ЧЭ");
                return;
            }

            ((PI001_PE_HART5)(object)HartDevice).C220_WriteInputType
                (Enums.GetValueFromDescription<SensorType>(cbSensorType.SelectedValue.ToString()));
        }

        /// <summary>
        /// Reads device info (command 15) first because the version test below uses SwVersion. The
        /// sensor malfunction bit is read only when SwVersion is 5 or higher.
        /// </summary>
        private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo(); //считываем инфу об устройстве
            if(((UniversalDevice)HartDevice).SwVersion >=5)
            {
                ((SpecialDevice)HartDevice).C222_ReadSensorMalfunctionBit(); //считываем датчик "обрыв датчика"
            }
        }
        /// <summary>
        /// The alarm level is always written. The malfunction bit is written second, and only when
        /// SwVersion is 5 or higher, which matches the case where BReadLoopAlarmLevel_Click reads
        /// it.
        /// </summary>
        private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            if (cbLoopAlarmLevel.SelectedIndex == -1)
            {
                MessageBox.Show("Выберете уровень аварийного сигнала");
                return;
            }
            ((CommonDevice)HartDevice).C100_WritePVAlarmCode(Enums.GetValueFromDescription<AlarmLevel>(cbLoopAlarmLevel.SelectedValue.ToString()));
            if (((UniversalDevice)HartDevice).SwVersion >= 5)
            {
                bool _isMalfunction = (bool)cbIsSensorMalfunctionBit.IsChecked;
                ((SpecialDevice)HartDevice).C223_WriteSensorMalfunctionBit(_isMalfunction);
            }
        }
        #endregion

        #region KVDs
        /// <summary>
        /// Reads the coefficient sets for KVD numbers 1 and 2 one after the other.
        /// </summary>
        private void BReadKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C216_ReadKVD(1);
            ((SpecialDevice)HartDevice).C216_ReadKVD(2);
        }

        /// <summary>
        /// Writes only KVD number 1, taken from the controls with suffix 0. The three coefficients
        /// are parsed as doubles before the write. A bad number or a missing calculation-type
        /// selection is caught and logged, and nothing is sent.
        /// </summary>
        private void BWriteKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                double kvdA = TextParser.GetDouble(tbKVDA0.Text);
                double kvdB = TextParser.GetDouble(tbKVDB0.Text);
                double kvdR = TextParser.GetDouble(tbKVDR0.Text);

                ((SpecialDevice)HartDevice).C217_WriteKVD(1, Enums.GetValueFromDescription<SensorCalcType>(cbSensorCalcType0.SelectedValue.ToString()), kvdA, kvdB, kvdR);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров КВД");
            }
        }

        /// <summary>
        /// Toggles cold junction compensation based on the cached IsCJEnabled flag. Turning it off
        /// asks for confirmation with No as the default, while turning it back on sends command 218
        /// right away.
        /// </summary>
        private void BSetOffColdJunction_Click(object sender, RoutedEventArgs e)
        {
            if (((SpecialDevice)HartDevice).IsCJEnabled)
            {
                if (MessageBox.Show("Вы уверены что хотите отключить компенсацию ХС термоэлектрического преобразователя?\r\n\r\nОна будет автоматически включена при перезапуске устройства", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    ((SpecialDevice)HartDevice).C218_SetCJ(false);
                }
            }
            else
                ((SpecialDevice)HartDevice).C218_SetCJ(true);
        }
        #endregion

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

        #region Factory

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
        /// Reads the 4 mA current value with universal command 3.
        /// </summary>
        private void bCalibReadCurrent4Value_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C003_ReadCurrent4Value();
        }

        private void bCalibSetSensorType_Click(object sender, RoutedEventArgs e)
        {

        }

        private void bCalibWriteUID_Click(object sender, RoutedEventArgs e)
        {

        }
        #endregion

        #region internal params
        private void dgInternalParams_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {

        }

        /// <summary>
        /// Uses the row's position to look up the matching item in InternalParams.Data and cancels
        /// the edit for read-only parameters. This only works while the grid rows stay in the same
        /// order as Data.
        /// </summary>
        private void dgInternalParams_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            int rowIndex = e.Row.GetIndex();
            if (((SpecialDevice)HartDevice).InternalParams.Data[rowIndex].IsReadOnly)
                e.Cancel = true;
        }
        #endregion

        #region cold junction

        /// <summary>
        /// Resets the adjustment for sensor 1, while bResetAdjustInternal_Click calls the same
        /// command without an argument.
        /// </summary>
        private void bResetAdjust_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C205_ResetSensorAdjust(1);
        }

        /// <summary>
        /// Calibration dialogs call this callback to get a raw reading for the given sensor number
        /// through command 204.
        /// </summary>
        void ReadRawPV(int sensorNum)
        {
            ((SpecialDevice)HartDevice).C204_GetRawSensor(sensorNum);
        }
        /// <summary>
        /// Calibration dialogs call this callback with a raw reading and a reference value. A zero
        /// adjustment sends command 202 and a span adjustment sends command 203. sensorNum is not
        /// forwarded to either command.
        /// </summary>
        void AdjustPV(int sensorNum, bool IsZeroAdjust, float raw, float etalon)
        {
            if (IsZeroAdjust)
                ((SpecialDevice)HartDevice).C202_AdjustSensorZero(raw, etalon);
            else
                ((SpecialDevice)HartDevice).C203_AdjustSensorSpan(raw, etalon);
        }

        /// <summary>
        /// All four adjustment buttons open the same modal dialog. The first constructor argument
        /// selects a zero adjustment (true) or a span adjustment (false). The dialog binds to the
        /// device and calls back into ReadRawPV and AdjustPV. ShowDialog blocks until the dialog
        /// closes, and the main window owns it so it stays on top.
        /// </summary>
        private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
        {
            UserCalibrationMeasure winCalibration = new UserCalibrationMeasure(true, 1); //обращение к форме UserCalibrationMeasure с передачей номера датчика 1 (теплый спай)
            winCalibration.Owner = Application.Current.MainWindow;
            winCalibration.DataContext = HartDevice;
            winCalibration.ReadRawPV = ReadRawPV;
            winCalibration.Adjust = AdjustPV;
            winCalibration.ShowDialog();
        }

        private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
        {
            UserCalibrationMeasure winCalibration = new UserCalibrationMeasure(false, 1); //обращение к форме UserCalibrationMeasure с передачей номера датчика 1 (теплый спай)
            winCalibration.Owner = Application.Current.MainWindow;
            winCalibration.DataContext = HartDevice;
            winCalibration.ReadRawPV = ReadRawPV;
            winCalibration.Adjust = AdjustPV;
            winCalibration.ShowDialog();
        }
        private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C205_ResetSensorAdjust();
        }
        private void bAdjustZero_Click(object sender, RoutedEventArgs e)
        {
            UserCalibrationMeasure winCalibration = new UserCalibrationMeasure(true, 1); //обращение к форме UserCalibrationMeasure с передачей номера датчика 1 (теплый спай)
            winCalibration.Owner = Application.Current.MainWindow;
            winCalibration.DataContext = HartDevice;
            winCalibration.ReadRawPV = ReadRawPV;
            winCalibration.Adjust = AdjustPV;
            winCalibration.ShowDialog();
        }

        private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
        {
            UserCalibrationMeasure winCalibration = new UserCalibrationMeasure(false, 1); //обращение к форме UserCalibrationMeasure с передачей номера датчика 1 (теплый спай)
            winCalibration.Owner = Application.Current.MainWindow;
            winCalibration.DataContext = HartDevice;
            winCalibration.ReadRawPV = ReadRawPV;
            winCalibration.Adjust = AdjustPV;
            winCalibration.ShowDialog();
        }
        #endregion

        #region Open Device Pages

        /// <summary>
        /// SelectionChanged is a routed event, so selections inside nested ComboBoxes and DataGrids
        /// bubble up here too. Checking OriginalSource makes sure only real tab switches on the
        /// general tab control are handled.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource == tabControlGeneral)
            {
                // The malfunction checkbox is only made visible here, for SwVersion 5 or higher,
                // using the same threshold as the read and write of that bit.
                if(tabSource.IsSelected)
                {
                    if (((UniversalDevice)_hd).SwVersion >= 5)
                        cbIsSensorMalfunctionBit.Visibility = Visibility.Visible; // делаем видимым чекбокс "обрыв датчика"
                }
                // The peak detector group is shown or hidden each time the tab opens, based on
                // DeviceRevision being at least 2.
                if(tabSpecial.IsSelected)
                {
                    if (((UniversalDevice)HartDevice).DeviceRevision >= 2) // если ревизия больше или равна 2 то доступен "пиковый детектор"
                        gbPeakDetector.Visibility = Visibility.Visible;
                    else
                        gbPeakDetector.Visibility = Visibility.Hidden;
                }
            }
        }
        #endregion

        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C048_ReadAdditionalDeviceStatus();
        }

        /// <summary>
        /// The password is parsed with the invariant culture as an unsigned 32-bit number. Text
        /// that is empty, not a number, negative or larger than 4294967295 ends in the error
        /// message, and nothing is sent.
        /// </summary>
        private void bWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UInt32 password = Convert.ToUInt32(tbDeviceAccessPassword.Text, System.Globalization.CultureInfo.InvariantCulture);
                ((SpecialDevice)HartDevice).C213_Write_WriteProtection(password);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных пароля");
            }
        }

        /// <summary>
        /// Asks for confirmation with No as the default before sending the device reset (command
        /// 42).
        /// </summary>
        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                ((CommonDevice)HartDevice).C042_DeviceReset();
            }
        }
        /// <summary>
        /// Reads and resets the peak detector through commands 227 and 228. The group holding these
        /// buttons is visible only for DeviceRevision 2 and up.
        /// </summary>
        private void bReadPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)_hd).C227_ReadPeakDetector();
        }
        private void bResetPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)_hd).C228_ResetPeakDetector();
        }

        /// <summary>
        /// Sends command 229 in FixedValue mode, so the PV is replaced by the typed value. For
        /// example, entering 25.5 sends FixedValue with 25.5. A parse failure is caught, and no
        /// command is sent.
        /// </summary>
        private void bSetPvSimulation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float value = TextParser.GetFloat(tbPVFixedValue.Text);
                ((SpecialDevice)HartDevice).C229_SetPVSimulationValue(DeviceVariableCommand.FixedValue, value);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи значения симуляции VP");
            }   
        }

        /// <summary>
        /// Returns the PV to normal measurement. The value 0 only fills the command's value field.
        /// </summary>
        private void bDisablePvSimulation_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C229_SetPVSimulationValue(DeviceVariableCommand.Normal, 0);
        }
    }
}
