/*
 * A WPF user control that shows and edits the settings of one field device through a Hart.Device
 * object. The constructor fills the choice lists and hides the factory tab. Assigning the
 * HartDevice property stores the device, attaches its internal-parameter and calibration
 * collections to the view with one lock object each, and then sends a chain of read commands so
 * the bound controls fill in. Each click handler then reads text boxes and selections, checks
 * them, and sends the matching read or write commands. Input errors are shown in a message box and
 * logged. The handlers assume the assigned device can be cast to both SpecialDevice and
 * UniversalDevice.
 */
#region .NET DLLs
using MainApp.Converters;
using System;
#endregion

#region Project DLLs
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Hart.UniversalCommands;
using Hart.CommonCommands;
using Hart.SpecialCommands;

using Hart.DeviceTemplates.Hart;
using System.Globalization;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Axes;
using Xceed.Wpf.Toolkit.Primitives;
using Hart.SpecialCommands.Base;
using System.Dynamic;
#endregion


namespace MainApp.Forms
{
  using HartDevice = Hart.Device;
  using HartFormats = Hart.Subscribers.FormatsProvider;

  /// <summary>
  /// Логика взаимодействия для ID_F_ISO_Form.xaml
  /// </summary>
  public partial class ID_F_ISO_Form : UserControl, IHartDevice
  {
    #region Fields
    /// <summary>
    /// Starts as a fresh device so the property is never null before a real one is assigned. The
    /// setter replaces it and also does the binding and initial reads, so assign the device through
    /// the property rather than this field.
    /// </summary>
    private HartDevice _hd = new HartDevice();

    /// <summary>
    /// Lock for the internal-parameter collection. WPF takes this object while it reads the bound
    /// collection, so any code that changes that collection on another thread must lock the same
    /// object.
    /// </summary>
    object _lock = new object();
    /// <summary>
    /// This lock and the three below each guard one calibrationADC entry (indices 0, 4, 5 and 6 in
    /// the setter). Keeping them separate means a change to one table does not block reads of
    /// another.
    /// </summary>
    object _lockNothing = new object();
    object _lockPressure = new object();
    object _lockCorrection = new object();
    object _lockPressureSv = new object();

    /// <summary>
    /// Guards the CalibrationTemperature collection registered in the setter.
    /// </summary>
    object _lockTemperatureCompensation = new object();

    /// <summary>
    /// Holds the index of the current row in the ADC calibration grid. It is -1 when no row is
    /// current, because IndexOf returns -1 for a null or missing item.
    /// </summary>
    int calibrationADCSelectedRow = -1;
    /// <summary>
    /// Same convention as above, for the temperature calibration grid.
    /// </summary>
    int calibrationTemperatureADCSelectedRow = -1;
    #endregion

    #region Constructors
    /// <summary>
    /// Builds the fixed choice lists once. Several handlers send a list's SelectedIndex straight to
    /// the device, so the item order set up here is part of the data written.
    /// </summary>
    public ID_F_ISO_Form()
    {
      // Must run first so the named controls exist before items are added to them.
      InitializeComponent();

      // Adds polling addresses 0 to 63. Item position equals the address, so BSetPollingAddr_Click
      // can send SelectedIndex directly: the 11th item means address 10.
      for (int i = 0; i < 64; i++)
      {
        ComboBoxItem cbi = new ComboBoxItem();
        cbi.Content = i.ToString();
        cbi.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
        this.cbPollingAddr.Items.Add(cbi);
      }

      // Adds 51 items from 0.0 to 10.0 in steps of 0.2. The display text is item number times 0.2,
      // but C221_WriteSqrtParams receives the index itself. For example, the item showing "1.0" is
      // index 5, so the byte 5 is sent.
      for (int i = 0; i <= 50; i++)
      {
        ComboBoxItem cbi = new ComboBoxItem();
        // The float cast happens before formatting, and "F1" uses the current culture, so the
        // decimal separator may be a comma.
        cbi.Content = ((float)(i * 0.2)).ToString("F1");
        cbi.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
        this.cbSqrtLinear.Items.Add(cbi);
      }

      // Cut-off list with the same 0.0 to 10.0 values and the same index-is-value rule as the
      // linearization list.
      for (int i = 0; i <= 50; i++)
      {
        ComboBoxItem cbi = new ComboBoxItem();
        cbi.Content = ((float)(i * 0.2)).ToString("F1");
        cbi.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
        this.cbSqrtCutOff.Items.Add(cbi);
      }

      // Hysteresis list, built the same way as the two lists above.
      for (int i = 0; i <= 50; i++)
      {
        ComboBoxItem cbi = new ComboBoxItem();
        cbi.Content = ((float)(i * 0.2)).ToString("F1");
        cbi.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
        this.cbSqrtHyst.Items.Add(cbi);
      }
      // The factory tab starts disabled and hidden. Hidden, unlike Collapsed, still reserves the
      // tab's layout space.
      this.tabFactory.IsEnabled = false;
      this.tabFactory.Visibility = Visibility.Hidden;
    }
    #endregion
    #region Properties
    /// <summary>
    /// Assigning a device is what activates the form: it rebinds the collections and then
    /// immediately sends commands to the device, so the setter does blocking device I/O.
    /// </summary>
    public HartDevice HartDevice
    {
      get
      {
        return _hd;
      }

      set
      {
        // The field is stored first because the lines below read the device back through this
        // property.
        _hd = value;

        // The internal-parameters grid binds to the device's InternalParams object.
        // dgInternalParams_BeginningEdit relies on its Data rows being in the same order as the
        // grid rows.
        dgInternalParams.DataContext = ((Hart.SpecialCommands.SpecialDevice)HartDevice).InternalParams;
        // Lets the grid read InternalParams.Data while another thread changes it, as long as that
        // thread holds _lock.
        BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).InternalParams.Data, _lock);

