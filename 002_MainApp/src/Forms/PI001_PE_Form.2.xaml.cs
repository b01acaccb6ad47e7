/*
 * Turns the service screen's buttons into HART commands sent to one connected transmitter, and
 * shows what the device returns through bindings. Setting HartDevice is the starting point: it
 * binds the internal-parameter and calibration grids to the device's collections, registers a lock
 * for each collection, and reads the device's identity, ranges and sensor settings before any
 * button is used. Every handler casts the same device object to UniversalDevice, CommonDevice or
 * SpecialDevice depending on which command set it needs, so the object must implement all three.
 * Write handlers parse the text fields first and show any parse or device error in a message box
 * and the log. Options that depend on the device revision or software version are shown or hidden
 * once the device has been read.
 */
#region Using directives

using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using System.Globalization;

using Hart;
using Hart.SpecialCommands;
using Hart.CommonCommands;
using Hart.UniversalCommands;
using static Hart.UniversalCommands.Enums;
using MainApp.Forms;
using MainApp.Converters;
#pragma warning disable
#endregion

namespace MainApp.Forms
{
	/// <summary>
	/// Логика взаимодействия для PI001_PE_Form.xaml
	/// </summary>
	public partial class PI001_PE_Form : System.Windows.Controls.UserControl, IHartDevice
	{
		#region Variables
		/// <summary>
		/// The connected device that every handler sends commands to; it is replaced as a whole
		/// through HartDevice.
		/// </summary>
		private Hart.Device _hd = new Hart.Device();
		/// <summary>
		/// Lock registered for InternalParams.Data, so WPF can read that collection while another
		/// thread changes it.
		/// </summary>
		private Object _lock    = new Object();
		/// <summary>
		/// One lock per calibration ADC collection, each used only by
		/// EnableCollectionSynchronization in the HartDevice setter.
		/// </summary>
		private Object _lockNothing    = new Object();
		private Object _lockThermopair = new Object();
		private Object _lockCompenstion     = new Object();
		private Object _lockResistance  = new Object();
		private Object _lockPressure    = new Object();
		private Object _lockCorrection  = new Object();
		#endregion
		#region Properties
		#region HartDevice
		/// <summary>
		/// Accessor for the device; assigning it also binds the grids and reads the device's
		/// current state.
		/// </summary>
		public Device HartDevice
        {
			get
			{
				return _hd;
			}
			// Because the `as` casts give null for a device of another type, any object that is
			// not a SpecialDevice makes the setter throw NullReferenceException partway through
			// the bindings.
			set
			{
				_hd = value;
				dgInternalParams.DataContext = (HartDevice as SpecialDevice).InternalParams;
				// Makes the grids' bound collections safe to change from a non-UI thread: WPF
				// takes the given lock whenever it reads the collection. Each of the six
				// calibration types gets its own collection and its own lock.
				System.Windows.Data.BindingOperations.EnableCollectionSynchronization((HartDevice as SpecialDevice).InternalParams.Data, _lock);
				System.Windows.Data.BindingOperations.EnableCollectionSynchronization((HartDevice as SpecialDevice).calibrationADC[(int)CalibrationType.Nothing].CalibrationAdcData, _lockNothing);
				System.Windows.Data.BindingOperations.EnableCollectionSynchronization((HartDevice as SpecialDevice).calibrationADC[(int)CalibrationType.Thermopair].CalibrationAdcData, _lockThermopair);
				System.Windows.Data.BindingOperations.EnableCollectionSynchronization((HartDevice as SpecialDevice).calibrationADC[(int)CalibrationType.Compensation].CalibrationAdcData, _lockCompenstion);
				System.Windows.Data.BindingOperations.EnableCollectionSynchronization((HartDevice as SpecialDevice).calibrationADC[(int)CalibrationType.Resistance].CalibrationAdcData, _lockResistance);
				System.Windows.Data.BindingOperations.EnableCollectionSynchronization((HartDevice as SpecialDevice).calibrationADC[(int)CalibrationType.Pressure].CalibrationAdcData, _lockPressure);
				System.Windows.Data.BindingOperations.EnableCollectionSynchronization((HartDevice as SpecialDevice).calibrationADC[(int)CalibrationType.Correction].CalibrationAdcData, _lockCorrection);
				(_hd as SpecialDevice).C210_ReadDeviceAdditionalInfo();
				(_hd as UniversalDevice).C013_ReadTDD();
				(_hd as UniversalDevice).C001_ReadPrimaryVariable();
				(_hd as UniversalDevice).C002_ReadCurrentPercent();
				(_hd as UniversalDevice).C014_ReadPVSensorInfo();
				(_hd as UniversalDevice).C015_ReadDeviceInfo();
				(_hd as SpecialDevice).C214_ReadSensorSettings();
				// The revision checks come after the reads above, so they use the values the
				// device just reported.
				if ((_hd as UniversalDevice).DeviceRevision>=2)
				{
					(_hd as SpecialDevice).C222_ReadSensorMalfunctionBit();
				}
				// PV simulation is only offered from revision 3; the group starts collapsed in the
				// layout and stays that way for older devices.
				if ((_hd as UniversalDevice).DeviceRevision >= 3)
				{
					gbSimulationPV.Visibility = Visibility.Visible;
				}
			}
		}
		#endregion
		#endregion
		#region FactoryCalibration Variables
		/// <summary>
		/// Index of the row last made current in the calibration ADC grid; -1 means no row.
		/// </summary>
		private int calibrationADCSelectedRow = -1;
		#endregion
		/// <summary>
		/// Fills the polling address list and hides the factory area, which starts both disabled
		/// and collapsed.
		/// </summary>
		public PI001_PE_Form()
		{
			this.InitializeComponent();
			// заполняем полинг адреса
			for (int i = 0; i < 64; i++)
            {
				// Item i shows the text i, so SelectedIndex equals the chosen address. For
				// example, picking "17" gives index 17, and BSetPollingAddr_Click sends exactly
				// that.
				ComboBoxItem cbi = new ComboBoxItem();
				cbi.Content = i.ToString();
				cbi.HorizontalAlignment = HorizontalAlignment.Center;
				cbPollingAddr.Items.Add(cbi);
			}
			tabFactory.IsEnabled = false;
			tabFactory.Visibility = Visibility.Collapsed;
		}
		#region Universal Buttons
		/// <summary>
		/// Reads the tag, descriptor and date first, then the message, which the device returns
		/// through a separate command.
		/// </summary>
		private void ReadTTD_Click(object sender, RoutedEventArgs e)
		{
			(HartDevice as UniversalDevice).C013_ReadTDD();
			(HartDevice as UniversalDevice).C012_ReadMessage();
		}

