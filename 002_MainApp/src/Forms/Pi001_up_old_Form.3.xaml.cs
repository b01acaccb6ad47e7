/*
 * A WPF user control for one HART field device. Assigning HartDevice binds the internal-parameter
 * grid and the six ADC calibration tables to the device's collections, then runs a fixed series of
 * read commands to fill the bound fields. After that, each button handler casts the same device
 * object to its Universal, Common or Special command interface and sends one or more numbered
 * commands. Handlers that write parse every text box first and report parse or command errors in a
 * message box and the log. Some controls are shown or hidden according to the device's
 * DeviceRevision or SwVersion.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MainApp.Converters;
using MainApp.LEDControl;
using System.Windows.Threading;

namespace MainApp.Forms
{
	/// <summary>
	///     Логика взаимодействия для PI001_UP_OLD_Form.xaml
	/// </summary>
	public partial class PI001_UP_OLD_Form : UserControl, IHartDevice
	{
		/// <summary>
		/// The device this form talks to. Every handler reads it through this property, so it must
		/// hold an object that casts to UniversalDevice, CommonDevice and SpecialDevice.
		/// </summary>
		public Hart.Device HartDevice
		{
			get => _hd;

			set
			{
				// The field is assigned first because the lines below read it back through the
				// HartDevice getter.
				_hd = value;

				dgInternalParams.DataContext = ((Hart.SpecialCommands.SpecialDevice)HartDevice).InternalParams;

                // Registers a lock for the internal-parameter collection so WPF bindings can
                // follow changes made to it from threads other than the UI thread.
                BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).InternalParams.Data, _lock);

                // Each of the six calibration tables (indices 0 to 5) gets its own lock object, so
                // calibrationADC must hold at least six entries.
                BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).calibrationADC[0].CalibrationAdcData, _lockNothing);
                BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).calibrationADC[1].CalibrationAdcData, _lockThermopair);
                BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).calibrationADC[2].CalibrationAdcData, _lockCompenstion);
                BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).calibrationADC[3].CalibrationAdcData, _lockResistance);
                BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).calibrationADC[4].CalibrationAdcData, _lockPressure);
                BindingOperations.EnableCollectionSynchronization(((Hart.SpecialCommands.SpecialDevice)HartDevice).calibrationADC[5].CalibrationAdcData, _lockCorrection);

                ((Hart.SpecialCommands.SpecialDevice)_hd).C210_ReadDeviceAdditionalInfo();

				((Hart.UniversalCommands.UniversalDevice)_hd).C013_ReadTDD();
				((Hart.UniversalCommands.UniversalDevice)_hd).C001_ReadPrimaryVariable();
				((Hart.UniversalCommands.UniversalDevice)_hd).C002_ReadCurrentPercent();
                ((Hart.UniversalCommands.UniversalDevice)_hd).C014_ReadPVSensorInfo();
				((Hart.UniversalCommands.UniversalDevice)_hd).C015_ReadDeviceInfo();

				((Hart.SpecialCommands.SpecialDevice)_hd).C214_ReadSensorSettings();

				// Reading the malfunction bit is limited to revision 2 and later devices; earlier
				// revisions skip command 222.
				if (((Hart.UniversalCommands.UniversalDevice)_hd).DeviceRevision >= 2)
				{
					((Hart.SpecialCommands.SpecialDevice)_hd).C222_ReadSensorMalfunctionBit();
				}

				// The PV simulation group is made visible only for revision 3 and later. This runs
				// after the reads above, so DeviceRevision has been refreshed by then.
				if (((Hart.UniversalCommands.UniversalDevice)_hd).DeviceRevision >= 3)
				{
					gbSimulationPV.Visibility = Visibility.Visible;
				}
			}
		}

		/// <summary>
		/// Placeholder device used until the HartDevice setter replaces it.
		/// </summary>
		private Hart.Device _hd = new Hart.Device();

        /// <summary>
        /// Synchronization lock for InternalParams.Data. The six fields below are one lock per
        /// calibration table, in calibrationADC index order.
        /// </summary>
        private object _lock = new object();
        private object _lockNothing = new object();
        private object _lockThermopair = new object();
        private object _lockCompenstion = new object();
        private object _lockResistance = new object();
        private object _lockPressure = new object();
        private object _lockCorrection = new object();

        /// <summary>
        /// Index of the current calibration table row, or -1 when no row is current.
        /// </summary>
        private int calibrationADCSelectedRow = -1;

        public PI001_UP_OLD_Form()
		{
			InitializeComponent();

			// Fills the polling-address list with items 0 to 63 in order, so an item's
			// SelectedIndex equals the address it shows.
			for (int i = 0; i < 64; i++)
			{
				ComboBoxItem cbi = new ComboBoxItem();

				cbi.Content = i.ToString();
				cbi.HorizontalAlignment = HorizontalAlignment.Center;

				cbPollingAddr.Items.Add(cbi);
			}

            // The factory tab starts disabled and collapsed.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Collapsed;
        }

		/// <summary>
		/// Reads the tag/descriptor/date block and then the message text.
		/// </summary>
		private void ReadTTD_Click(object sender, RoutedEventArgs e)
		{
			((Hart.UniversalCommands.UniversalDevice)HartDevice).C013_ReadTDD();
			((Hart.UniversalCommands.UniversalDevice)HartDevice).C012_ReadMessage();
		}

		private void WriteTTD_Click(object sender, RoutedEventArgs e)
		{
			// Without a date nothing is written, neither the tag block nor the message.
			if (!dpDate.SelectedDate.HasValue)
			{
				MessageBox.Show("Выберете дату");
				return;
			}

			((Hart.UniversalCommands.UniversalDevice)HartDevice).C018_WriteTDD(tbTag.Text, tbDescription.Text,
				dpDate.SelectedDate.Value);
			((Hart.UniversalCommands.UniversalDevice)HartDevice).C017_WriteMessage(tbMessage.Text);
		}

		private void BReadCurrentMeasure_Click(object sender, RoutedEventArgs e)
		{
			((Hart.UniversalCommands.UniversalDevice)HartDevice).C001_ReadPrimaryVariable();
			((Hart.UniversalCommands.UniversalDevice)HartDevice).C002_ReadCurrentPercent();
            ((Hart.UniversalCommands.UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
		}

		private void BReadMeasureSettings_Click(object sender, RoutedEventArgs e)
		{
			((Hart.UniversalCommands.UniversalDevice)HartDevice).C015_ReadDeviceInfo();
            ((Hart.UniversalCommands.UniversalDevice)HartDevice).C014_ReadPVSensorInfo();
		}

		/// <summary>
		/// Parses all three numbers before sending anything, so a bad entry sends no command. If a
		/// later command throws, the earlier ones have already been sent. Commands go out in this
		/// order: range, damping, then transfer function.
		/// </summary>
		private void BWriteMeasureSettings_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				float lv = TextParser.GetFloat(tbPVLowerValue.Text);
				float uv = TextParser.GetFloat(tbPVUpperValue.Text);
				float dv = TextParser.GetFloat(tbPVDempferValue.Text);

                ((Hart.CommonCommands.CommonDevice)HartDevice).C035_WritePVRangeValue(lv, uv);
                ((Hart.CommonCommands.CommonDevice)HartDevice).C034_WritePVDempferValue(dv);
                ((Hart.CommonCommands.CommonDevice)HartDevice).C047_WritePVTransferFunction(Hart.UniversalCommands.Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.TransferFunction>(cbTransferFunction.SelectedValue.ToString()));
            }
            catch (Exception ex)
			{
				// Also catches a NullReferenceException when no transfer function is selected.
				MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
				Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров измерения");
			}
		}

        private void BSetCurrentAsMinimum_Click(object sender, RoutedEventArgs e)
		{
			((Hart.CommonCommands.CommonDevice)HartDevice).C037_SetPVLowerRange();
		}

		private void BSetCurrentAsMaximum_Click(object sender, RoutedEventArgs e)
		{
			((Hart.CommonCommands.CommonDevice)HartDevice).C036_SetPVUpperRange();
		}

		/// <summary>
		/// Sends value 0, the same value that a fixed-source button tagged 0 sends.
		/// </summary>
		private void BDisableFixedSource_Click(object sender, RoutedEventArgs e)
		{
			((Hart.CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(0);
		}
		/// <summary>
		/// The button's Tag picks a preset current. For example, tag 5 sends 4, 6 sends 8, 7 sends
		/// 12, 8 sends 16 and 9 sends 20, while tag 0 sends 0. Any other tag sends nothing.
		/// </summary>
		private void BSetFixedSource_Click(object sender, RoutedEventArgs e)
		{
			int senderTag = Convert.ToByte(((Button)sender).Tag);

			switch (senderTag)
			{
				case 0:
					((Hart.CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(0);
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
				case 9:
					((Hart.CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(20);
					break;
			}
		}

		/// <summary>
		/// Sends whatever value the user typed through the same command 40 that the preset buttons
		/// use.
		/// </summary>
		private void BSetSettedSource_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				float sourceValue = TextParser.GetFloat(tbSettedSource.Text);

				((Hart.CommonCommands.CommonDevice)HartDevice).C040_SetFixedCurrentMode(sourceValue);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
				Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки фиксированного выхода");
			}
		}

		private void BResetToFactory_Click(object sender, RoutedEventArgs e)
		{
			// The default button is No, so pressing Enter cancels the factory reset.
			if (MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\n" +
								"Отменить данное действие невозможно",
								"Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
			{
				((Hart.SpecialCommands.SpecialDevice)HartDevice).C206_ResetToFactory();
			}
		}
		private void BSetPollingAddr_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// SelectedIndex -1 means no item is selected. The exception drops into the catch
				// below, which shows the message and logs it.
				if (cbPollingAddr.SelectedIndex == -1)
				{
					throw new Exception("Номер канала");
				}

				((Hart.UniversalCommands.UniversalDevice)HartDevice).C006_WritePollingAdr((Byte)cbPollingAddr.SelectedIndex);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
				Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных номера канала устройства");
			}
		}

		private void BSetAssemblyNumber_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Parses with the current culture. A negative or non-numeric entry throws here and
				// is reported by the catch.
				UInt32 assm_num = Convert.ToUInt32(tbAssemblyNum.Text);

				// The assembly number must fit in 24 bits. For example, 16777215 (0xFFFFFF) is
				// accepted and 16777216 is rejected.
				if (assm_num >= 0x1000000)
				{
					throw new Exception("Введенное число больше " + ((int)(0x1000000 - 1)).ToString() + " (2^24-1)");
				}

				((Hart.UniversalCommands.UniversalDevice)HartDevice).C019_WriteAssemblyNum((int)assm_num);

			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
				Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для установки номера сборки");
			}
		}

		/// <summary>
		/// The combo index maps directly onto the CalibrationType enum and onto the calibrationADC
		/// index, so item order must match both.
		/// </summary>
		private void CbCalibrationADCType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			((Hart.SpecialCommands.SpecialDevice)HartDevice).SelectedCalibrationADC = (Hart.UniversalCommands.Enums.CalibrationType)cbCalibrationADCType.SelectedIndex;
            // These controls can still be null if the event fires while the XAML is loading, so
            // each one is checked before it is re-pointed at the selected calibration table.
            if (tbCalibrationADCTemperature != null)
            {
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
			// IndexOf returns -1 when there is no current item, which matches the field's initial
			// "no row" value.
			calibrationADCSelectedRow = dgCalibrationADC.Items.IndexOf(dgCalibrationADC.CurrentItem);
		}


		private void BCalibrationADCCalc_Click(object sender, RoutedEventArgs e)
		{
		}

		private void BReadCalibrationADC_Click(object sender, RoutedEventArgs e)
		{
		}

		private void BReadSensorSettings_Click(object sender, RoutedEventArgs e)
		{
			((Hart.SpecialCommands.SpecialDevice)HartDevice).C214_ReadSensorSettings();
		}

		private void BWriteSensorSettings_Click(object sender, RoutedEventArgs e)
		{
			// All three combo boxes must have a selection before the command is built. Otherwise a
			// message is shown and nothing is sent.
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

			try
			{
				((Hart.SpecialCommands.SpecialDevice)HartDevice).C215_WriteSensorSettings(Hart.UniversalCommands.Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.SensorType>(cbSensorType.SelectedValue.ToString()), Hart.UniversalCommands.Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.SensorConnectionScheme>(cbSensorConnectionSheme.SelectedValue.ToString()), Hart.UniversalCommands.Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.SensorMathType>(cbSensorMathType.SelectedValue.ToString()));
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
				Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи сопротивления кабеля");
			}


		}

		/// <summary>
		/// Refreshes the device info and then the sensor malfunction bit.
		/// </summary>
		private void BReadLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
		{
			((Hart.UniversalCommands.UniversalDevice)HartDevice).C015_ReadDeviceInfo();
			((Hart.SpecialCommands.SpecialDevice)HartDevice).C222_ReadSensorMalfunctionBit();
		}

		/// <summary>
		/// Writes three settings in this order: high alarm current, alarm level, then malfunction
		/// bit. A parse failure sends none of them. A failure after the first write leaves the
		/// earlier writes in place.
		/// </summary>
		private void BWriteLoopAlarmLevel_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				float current = TextParser.GetFloat(tbAlarmCurrentHighValue.Text);
				((Hart.SpecialCommands.SpecialDevice)HartDevice).C208_WriteLoopErrorHighValue(current);

				((Hart.CommonCommands.CommonDevice)HartDevice).C100_WritePVAlarmCode(Hart.UniversalCommands.Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.AlarmLevel>(cbLoopAlarmLevel.SelectedValue.ToString()));

				// IsChecked.Value throws if the checkbox is indeterminate (null). The catch
				// handles that case.
				bool isBit = cbIsSensorMalfunctionBit.IsChecked.Value;
				((Hart.SpecialCommands.SpecialDevice)HartDevice).C223_WriteSensorMalfunctionBit(isBit);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
				Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных уровня значения тока при высокой ошибке");
			}
		}

		/// <summary>
		/// Sensor number 1 is fixed here and in the KVD write.
		/// </summary>
		private void BReadKVDSettings_Click(object sender, RoutedEventArgs e)
		{
			((Hart.SpecialCommands.SpecialDevice)HartDevice).C216_ReadKVD(1);
		}

		private void BWriteKVDSettings_Click(object sender, RoutedEventArgs e)
		{

			try
			{
				// All three coefficients are parsed before command 217 is sent.
				double a = TextParser.GetDouble(tbKVDA0.Text);
				double b = TextParser.GetDouble(tbKVDB0.Text);
				double r = TextParser.GetDouble(tbKVDR0.Text);

				((Hart.SpecialCommands.SpecialDevice)HartDevice).C217_WriteKVD(1, Hart.UniversalCommands.Enums.GetValueFromDescription<Hart.UniversalCommands.Enums.SensorCalcType>(cbSensorCalcType0.SelectedValue.ToString()), a, b, r);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
				Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи параметров КВД");
			}
		}



		/// <summary>
		/// Toggles cold-junction compensation based on the cached IsCJEnabled flag. Turning it off
		/// asks for confirmation, with No as the default. Turning it on is sent immediately.
		/// </summary>
		private void BSetOffColdJunction_Click(object sender, RoutedEventArgs e)
		{
			if (((Hart.SpecialCommands.SpecialDevice)HartDevice).IsCJEnabled)
			{
				if (MessageBox.Show("Вы уверены что хотите отключить компенсацию ХС термоэлектрического преобразователя?\r\n\r\n" +
									"Она будет автоматически включена при перезапуске устройства",
									"Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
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
			// The grid row index is used to index InternalParams.Data, so the rows must stay in
			// the same order as the collection (no sorting or filtering).
			int index = e.Row.GetIndex();

			if (((Hart.SpecialCommands.SpecialDevice)HartDevice).InternalParams.Data[index].IsReadOnly == true)
			{
				// Cancelling here blocks editing of any parameter flagged read-only.
				e.Cancel = true;
			}
		}

		private void bResetAdjust_Click(object sender, RoutedEventArgs e)
		{
			((Hart.SpecialCommands.SpecialDevice)HartDevice).C205_ResetSensorAdjust(1);
		}



		/// <summary>
		/// Callback for the calibration dialog. It asks the device for the raw reading of the given
		/// sensor.
		/// </summary>
		private void ReadRawPV(int sensorNum)
		{
			((Hart.SpecialCommands.SpecialDevice)HartDevice).C204_GetRawSensor(sensorNum);
		}

		// IsZeroAdjust - определяет тип калибровки: true - напряжение смещения, false - крутизна
		private void AdjustPV(int sensorNum, bool IsZeroAdjust, float raw, float etalon)
		{
			// Zero adjustment uses command 202 and span adjustment uses command 203. The return
			// keeps a zero adjustment from also sending a span adjustment.
			if (IsZeroAdjust)
			{
				((Hart.SpecialCommands.SpecialDevice)HartDevice).C202_AdjustSensorZero(sensorNum, raw, etalon);
				return;
			}

			((Hart.SpecialCommands.SpecialDevice)HartDevice).C203_AdjustSensorSpan(sensorNum, raw, etalon);
		}

		private void bAdjustZeroInternal_Click(object sender, RoutedEventArgs e)
		{
			// Opens a modal calibration dialog bound to the device, with ReadRawPV and AdjustPV as
			// its callbacks. The constructor gets true here and false in the span variants; both
			// get sensor 1.
			UserCalibrationMeasure userCalibrationMeasure = new UserCalibrationMeasure(true, 1)
			{
				Owner = Application.Current.MainWindow,
				DataContext = HartDevice,
				ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(this.ReadRawPV),
				Adjust = new UserCalibrationMeasure.AdjustHandler(this.AdjustPV)
			};

			userCalibrationMeasure.ShowDialog();
		}

		private void bAdjustSpanInternal_Click(object sender, RoutedEventArgs e)
		{
			UserCalibrationMeasure userCalibrationMeasure = new UserCalibrationMeasure(false, 1)
			{
				Owner = Application.Current.MainWindow,
				DataContext = HartDevice,
				ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(this.ReadRawPV),
				Adjust = new UserCalibrationMeasure.AdjustHandler(this.AdjustPV)
			};

			userCalibrationMeasure.ShowDialog();
		}

		private void bResetAdjustInternal_Click(object sender, RoutedEventArgs e)
		{
			((Hart.SpecialCommands.SpecialDevice)HartDevice).C205_ResetSensorAdjust(1);
		}

		/// <summary>
		/// Builds the same dialog as bAdjustZeroInternal_Click.
		/// </summary>
		private void bAdjustZero_Click(object sender, RoutedEventArgs e)
		{
			UserCalibrationMeasure userCalibrationMeasure = new UserCalibrationMeasure(true, 1)
			{
				Owner = Application.Current.MainWindow,
				DataContext = HartDevice,
				ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(this.ReadRawPV),
				Adjust = new UserCalibrationMeasure.AdjustHandler(this.AdjustPV)
			};

			userCalibrationMeasure.ShowDialog();
		}

		/// <summary>
		/// Builds the same dialog as bAdjustSpanInternal_Click.
		/// </summary>
		private void bAdjustSpan_Click(object sender, RoutedEventArgs e)
		{
			UserCalibrationMeasure userCalibrationMeasure = new UserCalibrationMeasure(false, 1)
			{
				Owner = Application.Current.MainWindow,
				DataContext = HartDevice,
				ReadRawPV = new UserCalibrationMeasure.ReadRawPVHandler(this.ReadRawPV),
				Adjust = new UserCalibrationMeasure.AdjustHandler(this.AdjustPV)
			};

			userCalibrationMeasure.ShowDialog();
		}

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested selectors such as combo boxes and grids
            // inside the tabs. Checking OriginalSource reacts only to tab switches on the main tab
            // control.
            if (e.OriginalSource == tabControlGeneral)
            {
                if (tabSpecial.IsSelected)
                {
                    // The peak detector group depends on DeviceRevision, while the malfunction-bit
                    // checkbox below depends on SwVersion. Hidden keeps each control's layout
                    // space.
                    if(((Hart.UniversalCommands.UniversalDevice)HartDevice).DeviceRevision >= 2)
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
                    if(((Hart.UniversalCommands.UniversalDevice)HartDevice).SwVersion >= 2)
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

        private void bReadAdditionalStatus_Click(object sender, RoutedEventArgs e)
        {
            ((Hart.UniversalCommands.UniversalDevice)HartDevice).C048_ReadAdditionalDeviceStatus();
        }

        private void bWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parsed with the invariant culture, so the accepted range is 0 to 4294967295.
                // Other input throws and is reported by the catch.
                UInt32 password = Convert.ToUInt32(tbDeviceAccessPassword.Text, CultureInfo.InvariantCulture);
                ((Hart.SpecialCommands.SpecialDevice)HartDevice).C213_Write_WriteProtection(password);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных пароля");
            }
        }

        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            // A device restart needs confirmation; No is the default.
            if (MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание",
                                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                ((Hart.CommonCommands.CommonDevice)HartDevice).C042_DeviceReset();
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
        /// Sends the parsed value with the WritePvSimulationValue sub-command. The disable handler
        /// below uses the same command 229 with DisablePvSimulation and a value of 0.
        /// </summary>
        private void bSetPvSimulation_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                float pvFixedValue = TextParser.GetFloat(tbPVFixedValue.Text);

                ((Hart.SpecialCommands.SpecialDevice)HartDevice).C229_SetPVSimulationValue(Hart.UniversalCommands.Enums.DeviceVariableCommand.WritePvSimulationValue, pvFixedValue);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для записи значения симуляции VP");
            }
        }

        private void bDisablePvSimulation_Click(object sender, RoutedEventArgs e)
        {
            ((Hart.SpecialCommands.SpecialDevice)HartDevice).C229_SetPVSimulationValue(Hart.UniversalCommands.Enums.DeviceVariableCommand.DisablePvSimulation, 0);
        }
    }
}