        // Only calibrationADC entries 0, 4, 5 and 6 are registered. Any other entry chosen in
        // cbCalibrationADCType is bound without cross-thread synchronization.
        BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).calibrationADC[0].CalibrationAdcData, _lockNothing);
        BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).calibrationADC[4].CalibrationAdcData, _lockPressure);
        BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).calibrationADC[5].CalibrationAdcData, _lockCorrection);
        BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).calibrationADC[6].CalibrationAdcData, _lockPressureSv);

        // After the collections are registered, the reads below fill device info, identity data,
        // the primary variable, loop percent, variables 4, 5 and 6 with status, sensor settings
        // and the measurement parameters, in that order.
        BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).CalibrationTemperature, _lockTemperatureCompensation);
        ((SpecialDevice)_hd).C210_ReadDeviceAdditionalInfo();
        ((Hart.UniversalCommands.UniversalDevice)_hd).C015_ReadDeviceInfo();
        ((Hart.UniversalCommands.UniversalDevice)_hd).C013_ReadTDD();
        ((Hart.UniversalCommands.UniversalDevice)_hd).C001_ReadPrimaryVariable();
        ((Hart.UniversalCommands.UniversalDevice)_hd).C002_ReadCurrentPercent();
        ((Hart.UniversalCommands.UniversalDevice)_hd).C009_ReadDeviceVariablesWStatus(new byte[] { 4, 5, 6 });

        ((SpecialDevice)_hd).C214_ReadSensorSettings();
        ((SpecialDevice)_hd).C236_ReadSvSensorSettings();
        ((Hart.UniversalCommands.UniversalDevice)_hd).C014_ReadPVSensorInfo();

        ((SpecialDevice)_hd).C201_ReadSqrtParams();
        ((SpecialDevice)_hd).C232_ReadScalingParams();
        ((SpecialDevice)_hd).C234_ReadDensityCorrection();
      }
    }
    #endregion

    #region Event handlers
    /// <summary>
    /// Reloads the identity fields with C013 and then the stored message with C012.
    /// </summary>
    private void ReadTTD_Click(object sender, RoutedEventArgs e)
    {
      ((Hart.UniversalCommands.UniversalDevice)HartDevice).C013_ReadTDD();
      ((Hart.UniversalCommands.UniversalDevice)HartDevice).C012_ReadMessage();      
    }

    /// <summary>
    /// Writes the identity fields and then the message text.
    /// </summary>
    private void WriteTTD_Click(object sender, RoutedEventArgs e)
    {
      // A date is required, and the check runs before either command, so a missing date sends
      // nothing.
      if (!dpDate.SelectedDate.HasValue)
      {
        MessageBox.Show("Выберите дату", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
        return;
      }
      ((Hart.UniversalCommands.UniversalDevice)HartDevice).C018_WriteTDD(tbTag.Text, tbDescription.Text, dpDate.SelectedDate.Value);
      ((Hart.UniversalCommands.UniversalDevice)HartDevice).C017_WriteMessage(tbMessage.Text);
    }

    /// <summary>
    /// Refreshes the live readings: the primary variable, loop percent, sensor info, and device
    /// variables 4, 5 and 6 with status.
    /// </summary>
    private void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
    {
      ((Hart.UniversalCommands.UniversalDevice)HartDevice).C001_ReadPrimaryVariable();
      ((Hart.UniversalCommands.UniversalDevice)HartDevice).C002_ReadCurrentPercent();
      ((Hart.UniversalCommands.UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
      ((Hart.UniversalCommands.UniversalDevice)HartDevice).C009_ReadDeviceVariablesWStatus(new byte[] { 4, 5, 6 });
    }

    /// <summary>
    /// Rereads every value that BWriteMeasureSettings_Click writes, so the form can be reset to
    /// what the device holds.
    /// </summary>
    private void BReadMeasureSettings_Click(object sender, RoutedEventArgs e)
    {
      ((Hart.UniversalCommands.UniversalDevice)HartDevice).C001_ReadPrimaryVariable();
      ((Hart.UniversalCommands.UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
      ((Hart.UniversalCommands.UniversalDevice)HartDevice).C015_ReadDeviceInfo();
      ((SpecialDevice)HartDevice).C201_ReadSqrtParams();
      ((SpecialDevice)HartDevice).C232_ReadScalingParams();
      ((SpecialDevice)HartDevice).C234_ReadDensityCorrection();
    }

    /// <summary>
    /// All six numbers are parsed and all five selections are checked before any command is sent,
    /// so bad input aborts with nothing written. After that, the commands run in order, and an
    /// exception part-way through skips only the commands that come after it.
    /// </summary>
    private void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // Any exception from a parse lands in the catch below and is shown to the user.
        float lowerPressure = TextParser.GetFloat(tbPVLowerValue.Text);
				// The upper range value comes from its own box and is paired with the lower value
				// in C035.
				float upperPressure = TextParser.GetFloat(tbPVUpperValue.Text);
        float threshold = TextParser.GetFloat(tbPVDempferValue.Text);
        float scalingMin = TextParser.GetFloat(tbScalingMin.Text);
        float scalingMax = TextParser.GetFloat(tbScalingMax.Text);
        float densityCorrection = TextParser.GetFloat(tbDensityCorrection.Text);

        // These checks throw plain exceptions so the shared catch displays the message text. An
        // empty selection is -1 and would otherwise be cast to a byte.
        if (cbSqrtLinear.SelectedIndex == -1) { throw new Exception("Выберите процент линеаризации сигнала для корнеизвлекающей ф-ции"); }
        if (cbSqrtCutOff.SelectedIndex == -1) { throw new Exception("Выберите процент отсчечки сигнала для корнеизвлекающей ф-ции"); }
        if (cbSqrtHyst.SelectedIndex == -1) { throw new Exception("Выберите процент гистерезиса сигнала для корнеизвлекающей ф-ции"); }
        if (cbScalingType.SelectedIndex == -1) { throw new Exception("Выберите тип величины масштабирования"); }
        // The transfer function is picked by description text, which GetValueFromDescription maps
        // back to the enum value.
        if (cbTransferFunction.SelectedValue == null) { throw new Exception("Выберите передаточную функцию"); }

				// Writes the range first, then damping and transfer function, then the
				// square-root, scaling and density settings.
				HartDevice.C035_WritePVRangeValue(lowerPressure, upperPressure);
        HartDevice.C034_WritePVDempferValue(threshold);
        HartDevice.C047_WritePVTransferFunction(Enums.GetValueFromDescription<Enums.TransferFunction>(cbTransferFunction.SelectedValue.ToString()));

        // Sends list indices 0 to 50, not the displayed percentages (see the constructor).
        HartDevice.C221_WriteSqrtParams((byte)cbSqrtLinear.SelectedIndex, (byte)cbSqrtCutOff.SelectedIndex, (byte)cbSqrtHyst.SelectedIndex);

        // Casting SelectedIndex to ScalingType depends on the combo box items being in the same
        // order as the enum.
        HartDevice.C233_WriteScalingParams(scalingMin, scalingMax, (Enums.ScalingType)cbScalingType.SelectedIndex);
        HartDevice.C235_WriteDensityCorrection(densityCorrection);

			}
      catch (Exception ex)
      {
        // The user sees the exception's own text, while the log always gets the same fixed
        // description.
        MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
        Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
      }
    }

    /// <summary>
    /// The confirmation defaults to No, so only an explicit Yes sets the current value as the lower
    /// range.
    /// </summary>
    private void BSetCurrentAsMinimum_Click(object sender, RoutedEventArgs e)
    {
      if (MessageBox.Show("Вы уверены что хотите осуществить данное действие?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
      {
        HartDevice.C037_SetPVLowerRange();
      }
    }

    /// <summary>
    /// Same confirmation pattern, used for the upper range.
    /// </summary>
    private void BSetCurrentAsMaximum_Click(object sender, RoutedEventArgs e)
    {
      if (MessageBox.Show("Вы уверены что хотите осуществить данное действие?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
      {
        HartDevice.C036_SetPVUpperRange();
      }
    }    

    /// <summary>
    /// After confirmation, the zero command is sent for DeviceVariable.Temperature.
    /// </summary>
    private void bSetZero_Click(object sender, RoutedEventArgs e)
    {
      if (MessageBox.Show("Вы уверены что хотите осуществить данное действие?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
      {
        HartDevice.C052_SetDeviceVariableZero(Enums.DeviceVariable.Temperature);
      }
    }

    /// <summary>
    /// Mode 0 is sent to leave fixed-current output.
    /// </summary>
    private void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
    {
      HartDevice.C040_SetFixedCurrentMode(0);
    }

    private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
    {
      // The button's Tag selects the current. Tags 5 to 9 map to 4, 8, 12, 16 and 20, and tag 0
      // maps to 0. Any other tag sends nothing. For example, Tag 7 sends 12. A null Tag converts
      // to 0.
      switch (Convert.ToByte((sender as Button).Tag))
      {        
        case 0: HartDevice.C040_SetFixedCurrentMode(0); break;
        case 5: HartDevice.C040_SetFixedCurrentMode(4); break;
        case 6: HartDevice.C040_SetFixedCurrentMode(8); break;
        case 7: HartDevice.C040_SetFixedCurrentMode(12); break;
        case 8: HartDevice.C040_SetFixedCurrentMode(16); break;
        case 9: HartDevice.C040_SetFixedCurrentMode(20); break;
      }
    }

    private void BSetSettedSource_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // Any value that parses is sent as the fixed current; no range check is done here.
        float value = TextParser.GetFloat(tbSettedSource.Text);

        HartDevice.C040_SetFixedCurrentMode(value);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
        Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
      }
    }

    private void BResetToFactory_Click(object sender, RoutedEventArgs e)
    {
      // The prompt warns that the reset cannot be undone, and No is the default answer.
      if (MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
      {
        ((SpecialDevice)HartDevice).C206_ResetToFactory();
      }
    }

    private void BSetPollingAddr_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // The selected index is the address itself, from 0 to 63, as built in the constructor.
        if (cbPollingAddr.SelectedIndex != -1)
        {          
          ((Hart.UniversalCommands.UniversalDevice)HartDevice).C006_WritePollingAdr((byte)cbPollingAddr.SelectedIndex);
        }
        else
        {
          // The message names the missing field so the shared catch can show it.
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
      try
      {
       // Convert.ToUInt32 throws on text, negative numbers or values above UInt32.MaxValue, and
       // the catch reports it.
       UInt32 val = Convert.ToUInt32(tbAssemblyNum.Text);
       // The assembly number must fit in 24 bits. 16777215 is accepted and 16777216 is rejected,
       // so the int cast below cannot overflow.
       if (val >= 16777216)
	      {
          throw new Exception("Введенное число больше 16777215 (2^24-1)");
 	      }

       ((UniversalDevice)HartDevice).C019_WriteAssemblyNum((int)val);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
        Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
      }
    }

    #region Factory functions
    /// <summary>
    /// Records the chosen calibration type on the device, then points the temperature box, count
    /// field and grid at calibrationADC[SelectedIndex]. The cast to CalibrationType depends on the
    /// items being in enum order.
    /// </summary>
    private void CbCalibrationADCType_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      ((SpecialDevice)HartDevice).SelectedCalibrationADC = (Enums.CalibrationType)cbCalibrationADCType.SelectedIndex;
      // The null checks are needed because the event can fire during InitializeComponent, before
      // controls declared later in the markup exist.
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

    #region Factory measure functions
    private void BCalibrationADCReadRaw_Click(object sender, RoutedEventArgs e)
    {

    }

    private void DgCalibrationADC_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Stores the current row's index, or -1 when no row is current.
      calibrationADCSelectedRow = dgCalibrationADC.Items.IndexOf(dgCalibrationADC.CurrentItem);
    }
    private void BCalibrationADCCalc_Click(object sender, RoutedEventArgs e)
    {

    }

    #endregion Factory measure functions
    #region Factory sensor functions
    private void BReadCalibrationADC_Click(object sender, RoutedEventArgs e)
    {

    }

    private void BReadSensorSettings_Click(object sender, RoutedEventArgs e)
    {
      ((SpecialDevice)HartDevice).C214_ReadSensorSettings();
    }

    private void bReadSvSensorSettings_Click(object sender, RoutedEventArgs e)
    {
      ((SpecialDevice)HartDevice).C236_ReadSvSensorSettings();
    }

    private void BWriteSensorSettings_Click(object sender, RoutedEventArgs e)
    {

    }
    #endregion Factory sensor functions
    #region Factory 
    /// <summary>
    /// Reads device info together with the high loop-error current, so both alarm controls refresh.
    /// </summary>
    private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
    {
      ((Hart.UniversalCommands.UniversalDevice)HartDevice).C015_ReadDeviceInfo();
      ((SpecialDevice)HartDevice).C207_ReadLoopErrorHighValue();
    }

    private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // Writes the current value first, then the alarm level. A missing alarm-level selection
        // makes SelectedValue.ToString throw inside the try, and the catch reports it.
        float eventValue = TextParser.GetFloat(tbAlarmCurrentHighValue.Text);

        ((SpecialDevice)HartDevice).C208_WriteLoopErrorHighValue(eventValue);
        // The alarm level is chosen by description text, in the same way as the transfer function.
        HartDevice.C100_WritePVAlarmCode(Enums.GetValueFromDescription<Enums.AlarmLevel>(cbLoopAlarmLevel.SelectedValue.ToString()));
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
        Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных уровня значения тока при высокой ошибке");
      }
    }
    #endregion Factory 
    #region Factory 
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
    #endregion Factory 
    #region Factory Calibration loop output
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
      ((Hart.UniversalCommands.UniversalDevice)HartDevice).C003_ReadCurrent4Value();
    }

    private void bCalibWriteUID_Click(object sender, RoutedEventArgs e)
    {
    }
    #endregion Factory Calibration loop output
    #region Factory Params

    private void dgInternalParams_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
    {
    }

    private void dgInternalParams_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
    {
      // Uses the row's position as the index into InternalParams.Data, so the grid rows must stay
      // in the same order as the collection.
      int index = e.Row.GetIndex();

      if (((SpecialDevice)HartDevice).InternalParams.Data[index].IsReadOnly == true)
      {
        // Cancelling here stops the cell from entering edit mode for parameters marked read-only.
        e.Cancel = true;
      }
    }
    #endregion Factory Params
    #endregion Factory functions

    /// <summary>
    /// Resets the adjustment of sensor 1.
    /// </summary>
    private void bResetAdjust_Click(object sender, RoutedEventArgs e)
    {
      ((SpecialDevice)HartDevice).C205_ResetSensorAdjust(1);
    }

    /// <summary>
    /// Handed to UserCalibrationMeasure as its ReadRawPV callback, so the dialog reads raw values
    /// without holding the device itself.
    /// </summary>
    private void ReadRawPV(int sensorNum)
    {
      ((SpecialDevice)HartDevice).C204_GetRawSensor(sensorNum);
    }

    /// <summary>
    /// The dialog's Adjust callback. The flag chooses the zero command (C202) or the span command
    /// (C203), each taking the raw reading and the reference value.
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
    /// Opens the calibration dialog in zero mode (true) for sensor 1.
    /// </summary>
    private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
    {
      // ShowDialog blocks until the user closes the dialog. While it is open, device calls go
      // through the two callbacks set below.
      UserCalibrationMeasure calibForm = new UserCalibrationMeasure(true, 1);
      calibForm.Owner = Application.Current.MainWindow;
      calibForm.DataContext = HartDevice;
      calibForm.ReadRawPV = ReadRawPV;
      calibForm.Adjust = AdjustPV;
      calibForm.ShowDialog();
    }

    /// <summary>
    /// Opens the same dialog in span mode (false) for sensor 1.
    /// </summary>
    private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
    {
      UserCalibrationMeasure calibForm = new UserCalibrationMeasure(false, 1);
      calibForm.Owner = Application.Current.MainWindow;
      calibForm.DataContext = HartDevice;
      calibForm.ReadRawPV = ReadRawPV;
      calibForm.Adjust = AdjustPV;
      calibForm.ShowDialog();
    }


    /// <summary>
    /// Sends the same reset as bResetAdjust_Click, for sensor 1.
    /// </summary>
    private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e)
    {
      ((SpecialDevice)HartDevice).C205_ResetSensorAdjust(1);
    }

    /// <summary>
    /// Does exactly what bAdjustZeroInternal_Click does: zero mode for sensor 1.
    /// </summary>
    private void bAdjustZero_Click(object sender, RoutedEventArgs e)
    {
      UserCalibrationMeasure calibForm = new UserCalibrationMeasure(true, 1);
      calibForm.Owner = Application.Current.MainWindow;
      calibForm.DataContext = HartDevice;
      calibForm.ReadRawPV = ReadRawPV;
      calibForm.Adjust = AdjustPV;
      calibForm.ShowDialog();
    }

    /// <summary>
    /// Does exactly what bAdjustSpanInternal_Click does: span mode for sensor 1.
    /// </summary>
    private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
    {
      UserCalibrationMeasure calibForm = new UserCalibrationMeasure(false, 1);
      calibForm.Owner = Application.Current.MainWindow;
      calibForm.DataContext = HartDevice;
      calibForm.ReadRawPV = ReadRawPV;
      calibForm.Adjust = AdjustPV;
      calibForm.ShowDialog();
    }

    private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
    }


    #region Button click handlers

    /// <summary>
    /// Reads the additional device status.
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
        // Non-numeric or out-of-range text is caught below.
        UInt32 passwd = Convert.ToUInt32(tbDeviceAccessPassword.Text, CultureInfo.InvariantCulture);

        HartDevice.C213_Write_WriteProtection(passwd);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
        Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных пароля");
      }
    }

    /// <summary>
    /// Restarts the device only after the user confirms. No is the default answer.
    /// </summary>
    private void bDeviceReset_Click(object sender, RoutedEventArgs e)
    {
      if (MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
      {
        HartDevice.C042_DeviceReset();
      }
    }


    private void bFactoryReadSensorSettings_Click(object sender, RoutedEventArgs e)
    {

    }
    private void bFactoryWriteSensorSettings_Click(object sender, RoutedEventArgs e)
    {

    }

    /// <summary>
    /// Reads the loop filter setting.
    /// </summary>
    private void bReadFilterUA_Click(object sender, RoutedEventArgs e)
    {
      ((SpecialDevice)HartDevice).C225_ReadLoopFilter();
    }

    private void bWriteFilterUA_Click(object sender, RoutedEventArgs e)
    {
      // Narrows the control's value to a byte before sending it.
      byte threshold = (byte)tbFilterUA.Value;

      ((SpecialDevice)HartDevice).C226_WriteLoopFilter(threshold);
    }

    #region Factory Trimpots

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

    #endregion Factory Trimpots

    #region Factory Temperature functions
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

    #endregion Factory Temperature functions

    /// <summary>
    /// Reads the peak detector values.
    /// </summary>
    private void bReadPeakDetector_Click(object sender, RoutedEventArgs e)
    {
      ((SpecialDevice)HartDevice).C227_ReadPeakDetector();
    }

    /// <summary>
    /// Resets the peak detector.
    /// </summary>
    private void bResetPeakDetector_Click(object sender, RoutedEventArgs e)
    {
      ((SpecialDevice)HartDevice).C228_ResetPeakDetector();
    }

    private void dgCalibrationTemperatureADC_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Same row-tracking rule as the ADC grid: the index is -1 when no row is current.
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
    private void bReadMeasureRangeSettingsFactory_Click(object sender, RoutedEventArgs e)
    {

    }
    private void bWriteMeasureRangeSettingsFactory_Click(object sender, RoutedEventArgs e)
    {

    }

    /// <summary>
    /// Changes the units for the primary variable, then rereads the value, device info and sensor
    /// info so the displayed numbers appear in the new units.
    /// </summary>
    private void bWriteSi_Click(object sender, RoutedEventArgs e)
    {
			// Returns before any command when no units are chosen.
			if (cbPVUnits.SelectedIndex == -1)
			{
				MessageBox.Show("Выберите величину пересчета измеренного давления", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
				return;
      }

      // The units are chosen by description text, in the same way as the other enum lists.
      HartDevice.C044_WritePVUnits(Enums.GetValueFromDescription<Enums.UnitsCodes>(cbPVUnits.SelectedValue.ToString()));

      ((Hart.UniversalCommands.UniversalDevice)HartDevice).C001_ReadPrimaryVariable();
      ((Hart.UniversalCommands.UniversalDevice)HartDevice).C015_ReadDeviceInfo();
      ((Hart.UniversalCommands.UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
		}

    /// <summary>
    /// Switches the primary variable to a fixed simulated value.
    /// </summary>
    private void bSetPvSimulation_Click(object sender, RoutedEventArgs e)
    {
			try
			{
				// A parse failure is caught below, and nothing is sent.
				float value = TextParser.GetFloat(tbPVFixedValue.Text);

				((SpecialDevice)HartDevice).C229_SetPVSimulationValue(Enums.DeviceVariableCommand.FixedValue, value);
      }
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
				Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи значения симуляции VP");
			}
		}

    /// <summary>
    /// Ends simulation by sending Normal mode with a value of 0.
    /// </summary>
    private void bDisablePvSimulation_Click(object sender, RoutedEventArgs e)
    {
			((SpecialDevice)HartDevice).C229_SetPVSimulationValue(Enums.DeviceVariableCommand.Normal, 0);
		}

    /// <summary>
    /// Reads the zero trimpot state.
    /// </summary>
    private void cbReadTrimZeroUser_Click(object sender, RoutedEventArgs e)
    {
      ((SpecialDevice)HartDevice).C246_ReadTrimpot(Enums.TrimPotType.Zero);
    }

    /// <summary>
    /// IsChecked == true turns an unchecked or indeterminate box into false.
    /// </summary>
    private void cbWriteTrimZeroUser_Click(object sender, RoutedEventArgs e)
    {
			((SpecialDevice)HartDevice).C247_WriteTrimpot(Enums.TrimPotType.Zero, cbTrimZeroActiveUser.IsChecked == true);
		}

    /// <summary>
    /// Reads the span trimpot state.
    /// </summary>
    private void cbReadTrimSpanUser_Click(object sender, RoutedEventArgs e)
    {
			((SpecialDevice)HartDevice).C246_ReadTrimpot(Enums.TrimPotType.Span);
		}

    /// <summary>
    /// Same check-box mapping as the zero trimpot.
    /// </summary>
    private void cbWriteTrimSpanUser_Click(object sender, RoutedEventArgs e)
    {
			((SpecialDevice)HartDevice).C247_WriteTrimpot(Enums.TrimPotType.Span, cbTrimSpanActiveUser.IsChecked == true);
		}

		/// <summary>
		/// Sends the range from the same two text boxes as BWriteMeasureSettings_Click, but through
		/// C224. The prompt says this ignores the range allowed by the sensor parameters, so it is
		/// sent only after a Yes in the Xceed message box.
		/// </summary>
		private void bSetPVRangeForce_Click(object sender, RoutedEventArgs e)
		{
			if (Xceed.Wpf.Toolkit.MessageBox.Show("Вы уверены что хотите принудительно установить диапазон измерения устройства ?\r\n\r\n" +
				"Данный метод игнорирует разрешенный диапазон из параметров сенсора", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
			{
				try
				{
					// Both values are parsed before the command, so a bad entry sends nothing.
					float lowerPressure = TextParser.GetFloat(tbPVLowerValue.Text);
					float upperPressure = TextParser.GetFloat(tbPVUpperValue.Text);

					((SpecialDevice)HartDevice).C224_WriteForcePVRangeValue(lowerPressure, upperPressure);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
					Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
				}
			}
		}
    #endregion Button click handlers

    #endregion
  }
}