		/// <summary>
		/// With no date picked the user is asked for one, and nothing is sent.
		/// </summary>
		private void WriteTTD_Click(object sender, RoutedEventArgs e)
		{
			if (dpDate.SelectedDate == null)
			{
				MessageBox.Show("Выберете дату");
				return;
			}
			(HartDevice as UniversalDevice).C018_WriteTDD(this.tbTag.Text, this.tbDescription.Text, this.dpDate.SelectedDate.Value);
			(HartDevice as UniversalDevice).C017_WriteMessage(this.tbMessage.Text);
		}

		/// <summary>
		/// Refreshes the primary variable, loop current percent and sensor limits in that order.
		/// </summary>
		private void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
		{
			(HartDevice as UniversalDevice).C001_ReadPrimaryVariable();
			(HartDevice as UniversalDevice).C002_ReadCurrentPercent();
			(HartDevice as UniversalDevice).C014_ReadPVSensorInfo();
		}

		private void BReadMeasureSettings_Click(object sender, RoutedEventArgs e)
		{
			(HartDevice as UniversalDevice).C015_ReadDeviceInfo();
			(HartDevice as UniversalDevice).C014_ReadPVSensorInfo();
		}

		/// <summary>
		/// All three numbers are parsed before anything is sent, so a bad entry in any field writes
		/// nothing. Once sending starts, the order is range, then damping, then transfer function,
		/// and a failure partway through leaves the earlier writes in effect.
		/// </summary>
		private void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				float lower = TextParser.GetFloat(this.tbPVLowerValue.Text);
				float upper = TextParser.GetFloat(this.tbPVUpperValue.Text);
				float dempfer = TextParser.GetFloat(this.tbPVDempferValue.Text);
				(HartDevice as CommonDevice).C035_WritePVRangeValue(lower, upper);
				(HartDevice as CommonDevice).C034_WritePVDempferValue(dempfer);
				(HartDevice as CommonDevice).C047_WritePVTransferFunction(Enums.GetValueFromDescription<TransferFunction>(this.cbTransferFunction.SelectedValue.ToString()));
			}
			catch (Exception ex)
			{
				// This block also catches a null SelectedValue from an empty transfer function
				// combo.
				MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
				Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
			}

		}

		/// <summary>
		/// Asks the device to use its current reading as the new lower range value; the upper range
		/// comes from the next handler.
		/// </summary>
		private void BSetCurrentAsMinimum_Click(object sender, RoutedEventArgs e)
		{
			(HartDevice as CommonDevice).C037_SetPVLowerRange();
		}

		private void BSetCurrentAsMaximum_Click(object sender, RoutedEventArgs e)
		{
			(HartDevice as CommonDevice).C036_SetPVUpperRange();

		}

		/// <summary>
		/// Sending zero as the fixed current value turns fixed-current mode off.
		/// </summary>
		private void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
		{
			(HartDevice as CommonDevice).C040_SetFixedCurrentMode(0);
		}

		/// <summary>
		/// Used by all five fixed-current buttons. Each button's Tag picks the current in mA: Tag 5
		/// → 4, 6 → 8, 7 → 12, 8 → 16, 9 → 20. Any other tag sends nothing.
		/// </summary>
		private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
		{
			var btn = (sender as System.Windows.Controls.Button);
			// проверяем тэг нажатой кнопки
			switch (System.Convert.ToByte(btn.Tag))
			{
				case 0:
					(HartDevice as CommonDevice).C040_SetFixedCurrentMode(0);
					break;
				case 5:
					(HartDevice as CommonDevice).C040_SetFixedCurrentMode(4);
					break;
				case 6:
					(HartDevice as CommonDevice).C040_SetFixedCurrentMode(8);
					break;
				case 7:
					(HartDevice as CommonDevice).C040_SetFixedCurrentMode(12);
					break;
				case 8:
					(HartDevice as CommonDevice).C040_SetFixedCurrentMode(16);
					break;
				case 9:
					(HartDevice as CommonDevice).C040_SetFixedCurrentMode(20);
					break;
			}
		}

		/// <summary>
		/// Sends whatever current the user typed, in the same mA units as the preset buttons, for
		/// example "10.5" gives 10.5 mA.
		/// </summary>
		private void BSetSettedSource_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				float value = TextParser.GetFloat(this.tbSettedSource.Text);
				(HartDevice as CommonDevice).C040_SetFixedCurrentMode(value);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
				Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
			}

		}

		#endregion
		#region Special Buttons

		/// <summary>
		/// The confirmation defaults to No, so pressing Enter by accident does not reset the
		/// device.
		/// </summary>
		private void BResetToFactory_Click(object sender, RoutedEventArgs e)
		{
			if (MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
			{
				(HartDevice as SpecialDevice).C206_ResetToFactory();
			}

		}

		/// <summary>
		/// SelectedIndex is -1 when nothing is chosen; that case goes to the catch block as an
		/// error instead of sending an address.
		/// </summary>
		private void BSetPollingAddr_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (this.cbPollingAddr.SelectedIndex != -1)
				{
					(HartDevice as UniversalDevice).C006_WritePollingAdr((byte)this.cbPollingAddr.SelectedIndex);
				}
				else
				{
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
		/// Convert.ToUInt32 throws for non-numeric or negative text, and the check below keeps the
		/// value within 24 bits. For example, 16777215 is sent, while 16777216 is rejected.
		/// </summary>
		private void BSetAssemblyNumber_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				uint assemblyNum = System.Convert.ToUInt32(this.tbAssemblyNum.Text);
				if(assemblyNum>=16777216) throw new Exception("Введенное число больше 16777215 (2^24-1)");
				(HartDevice as UniversalDevice).C019_WriteAssemblyNum((int)assemblyNum);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
				Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
			}

		}

		#endregion
		#region Additional
		/// <summary>
		/// Resets the user trim of sensor 1, the same sensor number the adjust dialogs use.
		/// </summary>
		private void bResetAdjust_Click(object sender, RoutedEventArgs e)
		{
			(HartDevice as SpecialDevice).C205_ResetSensorAdjust(1);
		}
		/// <summary>
		/// Called back by UserCalibrationMeasure when it needs a raw reading of the given sensor.
		/// </summary>
		private void ReadRawPV(int sensorNum)
        {
			(HartDevice as SpecialDevice).C204_GetRawSensor(sensorNum);
		}
		/// <summary>
		/// Called back by the dialog with the raw reading and the reference value. The flag picks a
		/// zero trim or a span trim.
		/// </summary>
		private void AdjustPV(int sensorNum, bool IsZeroAdjust, float raw, float etalon)
        {
			if(IsZeroAdjust)
            {
				(HartDevice as SpecialDevice).C202_AdjustSensorZero(sensorNum, raw, etalon);
			}
			else
			{
				(HartDevice as SpecialDevice).C203_AdjustSensorSpan(sensorNum, raw, etalon);
			}
		}
		/// <summary>
		/// Every adjust button builds the same dialog: the first argument chooses zero (true) or
		/// span (false) trim, and the second is sensor 1. The dialog binds to the device and
		/// reaches it only through the two callbacks. ShowDialog blocks until the dialog closes.
		/// </summary>
		private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
		{
			UserCalibrationMeasure wnd = new UserCalibrationMeasure(true, 1);
			wnd.Owner = System.Windows.Application.Current.MainWindow;
			wnd.DataContext = HartDevice;
			wnd.ReadRawPV+= new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV);
			wnd.Adjust += new UserCalibrationMeasure.AdjustHandler(AdjustPV);
			wnd.ShowDialog();
		}
		private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
		{
			UserCalibrationMeasure wnd = new UserCalibrationMeasure(false, 1);
			wnd.Owner = System.Windows.Application.Current.MainWindow;
			wnd.DataContext = HartDevice;
			wnd.ReadRawPV += new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV);
			wnd.Adjust += new UserCalibrationMeasure.AdjustHandler(AdjustPV);
			wnd.ShowDialog();
		}

		private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e)
		{
			(HartDevice as SpecialDevice).C205_ResetSensorAdjust(1);
		}
		private void bAdjustZero_Click(object sender, RoutedEventArgs e)
		{
			UserCalibrationMeasure wnd = new UserCalibrationMeasure(true, 1);
			wnd.Owner = System.Windows.Application.Current.MainWindow;
			wnd.DataContext = HartDevice;
			wnd.ReadRawPV += new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV);
			wnd.Adjust += new UserCalibrationMeasure.AdjustHandler(AdjustPV);
			wnd.ShowDialog();
		}
		private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
		{
			UserCalibrationMeasure wnd = new UserCalibrationMeasure(false, 1);
			wnd.Owner = System.Windows.Application.Current.MainWindow;
			wnd.DataContext = HartDevice;
			wnd.ReadRawPV += new UserCalibrationMeasure.ReadRawPVHandler(ReadRawPV);
			wnd.Adjust += new UserCalibrationMeasure.AdjustHandler(AdjustPV);
			wnd.ShowDialog();
		}

		/// <summary>
		/// SelectionChanged is a routed event, so selection changes in the inner combo boxes, data
		/// grids and the nested factory tab control bubble up to here as well. The OriginalSource
		/// check keeps only real tab changes.
		/// </summary>
		private void TabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (e.OriginalSource == tabControlGeneral)
			{
				if (tabSpecial.IsSelected)
                {
					// The version checks run each time the tab is opened, so they use the device
					// data that was read most recently.
					gbPeakDetector.Visibility = (HartDevice as UniversalDevice).DeviceRevision >= 2 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
				}
				if(tabSource.IsSelected)
				{
					cbIsSensorMalfunctionBit.Visibility = (HartDevice as UniversalDevice).SwVersion >= 2 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
				}
			}
		}
		#endregion
		#region Sensor
		private void BReadSensorSettings_Click(object sender, RoutedEventArgs e)
		{
			(HartDevice as SpecialDevice).C214_ReadSensorSettings();
		}
		/// <summary>
		/// Each of the three combo boxes must have a selection before anything is sent, so an
		/// incomplete form shows a prompt and writes nothing.
		/// </summary>
		private void BWriteSensorSettings_Click(object sender, RoutedEventArgs e)
		{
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

			// The combo texts are turned back into enum values by their descriptions, so the combo
			// entries must match those descriptions exactly.
			try
			{
				(HartDevice as SpecialDevice).C215_WriteSensorSettings(
															GetValueFromDescription<SensorType>(this.cbSensorType.SelectedValue.ToString()),
															GetValueFromDescription<SensorConnectionScheme>(this.cbSensorConnectionSheme.SelectedValue.ToString()),
															GetValueFromDescription<SensorMathType>(this.cbSensorMathType.SelectedValue.ToString())
															);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
				Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи сопротивления кабеля");
			}
		}
		/// <summary>
		/// C015 refreshes the alarm settings; the malfunction flag is read only when the software
		/// version is 2 or higher, matching what the write handler sends.
		/// </summary>
		private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
		{
			(HartDevice as UniversalDevice).C015_ReadDeviceInfo();
			if((HartDevice as UniversalDevice).SwVersion>=2)
            {
				(HartDevice as SpecialDevice).C222_ReadSensorMalfunctionBit();
			}
		}
		/// <summary>
		/// The high alarm current is parsed before any write. Writes then go in this order: high
		/// value, alarm level, and the malfunction bit for software version 2 and up.
		/// </summary>
		private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				float value = TextParser.GetFloat(this.tbAlarmCurrentHighValue.Text);
				(HartDevice as SpecialDevice).C208_WriteLoopErrorHighValue(value);
				(HartDevice as CommonDevice).C100_WritePVAlarmCode(GetValueFromDescription<AlarmLevel>(this.cbLoopAlarmLevel.SelectedValue.ToString()));
				if ((HartDevice as UniversalDevice).SwVersion >= 2)
				{
					bool value2 = this.cbIsSensorMalfunctionBit.IsChecked.Value;
					(HartDevice as SpecialDevice).C223_WriteSensorMalfunctionBit(value2);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
				Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных уровня значения тока при высокой ошибке");
			}
		}
		/// <summary>
		/// Reads the coefficient blocks of sensors 1 and 2.
		/// </summary>
		private void BReadKVDSettings_Click(object sender, RoutedEventArgs e)
		{
			(HartDevice as SpecialDevice).C216_ReadKVD(1);
			(HartDevice as SpecialDevice).C216_ReadKVD(2);
		}

		/// <summary>
		/// Writes sensor 1 from the fields whose names end in 0, using the calculation type chosen
		/// in cbSensorCalcType0.
		/// </summary>
		private void BWriteKVDSettings_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				double a = TextParser.GetDouble(tbKVDA0.Text);
				double b = TextParser.GetDouble(tbKVDB0.Text);
				double r = TextParser.GetDouble(tbKVDR0.Text);
				(HartDevice as SpecialDevice).C217_WriteKVD(1, GetValueFromDescription<SensorCalcType>(cbSensorCalcType0.SelectedValue.ToString()), a, b, r);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
				Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров КВД");
			}
		}

		#endregion
		#region Factory
		/// <summary>
		/// Shared by the measurement tab and the factory tab. Switching compensation off asks for
		/// confirmation first, and the device turns it back on after a restart; switching it on is
		/// sent straight away.
		/// </summary>
		private void BSetOffColdJunction_Click(object sender, RoutedEventArgs e)
		{
			if ((HartDevice as SpecialDevice).IsCJEnabled)
			{
				if (System.Windows.MessageBox.Show("Вы уверены что хотите отключить компенсацию ХС термоэлектрического преобразователя?\r\n\r\nОна будет автоматически включена при перезапуске устройства", "Внимание", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes)
				{
					(HartDevice as SpecialDevice).C218_SetCJ(false);

				}
			}
			else
			{
				(HartDevice as SpecialDevice).C218_SetCJ(true);
			}
		}
		#endregion
		#region Calibration

		/// <summary>
		/// The selected index is used both as the CalibrationType value and as the index into
		/// calibrationADC, so the combo entries must follow the enum order.
		/// </summary>
		private void CbCalibrationADCType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			(HartDevice as SpecialDevice).SelectedCalibrationADC = (CalibrationType)(byte)this.cbCalibrationADCType.SelectedIndex;
			// The Correction table allows up to 10 points; every other type allows up to 5.
			if (this.nudCalibrationAdcCount != null) this.nudCalibrationAdcCount.Maximum = (HartDevice as SpecialDevice).SelectedCalibrationADC == CalibrationType.Correction ? 10 : 5;
			// The null checks let this handler run even before these fields have been assigned.
			// Each control is then pointed at the selected calibration set, so its bindings switch
			// to that set's data.
			if (this.tbCalibrationADCTemperature != null)
			{
				this.tbCalibrationADCTemperature.DataContext = (HartDevice as SpecialDevice).calibrationADC[this.cbCalibrationADCType.SelectedIndex];
				this.tbCalibrationADCTemperature.UpdateLayout();
			}
			if (this.nudCalibrationAdcCount != null)
			{
				this.nudCalibrationAdcCount.DataContext = (HartDevice as SpecialDevice).calibrationADC[this.cbCalibrationADCType.SelectedIndex];
				this.nudCalibrationAdcCount.UpdateLayout();
			}
			if (this.dgCalibrationADC != null)
			{
				this.dgCalibrationADC.DataContext = (HartDevice as SpecialDevice).calibrationADC[this.cbCalibrationADCType.SelectedIndex];
				this.dgCalibrationADC.UpdateLayout();
			}
		}
		private void BCalibrationADCReadRaw_Click(object sender, RoutedEventArgs e)
		{
		}

		private void DgCalibrationADC_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// IndexOf returns -1 when there is no current item, which matches the field's "no row"
			// value.
			this.calibrationADCSelectedRow = this.dgCalibrationADC.Items.IndexOf(this.dgCalibrationADC.CurrentItem);
		}

		private void BCalibrationADCCalc_Click(object sender, RoutedEventArgs e)
		{
		}

		private void BReadCalibrationADC_Click(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Reads the loop current and range percent so the calibration tab shows what the output is
		/// doing right now.
		/// </summary>
		private void bCalibReadCurrent4Value_Click(object sender, RoutedEventArgs e)
		{
			(HartDevice as UniversalDevice).C003_ReadCurrent4Value();
		}

		private void bCalibSetSensorType_Click(object sender, RoutedEventArgs e)
		{
		}

		private void BCalibSetLoopOutput_Click(object sender, RoutedEventArgs e)
		{
		}
		private void bCalibrateSource_Click(object sender, RoutedEventArgs e)
		{
		}

		private void bCalibWriteUID_Click(object sender, RoutedEventArgs e)
		{
		}

		private void bCalibWriteToFactory_Click(object sender, RoutedEventArgs e)
		{
		}
		#endregion
		#region Factory Params
		private void BReadValueInternalParameter_Click(object sender, RoutedEventArgs e)
		{
			
		}
		private void BReadAtributeInternalParameter_Click(object sender, RoutedEventArgs e)
		{
			

		}

		private void BReadAllValuesInternalParameter_Click(object sender, RoutedEventArgs e)
		{

		}

		private void BReadAllAtributesInternalParams_Click(object sender, RoutedEventArgs e)
		{

		}

		private void BReadInternalParamsCount_Click(object sender, RoutedEventArgs e)
		{

		}
		private void dgInternalParams_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
		{

		}
		/// <summary>
		/// Blocks editing of parameters the device marks as read-only. This depends on the grid row
		/// index matching the item's position in Data.
		/// </summary>
		private void dgInternalParams_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
		{
			int sel_row = e.Row.GetIndex();

			if ((HartDevice as SpecialDevice).InternalParams.Data[sel_row].IsReadOnly == true)
			{
				e.Cancel = true;
			}
		}
		#endregion
		#region Additional Status
		private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
		{
			(HartDevice as UniversalDevice).C048_ReadAdditionalDeviceStatus();
		}
		#endregion

        /// <summary>
        /// The password is parsed with the invariant culture, so it must be a plain unsigned whole
        /// number from 0 to 4294967295. Any other text goes to the catch block.
        /// </summary>
        private void bWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
			try
			{
				uint pass = Convert.ToUInt32(this.tbDeviceAccessPassword.Text, System.Globalization.CultureInfo.InvariantCulture);
				(HartDevice as SpecialDevice).C213_Write_WriteProtection(pass);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
				Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных пароля");
			}
		}

        /// <summary>
        /// The confirmation defaults to No, as in the factory reset handler.
        /// </summary>
        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
			if (MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
			{
				(HartDevice as CommonDevice).C042_DeviceReset();
			}
		}

        /// <summary>
        /// The peak detector group is only visible from device revision 2, as set in
        /// TabControl_SelectionChanged.
        /// </summary>
        private void bReadPeakDetector_Click(object sender, RoutedEventArgs e)
        {
			(HartDevice as SpecialDevice).C227_ReadPeakDetector();
		}

        private void bResetPeakDetector_Click(object sender, RoutedEventArgs e)
        {
			(HartDevice as SpecialDevice).C228_ResetPeakDetector();
		}

        /// <summary>
        /// Puts the primary variable into fixed-value mode with the typed value, so the device
        /// reports that value instead of its measurement.
        /// </summary>
        private void bSetPvSimulation_Click(object sender, RoutedEventArgs e)
        {
			try
			{
				float fixedValue = TextParser.GetFloat(this.tbPVFixedValue.Text);
				(HartDevice as SpecialDevice).C229_SetPVSimulationValue(DeviceVariableCommand.MeasureValueFixed, fixedValue);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
				Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи значения симуляции VP");
			}
		}

        /// <summary>
        /// Ends PV simulation by switching back to Normal mode, sending a zero value with it.
        /// </summary>
        private void bDisablePvSimulation_Click(object sender, RoutedEventArgs e)
        {
			(HartDevice as SpecialDevice).C229_SetPVSimulationValue(DeviceVariableCommand.Normal, 0);
		}
    }
}
