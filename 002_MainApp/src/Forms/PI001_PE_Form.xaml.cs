/*
 * Drives a tabbed WPF panel for a HART temperature transmitter. Each button handler casts the one
 * shared Hart.Device to the command layer it needs (UniversalDevice, CommonCommands.CommonDevice
 * or SpecialDevice) and sends a numbered command. The HartDevice setter must run first: it binds
 * grids to the device's collections, registers those collections for cross-thread synchronization,
 * runs an initial series of reads and reveals features by device revision. Read handlers only send
 * commands, and the results appear on screen through bindings to the device object. Write handlers
 * parse their text fields first and report parse or command exceptions in a message box and the
 * log.
 */
using Hart.SpecialCommands;
using Hart.UniversalCommands;
using MainApp.Converters;
using MainApp.LEDControl;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using static Hart.UniversalCommands.Enums;

using CommonCommands = Hart.CommonCommands;
using Application = System.Windows.Application;
using ComboBox = System.Windows.Controls.ComboBox;
using DataGrid = System.Windows.Controls.DataGrid;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using TabControl = System.Windows.Controls.TabControl;
using TextBox = System.Windows.Controls.TextBox;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для PI001_PE_Form.xaml
    /// </summary>
    public partial class PI001_PE_Form : System.Windows.Controls.UserControl, IHartDevice
    {
        /// <summary>
        /// Holds the device every handler talks to. It starts as a plain Hart.Device and is
        /// replaced through the HartDevice setter, whose casts expect an object that is also a
        /// SpecialDevice, UniversalDevice and CommonDevice.
        /// </summary>
        private Hart.Device _hd = new Hart.Device();

        /// <summary>
        /// Passed to WPF as the synchronization lock for the InternalParams.Data collection, so the
        /// grid can read it while it changes off the UI thread.
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// One lock per calibration ADC table. Which table each lock guards is decided by the calls
        /// in the HartDevice setter, not by the field names.
        /// </summary>
        private object _lockNothing = new object();
        private object _lockThermopair = new object();
        private object _lockCompenstion = new object();
        private object _lockResistance = new object();
        private object _lockPressure = new object();
        private object _lockCorrection = new object();

        /// <summary>
        /// Synchronization lock for the point collection of UserCorrection[0], the only
        /// linearisation table this panel binds.
        /// </summary>
        private object _lockReviseSensor1 = new object();


        /// <summary>
        /// Entry point for connecting the panel to a device; the host must assign it before any
        /// button is used.
        /// </summary>
        public Hart.Device HartDevice
        {
            get
            {
                return _hd;
            }

            set
            {
                // Stored first because the casts below read HartDevice, which returns _hd.
                _hd = value;
                
                // Each EnableCollectionSynchronization call registers a collection with its own
                // lock object. WPF then takes that lock whenever it reads the collection for a
                // bound grid.
                dgInternalParams.DataContext = ((Hart.SpecialCommands.SpecialDevice)HartDevice).InternalParams;
                BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).InternalParams.Data, _lock);


                // The array index is the CalibrationType value cast to int, which is the same
                // index CbCalibrationADCType_SelectionChanged later uses to pick the table.
                BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).calibrationADC[(int)CalibrationType.NOTHING].CalibrationAdcData, _lockNothing);
                BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).calibrationADC[(int)CalibrationType.C_THERMOPAIR].CalibrationAdcData, _lockThermopair);
                BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).calibrationADC[(int)CalibrationType.C_COMPENSATION].CalibrationAdcData, _lockCompenstion);
                BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).calibrationADC[(int)CalibrationType.C_RESISTANCE].CalibrationAdcData, _lockResistance);
                BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).calibrationADC[(int)CalibrationType.C_PRESSURE].CalibrationAdcData, _lockPressure);
                BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).calibrationADC[(int)CalibrationType.C_CORRECTION].CalibrationAdcData, _lockCorrection);
                BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).UserCorrection[0].Points, _lockReviseSensor1);

                

                ((SpecialDevice)_hd).C210_ReadDeviceAdditionalInfo();

                ((UniversalDevice)_hd).C013_ReadTDD();
                ((UniversalDevice)_hd).C001_ReadPrimaryVariable();
                ((UniversalDevice)_hd).C002_ReadCurrentPercent();
                ((UniversalDevice)_hd).C014_ReadPVSensorInfo();
                ((UniversalDevice)_hd).C015_ReadDeviceInfo();

                ((SpecialDevice)_hd).C214_ReadSensorSettings();
                ((SpecialDevice)_hd).C207_ReadLoopErrorHighValue();
                // The malfunction bit is read only from revision 2 onward. Older revisions skip
                // the command.
                if (((UniversalDevice)_hd).DeviceRevision >= 2)
                {
                    ((SpecialDevice)_hd).C222_ReadSensorMalfunctionBit();
                }

                // PV simulation controls start collapsed in XAML, and this only switches them to
                // Visible from revision 3. Nothing here hides them again.
                if (((UniversalDevice)_hd).DeviceRevision >= 3)
                {
                    gbSimulationPV.Visibility = Visibility.Visible;
                }

                // The linearisation tab needs both the application switch and revision 4 or
                // higher. If either is missing, it keeps its collapsed state from XAML.
                if (AppArgs.IsLinearEnabled)
                {
                    if (((UniversalDevice)_hd).DeviceRevision >= 4)
                    {
                        tabRevise.Visibility = Visibility.Visible;
                    }
                }
                


                // The grid and the point-count spinner both bind to the first correction table, so
                // the Points collection and the count refer to the same object.
                dgRevisePoints.DataContext = ((SpecialDevice)_hd).UserCorrection[0];
                nudRevisePointCount.DataContext = ((SpecialDevice)_hd).UserCorrection[0];
            }
        }

        #region Constructors
        /// <summary>
        /// Fills the channel combo and hides the factory tab. Device-dependent setup waits for the
        /// HartDevice setter.
        /// </summary>
        public PI001_PE_Form()
        {
            InitializeComponent();
            // Adds addresses 0 to 63 in order, so an item's index equals its address.
            // BSetPollingAddr_Click depends on this and sends SelectedIndex directly.
            for (int i = 0; i < 64; i++)
            {
                ComboBoxItem cBBoxAdd = new ComboBoxItem();
                cBBoxAdd.Content = i.ToString();
                cBBoxAdd.HorizontalAlignment = HorizontalAlignment.Center;
                cbPollingAddr.Items.Add(cBBoxAdd);
            }

            // The factory tab is both disabled and hidden, so its handlers can't be reached from
            // the UI until something outside this code re-enables it.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Hidden;
        }
        #endregion

        /// <summary>
        /// Reads tag, descriptor and date, then the message. The text boxes update through their
        /// bindings to the device.
        /// </summary>
        private void ReadTTD_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C013_ReadTDD();
            ((UniversalDevice)HartDevice).C012_ReadMessage();
        }

        /// <summary>
        /// Sends tag, descriptor and date first, then the message. With no date picked the user is
        /// asked for one, and neither command is sent.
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

   

        

        
        

        /// <summary>
        /// Refreshes PV, loop current percent and sensor limits in one go.
        /// </summary>
        private void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C001_ReadPrimaryVariable();
            ((UniversalDevice)HartDevice).C002_ReadCurrentPercent();
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// The device info read supplies range, damping and transfer function, and the sensor info
        /// read supplies sensor limits.
        /// </summary>
        private void BReadMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo();
            ((UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
        }

        /// <summary>
        /// Sends the range, then the damping, then the transfer function. Because all three numbers
        /// are parsed before the first write, a bad number sends nothing.
        /// </summary>
        private void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If no transfer function is selected, SelectedValue.ToString throws before any
                // command goes out, and the catch reports it.
                float lower = TextParser.GetFloat(tbPVLowerValue.Text);
                float upper = TextParser.GetFloat(tbPVUpperValue.Text);
                float dempfer = TextParser.GetFloat(tbPVDempferValue.Text);
                var transferFunction = Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.TransferFunction>(cbTransferFunction.SelectedValue.ToString());
                ((CommonCommands.CommonDevice)HartDevice).C035_WritePVRangeValue(lower, upper);
                ((CommonCommands.CommonDevice)HartDevice).C034_WritePVDempferValue(dempfer);
                ((CommonCommands.CommonDevice)HartDevice).C047_WritePVTransferFunction(transferFunction);
            } 
            catch (Exception ex)
            {
                // The exception text goes to the user, and a fixed description of the failed step
                // goes to the log.
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
            }
            
        }

        /// <summary>
        /// Tells the device to take its current PV as the lower range value, so no value is sent
        /// from the form.
        /// </summary>
        private void BSetCurrentAsMinimum_Click(object sender, RoutedEventArgs e)
        {
            ((CommonCommands.CommonDevice)HartDevice).C037_SetPVLowerRange();
        }

        /// <summary>
        /// Counterpart of the lower-range command: the current PV becomes the upper range value.
        /// </summary>
        private void BSetCurrentAsMaximum_Click(object sender, RoutedEventArgs e)
        {
            ((CommonCommands.CommonDevice)HartDevice).C036_SetPVUpperRange();
        }

        /// <summary>
        /// Sending 0 mA is how this panel leaves fixed-current mode. The Tag 0 case in
        /// BSetFixedSource_Click does the same.
        /// </summary>
        private void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
        {
            ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(0f);
        }

        /// <summary>
        /// Shared by the five current buttons, which tell themselves apart only by their XAML Tag.
        /// </summary>
        private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds a string such as "5", and Convert.ToByte parses it. Example: the 12 mA
            // button has Tag "7", which reaches the case sending 12f.
            byte tag = Convert.ToByte((sender as Button).Tag);
            switch (tag)
            {
                case 0: ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(0f); break;
                case 5: ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(4f); break;
                case 6: ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(8f); break;
                case 7: ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(12f); break;
                case 8: ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(16f); break;
                case 9: ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(20f); break;
                // Any other tag value sends nothing.
                default: break;
            }
        }

        /// <summary>
        /// Fixes the loop at any typed current. The value goes to the device without a range check
        /// here.
        /// </summary>
        private void BSetSettedSource_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float val = TextParser.GetFloat(tbSettedSource.Text);
                ((CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(val);
            } catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
            }
        }

        /// <summary>
        /// Factory reset asks first, with No as the default button, because the prompt states the
        /// reset can't be undone.
        /// </summary>
        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {

            if (System.Windows.MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно", "Внимание", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes)
            {
               
                ((Hart.SpecialCommands.SpecialDevice)HartDevice).C206_ResetToFactory();
            }

        }
        /// <summary>
        /// SelectedIndex is the address, because the constructor filled the combo with 0 to 63 in
        /// order.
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
                    // With nothing selected, this thrown message is shown through the catch below,
                    // so no command is sent.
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
        /// Assembly numbers are limited to 24 bits.
        /// </summary>
        private void BSetAssemblyNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Convert.ToUInt32 throws on text that is empty, negative or not a number, and the
                // catch shows the error.
                uint val = Convert.ToUInt32(tbAssemblyNum.Text);
                // Example: 16777215 passes and 16777216 is rejected. Any value that passes fits in
                // an int, so the cast below never changes it.
                if(val >= 0x1000000)
                {
                    throw new Exception("Введенное число больше 16777215 (2^24-1)");
                }
                ((UniversalDevice)HartDevice).C019_WriteAssemblyNum((int)val);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
            }
        }

        /// <summary>
        /// Holds -1 until a row of the calibration grid is selected.
        /// </summary>
        int calibrationADCSelectedRow = -1;     // строка в таблице которая выбрана

        /// <summary>
        /// The combo index is cast straight to CalibrationType and also used to index
        /// calibrationADC, so the ComboBoxItem order in XAML must match the enum order.
        /// </summary>
        private void CbCalibrationADCType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((SpecialDevice)HartDevice).SelectedCalibrationADC = (Hart.UniversalCommands.Enums.CalibrationType)cbCalibrationADCType.SelectedIndex; // меняем внутренний флаг текущего типа

            // The null checks let this handler run while controls declared after the combo box are
            // not yet created.
            if (nudCalibrationAdcCount != null)
            {
                // Example: selecting "Коррекция сопротивления" maps to CalibrationResistance and
                // allows 10 points, and every other type allows 5.
                nudCalibrationAdcCount.Maximum = ((SpecialDevice)HartDevice).SelectedCalibrationADC == CalibrationType.C_CORRECTION ? 10 : 5; // если это коррекция сопротивления то точек до 10
            }

            if (tbCalibrationADCTemperature != null)
            {
                // The temperature box, point spinner and grid all move their DataContext to the
                // same selected table, so the three controls always show one calibration type.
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
        /// initial value of the field.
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

        #region Hart.Sensor
        /// <summary>
        /// Sensor type, connection scheme and math type reach the combos through bindings after
        /// this read.
        /// </summary>
        private void BReadSensorSettings_Click(object sender, RoutedEventArgs e)
        {
           
            ((SpecialDevice)HartDevice).C214_ReadSensorSettings();
            
        }

        /// <summary>
        /// Each combo must have a selection before anything is sent. The first empty one is
        /// reported and the handler returns.
        /// </summary>
        private void BWriteSensorSettings_Click(object sender, RoutedEventArgs e)
        {
            if(cbSensorType.SelectedIndex == -1)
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

            // Each combo's SelectedValue is its item Content, and GetValueFromDescription maps
            // that text back to the enum, so the item texts must match the enum descriptions.
            try
            {
                ((SpecialDevice)HartDevice).C215_WriteSensorSettings(
                    Hart.UniversalCommands.Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.SensorType>(cbSensorType.SelectedValue.ToString()),
                    Hart.UniversalCommands.Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.SensorConnectionScheme>(cbSensorConnectionSheme.SelectedValue.ToString()),
                    Hart.UniversalCommands.Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.SensorMathType>(cbSensorMathType.SelectedValue.ToString())
                    );
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи сопротивления кабеля");
            }
        }

        /// <summary>
        /// Reads the alarm type and the high-error current, plus the malfunction bit when SwVersion
        /// is 2 or more. The setter gates the same read on DeviceRevision instead.
        /// </summary>
        private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C015_ReadDeviceInfo(); // считать тип аларма
            ((SpecialDevice)HartDevice).C207_ReadLoopErrorHighValue();
            if(((UniversalDevice)HartDevice).SwVersion >= 2)
            {
                ((SpecialDevice)HartDevice).C222_ReadSensorMalfunctionBit();
            }
            
        }

        /// <summary>
        /// Order of writes: high-error current, then alarm code, then the malfunction bit. Both
        /// fields are read before the first write, so a bad one sends nothing.
        /// </summary>
        private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float val = TextParser.GetFloat(tbAlarmCurrentHighValue.Text);
                var alarmLevel = Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.AlarmLevel>(cbLoopAlarmLevel.SelectedValue.ToString());
                ((SpecialDevice)HartDevice).C208_WriteLoopErrorHighValue(val);
                ((CommonCommands.CommonDevice)HartDevice).C100_WritePVAlarmCode(alarmLevel);
                // The bit is sent only for SwVersion 2 or higher, which is also when
                // TabControl_SelectionChanged shows the checkbox.
                if(((UniversalDevice)HartDevice).SwVersion >= 2)
                {
                    // IsChecked is a nullable bool, and .Value works here because the checkbox is
                    // not three-state.
                    bool SensorMalfunctionBit = cbIsSensorMalfunctionBit.IsChecked.Value;
                    ((SpecialDevice)HartDevice).C223_WriteSensorMalfunctionBit(SensorMalfunctionBit);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных уровня значения тока при высокой ошибке");
            }
        }

        /// <summary>
        /// Device-side indices are 1 and 2 while the form labels them 0 and 1.
        /// </summary>
        private void BReadKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C216_ReadKVD(1); // КВД 0
            ((SpecialDevice)HartDevice).C216_ReadKVD(2); // КВД 1
        }

        /// <summary>
        /// Parses A, B and R0 of the first group and sends them with index 1, the same index the
        /// read uses for that group.
        /// </summary>
        private void BWriteKVDSettings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Double a = TextParser.GetDouble(tbKVDA0.Text);
                Double b = TextParser.GetDouble(tbKVDB0.Text);
                Double r = TextParser.GetDouble(tbKVDR0.Text);
                ((SpecialDevice)HartDevice).C217_WriteKVD(1,
                    Hart.UniversalCommands.Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.SensorCalcType>(cbSensorCalcType0.SelectedValue.ToString()),
                    a, b, r
                    );
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров КВД");
            }
        }

        /// <summary>
        /// Shared by the measurement tab and the factory calibration tab, and acts as a toggle
        /// based on the device's IsCJEnabled flag.
        /// </summary>
        private void BSetOffColdJunction_Click(object sender, RoutedEventArgs e)
        {

            // Turning compensation off asks first, with No as the default button. Turning it on
            // needs no confirmation.
            if (((SpecialDevice)HartDevice).IsCJEnabled)
            {
                if (System.Windows.MessageBox.Show("Вы уверены что хотите отключить компенсацию ХС термоэлектрического преобразователя?\r\n\r\nОна будет автоматически включена при перезапуске устройства", "Внимание", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes)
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

        #region Внутренние параметры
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

        /// <summary>
        /// Issues the loop-current read. The value shows up through bindings.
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

        #region Специальные команды

        private void dgInternalParams_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
          
        }

        private void dgInternalParams_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            // GetIndex gives the row's position in the grid, which is used as the index into
            // InternalParams.Data, so this assumes the grid shows Data in its own order.
            int row = e.Row.GetIndex();
            // проверка на редактирование, если праметр только для чтения то запрещаем редактировать.
            if(((SpecialDevice)HartDevice).InternalParams.Data[row].IsReadOnly)
            {
                // Cancelling here keeps read-only parameters from entering edit mode, so
                // CellEditEnding is never raised for them.
                e.Cancel = true;
            }
        }
        #endregion

        private void bResetAdjust_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C205_ResetSensorAdjust(1); // сбросить коррекцию МКЦ
        }

        #region Методы для калибровки нуля и диапазона

        /// <summary>
        /// Handed to UserCalibrationMeasure as a callback so the dialog can request a raw sensor
        /// reading for sensor number sensorNum.
        /// </summary>
        private void ReadRawPV(int sensorNum)
        {
            ((SpecialDevice)HartDevice).C204_GetRawSensor(sensorNum);
        }

        /// <summary>
        /// Second dialog callback. The flag chooses the command: true sends a zero adjustment and
        /// false a span adjustment, each with the raw reading and the reference value.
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
        /// The internal and user-facing zero and span buttons build the same dialog. The device
        /// becomes its DataContext and both callbacks are attached before ShowDialog.
        /// </summary>
        private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
        {
            UserCalibrationMeasure ucw = new UserCalibrationMeasure(true, 1);
            ucw.Owner = Application.Current.MainWindow;
            ucw.DataContext = this.HartDevice;
            ucw.ReadRawPV = ReadRawPV;
            ucw.Adjust = AdjustPV;
            // ShowDialog blocks until the dialog closes, and any adjustment is sent through
            // AdjustPV while it is open.
            ucw.ShowDialog();
        }

        private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
        {
            UserCalibrationMeasure ucw = new UserCalibrationMeasure(false, 1);
            ucw.Owner = Application.Current.MainWindow;
            ucw.DataContext = this.HartDevice;
            ucw.ReadRawPV = ReadRawPV;
            ucw.Adjust = AdjustPV;
            ucw.ShowDialog();
        }

        

        private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C205_ResetSensorAdjust(1); // сбросить коррекцию МКЦ
        }

        /// <summary>
        /// Same dialog setup as bAdjustZeroInternal_Click, reached from the measurement tab.
        /// </summary>
        private void bAdjustZero_Click(object sender, RoutedEventArgs e)
        {
            UserCalibrationMeasure ucw = new UserCalibrationMeasure(true, 1);
            ucw.Owner = Application.Current.MainWindow;
            ucw.DataContext = this.HartDevice;
            ucw.ReadRawPV = ReadRawPV;
            ucw.Adjust = AdjustPV;
            ucw.ShowDialog();
        }

        private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
        {
            UserCalibrationMeasure ucw = new UserCalibrationMeasure(false, 1);
            ucw.Owner = Application.Current.MainWindow;
            ucw.DataContext = this.HartDevice;
            ucw.ReadRawPV = ReadRawPV;
            ucw.Adjust = AdjustPV;
            ucw.ShowDialog();
        }
        #endregion
        /// <summary>
        /// SelectionChanged is a routed event, so it also bubbles up from the combo boxes, data
        /// grids and the nested factory TabControl. The OriginalSource check keeps only tab
        /// switches of the outer control.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource == tabControlGeneral)
            {
                if(tabSpecial.IsSelected)
                {
                    // The peak detector group is shown for revision 2 or higher and only hidden
                    // otherwise, so it keeps its layout space.
                    gbPeakDetector.Visibility = ((UniversalDevice)HartDevice).DeviceRevision >= 2 ? Visibility.Visible : Visibility.Hidden;
                }
                
                if (tabSource.IsSelected)
                {
                    // Mirrors the SwVersion 2 gate in the alarm read and write handlers.
                    cbIsSensorMalfunctionBit.Visibility = ((UniversalDevice)HartDevice).SwVersion >= 2 ? Visibility.Visible : Visibility.Hidden;
                }
                if(tabRevise.IsSelected)
                {
                    // The point limit is set each time the tab opens. Example: HwVersion 2 gives a
                    // maximum of 10, and the tooltip then reads "от 2 до 10" with the XAML minimum
                    // of 2.
                    if(((UniversalDevice)_hd).HwVersion >= 2)
                    {
                        nudRevisePointCount.Maximum = 10;
                    } else
                    {
                        nudRevisePointCount.Maximum = 5;
                    }
                    
                    nudRevisePointCount.ToolTip = string.Format("от {0} до {1}", nudRevisePointCount.Minimum, nudRevisePointCount.Maximum);
                }
            }
        }

        /// <summary>
        /// Fills the three status LED rows through their bindings to the device.
        /// </summary>
        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
            ((UniversalDevice)HartDevice).C048_ReadAdditionalDeviceStatus();
        }

        private void bWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The text box accepts only UInt32 values, and parsing with InvariantCulture
                // avoids locale digit grouping. Empty text throws FormatException, which the catch
                // reports.
                uint pass = Convert.ToUInt32(tbDeviceAccessPassword.Text, CultureInfo.InvariantCulture);
                ((SpecialDevice)HartDevice).C213_Write_WriteProtection(pass);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных пароля");
            }
        }

        /// <summary>
        /// Restart asks first, with No as the default button.
        /// </summary>
        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes)
            {
                ((CommonCommands.CommonDevice)HartDevice).C042_DeviceReset();
            }
        }

        private void bReadPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            ((Hart.SpecialCommands.SpecialDevice)HartDevice).C227_ReadPeakDetector();
        }

        private void bResetPeakDetector_Click(object sender, RoutedEventArgs e)
        {
            ((Hart.SpecialCommands.SpecialDevice)HartDevice).C228_ResetPeakDetector();
        }

        /// <summary>
        /// Simulation targets the PV device variable. A bad number is reported, and nothing is
        /// sent.
        /// </summary>
        private void bSetPvSimulation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float val = TextParser.GetFloat(tbPVFixedValue.Text);
                ((SpecialDevice)HartDevice).C229_SetPVSimulationValue(Hart.UniversalCommands.Enums.DeviceVariableCommand.FixedValue, val);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи значения симуляции VP");
            }
        }

        /// <summary>
        /// The Normal code with 0 turns simulation off.
        /// </summary>
        private void bDisablePvSimulation_Click(object sender, RoutedEventArgs e)
        {
            ((SpecialDevice)HartDevice).C229_SetPVSimulationValue(Hart.UniversalCommands.Enums.DeviceVariableCommand.Normal, 0f);
        }

        /// <summary>
        /// Linearisation commands run only for SwVersion 8 and DeviceRevision 4 or higher, and
        /// otherwise the click does nothing. The combo index is cast to UserCorrectionType.
        /// </summary>
        private void bReadRevise_Click(object sender, RoutedEventArgs e)
        {
            if(((UniversalDevice)HartDevice).SwVersion >= 8 && ((UniversalDevice)HartDevice).DeviceRevision >= 4)
            {
                UserCorrectionType type = (UserCorrectionType)cbReviseSensorType.SelectedIndex;
                ((SpecialDevice)HartDevice).C248_ReadUserCorrectionTable(type);
            }
        }

        /// <summary>
        /// Sends the table the grid shows, under the same version gate as the read.
        /// </summary>
        private void bWriteRevisePoints_Click(object sender, RoutedEventArgs e)
        {
            if (((UniversalDevice)HartDevice).SwVersion >= 8 && ((UniversalDevice)HartDevice).DeviceRevision >= 4)
            {
                UserCorrectionType type = (UserCorrectionType)cbReviseSensorType.SelectedIndex;
                ((SpecialDevice)HartDevice).C249_WriteUserCorrectionTable(type);
            }
        }

        /// <summary>
        /// SetDefault acts on the UserCorrection entry picked in the combo. Index 0, the only
        /// entry, is the table the grid is bound to.
        /// </summary>
        private void bResetDefaultRevisePoints_Click(object sender, RoutedEventArgs e)
        {
            if (((UniversalDevice)HartDevice).SwVersion >= 8 && ((UniversalDevice)HartDevice).DeviceRevision >= 4)
            {
                int selected = cbReviseSensorType.SelectedIndex;
                if (selected == -1)
                {
                    MessageBox.Show("Выберите сенсор для линеаризации", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
              
                ((SpecialDevice)HartDevice).UserCorrection[selected].SetDefault();
            }
        }

        /// <summary>
        /// Needs both a sensor and a grid row. The row index is the point number sent to the
        /// device, and the sensor argument is 0, the only combo entry.
        /// </summary>
        private void ReadUserCorrectionRaw_Click(object sender, RoutedEventArgs e)
        {
            if (((UniversalDevice)HartDevice).SwVersion >= 8 && ((UniversalDevice)HartDevice).DeviceRevision >= 4)
            {
                int selectedSensor = cbReviseSensorType.SelectedIndex;
                if (selectedSensor == -1)
                {
                    MessageBox.Show("Выберите сенсор для линеаризации", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // SelectedIndex is -1 when the context menu opens with no row selected, and that
                // case is reported instead of sent.
                int selectedPointNum = dgRevisePoints.SelectedIndex;
                if(selectedPointNum == -1)
                {
                    MessageBox.Show("Выберите точку для которой считать значение", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                ((SpecialDevice)HartDevice).C250_ReadUserCorrectionRawValue(0, selectedPointNum);
            }
        }
    }
}
