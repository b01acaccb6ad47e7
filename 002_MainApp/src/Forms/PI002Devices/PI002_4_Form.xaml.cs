/*
 * Connects the device screen to a PI002_4 device object. Each button validates what it needs, asks
 * the device to build a request and queues it with AddCommand, so this control never waits for
 * replies. Most handlers use null-conditional calls and do nothing until Device is set, while the
 * archive-completion and calibration-selection handlers dereference the device directly. Archive
 * reading starts through StartReadingArchive, and the chart and list are rebuilt from
 * ArchiveRecords when the busy indicator turns off. Confirmations and errors use the Xceed message
 * box, with Yes/No captions replaced through a style.
 */
using HIDDevice;
using HIDDevice.Params;
using Microsoft.Win32;
using OxyPlot;
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace MainApp.Forms.PI002Devices
{
    /// <summary>
    /// Логика взаимодействия для PI002_4_Form.xaml
    /// </summary>
    public partial class PI002_4_Form : UserControl, IHidDevice
    {
        private MainApp.PI002Devices.PI002_4 _device;
        /// <summary>
        /// The setter casts, so assigning an object of any other type throws InvalidCastException,
        /// while null is accepted and leaves every null-conditional handler inactive.
        /// </summary>
        public object Device { get => _device; set => _device = (MainApp.PI002Devices.PI002_4)value; }
        private object _lock = new object();
        public PI002_4_Form()
        {
            InitializeComponent();
            // The factory tab is both disabled and collapsed at construction, so its controls
            // cannot be reached from the UI.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Collapsed;
        }
        private void BReadStatusErrors_Click(object sender, RoutedEventArgs e)
        {
            // If _device is null the null-conditional skips both building the request and queuing
            // it; otherwise the request is queued behind any pending commands.
            _device?.AddCommand(_device?.HID002_GetErrorStatus());
        }

        private void BReadActualMeasureValue_Click(object sender, RoutedEventArgs e)
        {
            // Four separate read requests are queued in this order, current then min, max and
            // average, so their replies arrive as independent variable reads.
            _device?.AddCommand(_device?.HID005_Variable(MainApp.PI002Devices.PI002_4.VariablesTable.MEASURE_CURRENT, MainApp.PI002Devices.PI002_4.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(MainApp.PI002Devices.PI002_4.VariablesTable.MEASURE_MIN, MainApp.PI002Devices.PI002_4.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(MainApp.PI002Devices.PI002_4.VariablesTable.MEASURE_MAX, MainApp.PI002Devices.PI002_4.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(MainApp.PI002Devices.PI002_4.VariablesTable.MEASURE_AVG, MainApp.PI002Devices.PI002_4.VariablesDirection.READ));
        }

        /// <summary>
        /// Modal error box with a single OK button, used for every validation and export failure in
        /// this control.
        /// </summary>
        private void ShowError(string msg)
        {
            MessageBox.Show(msg, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void BReadPeriodsGeneral_Click(object sender, RoutedEventArgs e)
        {
            // Reads the same three variables that BWritePeriodsGeneral_Click writes, so pressing
            // read after write shows what the device actually stored.
            _device?.AddCommand(_device?.HID005_Variable(MainApp.PI002Devices.PI002_4.VariablesTable.MINS_ARCHIVE, MainApp.PI002Devices.PI002_4.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(MainApp.PI002Devices.PI002_4.VariablesTable.MINS_AVG, MainApp.PI002Devices.PI002_4.VariablesDirection.READ));
            _device?.AddCommand(_device?.HID005_Variable(MainApp.PI002Devices.PI002_4.VariablesTable.DISPLAY_TIME_OUT, MainApp.PI002Devices.PI002_4.VariablesDirection.READ));
        }

        private void BWritePeriodsGeneral_Click(object sender, RoutedEventArgs e)
        {
            // Validation failures are thrown as exceptions and caught at the bottom, which turns
            // each range message into an error box.
            try
            {
                TimeSpan? periodFlashArchive = periodMinsArchive.Value;
                TimeSpan? periodMeasureArchive = periodMinsAvg.Value;
                TimeSpan? periodDisplayOpening = periodDisplayOff.Value;
                // Lifted comparisons on TimeSpan? are false when either side is null, so an empty
                // picker passes this check and instead fails at .Value below with
                // InvalidOperationException, which the catch also reports.
                if (periodFlashArchive < periodMinsArchive.Minimum || periodFlashArchive > periodMinsArchive.Maximum)
                {
                    throw new Exception(string.Format("Интервал записи в архив \r\nне соответсвует допустимому диапазону от {0} до {1}", periodMinsArchive.Minimum, periodMinsArchive.Maximum));
                }
                if (periodMeasureArchive < periodMinsAvg.Minimum || periodMeasureArchive > periodMinsAvg.Maximum)
                {
                    throw new Exception(string.Format("Время усреднений показаний \r\nне соответсвует допустимому диапазону от {0} до {1}", periodMinsAvg.Minimum, periodMinsAvg.Maximum));
                }
                if (periodDisplayOpening < periodDisplayOff.Minimum || periodDisplayOpening > periodDisplayOff.Maximum)
                {
                    throw new Exception(string.Format("Время работы дисплея \r\nне соответсвует допустимому диапазону от {0} до {1}", periodDisplayOff.Minimum, periodDisplayOff.Maximum));
                }
                // TotalMinutes is truncated by the cast, for example 90.7 minutes becomes 90, and
                // BitConverter gives the bytes in machine order, so 90 becomes 0x5A 0x00 on a
                // little-endian PC. A range failure is thrown before any of the three writes is
                // queued.
                _device?.AddCommand(_device?.HID005_Variable(MainApp.PI002Devices.PI002_4.VariablesTable.MINS_ARCHIVE, MainApp.PI002Devices.PI002_4.VariablesDirection.WRITE, BitConverter.GetBytes((UInt16)periodFlashArchive.Value.TotalMinutes)));
                _device?.AddCommand(_device?.HID005_Variable(MainApp.PI002Devices.PI002_4.VariablesTable.MINS_AVG, MainApp.PI002Devices.PI002_4.VariablesDirection.WRITE, BitConverter.GetBytes((UInt16)periodMeasureArchive.Value.TotalMinutes)));
                // Unlike the two values above, the display timeout is converted through int, so
                // four bytes are sent instead of two.
                _device?.AddCommand(_device?.HID005_Variable(MainApp.PI002Devices.PI002_4.VariablesTable.DISPLAY_TIME_OUT, MainApp.PI002Devices.PI002_4.VariablesDirection.WRITE, BitConverter.GetBytes((int)periodDisplayOpening.Value.TotalMinutes)));
            }
            catch (Exception ex) { ShowError(ex.Message); }
        }

        /// <summary>
        /// Asks for confirmation with No as the default; on Yes it queues the reset followed by
        /// fresh reads of min, max and average so the displayed values reflect the reset.
        /// </summary>
        private void ResetAvgValues()
        {
            MessageBox msgBox = new MessageBox();
            Style btnStyle = new Style();
            // These setters replace the captions of the Yes and No buttons for this one dialog
            // through the style passed to Show.
            btnStyle.Setters.Add(new Setter(MessageBox.YesButtonContentProperty, "Да"));
            btnStyle.Setters.Add(new Setter(MessageBox.NoButtonContentProperty, "Нет"));

            MessageBoxResult messageBoxResult = MessageBox.Show("Вы уверены, что хотите сбросить минимальные, \r\nмаксимальные и средние накопленные показания ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, btnStyle);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                _device?.AddCommand(_device?.HID009_ResetMeasure());
                _device?.AddCommand(_device?.HID005_Variable(MainApp.PI002Devices.PI002_4.VariablesTable.MEASURE_MIN, MainApp.PI002Devices.PI002_4.VariablesDirection.READ));
                _device?.AddCommand(_device?.HID005_Variable(MainApp.PI002Devices.PI002_4.VariablesTable.MEASURE_MAX, MainApp.PI002Devices.PI002_4.VariablesDirection.READ));
                _device?.AddCommand(_device?.HID005_Variable(MainApp.PI002Devices.PI002_4.VariablesTable.MEASURE_AVG, MainApp.PI002Devices.PI002_4.VariablesDirection.READ));
            }
        }

        private void BResetAvgValues_Click(object sender, RoutedEventArgs e)
        {
            ResetAvgValues();
        }

        private void BSyncTimeWithPC_Click(object sender, RoutedEventArgs e)
        {
            // Checks the PC clock against the same year floor that BSetTime_Click applies to the
            // picker, showing the picker's Minimum in the message.
            if (DateTime.Now.Year < 2019)
            {
                ShowError(string.Format("Установленное время на ПК меньше допустимой настройки прибора {0}", DeviceDateTime.Minimum));
                return;
            }
            // DateTime.Now is local time, so the device receives the PC's local clock rather than
            // UTC.
            _device?.AddCommand(_device?.HID007_WriteTime(DateTime.Now));
        }

        private void BSetTime_Click(object sender, RoutedEventArgs e)
        {
            // An empty picker gives DateTime's default, which the year check below rejects.
            DateTime date = DeviceDateTime.Value.GetValueOrDefault();
            if (date.Year < 2019)
            {
                ShowError(string.Format("Выбранное время меньше допустимой настройки прибора {0}", DeviceDateTime.Minimum));
                return;
            }
            // Only dates that passed the year check reach the device.
            _device?.AddCommand(_device?.HID007_WriteTime(date));
        }

        private void BReadTime_Click(object sender, RoutedEventArgs e)
        {
            _device?.AddCommand(_device?.HID006_ReadTime());
        }

        private void BWriteDeviceAccessPassword_Click(object sender, RoutedEventArgs e)
        {
            var bytesPassword = Encoding.ASCII.GetBytes(tbDeviceAccessPassword.Text);
            // The typed text is never sent; only the CRC32 of its ASCII bytes goes out, cast to
            // int, so large checksums become negative values with the same bits. Encoding.ASCII
            // turns any non-ASCII character into '?' before hashing.
            _device?.AddCommand(_device?.HID004_WriteAccessPassword((int)Crc32.Get(bytesPassword, 0, bytesPassword.Length)));
        }

        private void BWriteFactoryNumber_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BWriteFactoryPassword_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Reboot is queued only after an explicit Yes, because the message warns that accumulated
        /// min, max and average values are lost.
        /// </summary>
        private void BRebootDevice_Click(object sender, RoutedEventArgs e)
        {
            MessageBox msgBox = new MessageBox();
            Style btnStyle = new Style();
            btnStyle.Setters.Add(new Setter(MessageBox.YesButtonContentProperty, "Да"));
            btnStyle.Setters.Add(new Setter(MessageBox.NoButtonContentProperty, "Нет"));

            MessageBoxResult messageBoxResult = MessageBox.Show("Вы уверены, что хотите перезагрузить устройство ?\r\nПосле выполнения данной команды будут сброшены минимальные, максимальные и средние накопленные показания.", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, btnStyle);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                _device?.AddCommand(_device?.HID010_ResetDevice());
            }
        }

        private void BSelfTest_Click(object sender, RoutedEventArgs e)
        {
            MessageBox msgBox = new MessageBox();
            // The OK box only informs the user; the self-test below is queued however the box is
            // closed.
            MessageBoxResult messageBoxResult = MessageBox.Show("Результатом самотестирования является обновления статусов ошибок устройства.\r\nСчитать которые можно во вкладке \"Дополнительные сведения\".", "Внимание",
                                                                 MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);
            _device?.AddCommand(_device?.HID011_SelfTest());
        }

        /// <summary>
        /// Factory reset is queued only after Yes; the message tells the user the application must
        /// then be restarted.
        /// </summary>
        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            MessageBox msgBox = new MessageBox();
            Style btnStyle = new Style();
            btnStyle.Setters.Add(new Setter(MessageBox.YesButtonContentProperty, "Да"));
            btnStyle.Setters.Add(new Setter(MessageBox.NoButtonContentProperty, "Нет"));

            MessageBoxResult messageBoxResult = MessageBox.Show("Вы уверены, что хотите сбросить настройки на заводские установки ?" +
                                                                 "\r\nПосле выполнения данной команды, необходимо перезагрузить приложение.", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, btnStyle);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                _device?.AddCommand(_device?.HID012_ResetToFactory());
            }
        }

        private void BWriteSettigsAsFactory_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadAllArchive_Click(object sender, RoutedEventArgs e)
        {
            // The chart is cleared before a new read so points from an earlier archive are not
            // mixed in. The argument is the inverse of the auto-find checkbox: checked passes
            // false.
            PI002Chart.Clear();
            _device?.StartReadingArchive(!IsArchiveAutoFindEndData.IsChecked.Value);
        }

        private void BExportArchiveData_Click(object sender, RoutedEventArgs e)
        {
            // With no device the {0} slot formats null as an empty string, so the default name has
            // no number.
            SaveFileDialog sfd = new SaveFileDialog()
            {
                Filter = "Файл .CSV (*.csv)|*.csv",
                FileName = string.Format("Архив показаний ПИ-002_4М Зав.№{0}.csv", _device?.SerialNumber),
            };
            if (sfd.ShowDialog() == true)
            {
                DataTable tblArchiveData = new DataTable();
                // CSV column names come from the list view's GridView headers, so renaming a
                // header in XAML renames the exported column.
                foreach (GridViewColumn col in (lvArchiveData.View as GridView).Columns)
                {
                    tblArchiveData.Columns.Add(col.Header.ToString());
                }
                // Items follows the view's sort, which BYArchive_IsBusyChanged sets to descending
                // Time, so the file is written newest record first.
                foreach(ArchiveRecord ar in lvArchiveData.Items)
                {
                    // Each row supplies two values, time and temperature; N2 uses the current
                    // culture, so 1234.5 may become "1,234.50" or "1 234,50".
                    tblArchiveData.Rows.Add(ar.Time.ToString(@"dd.MM.yyyy HH:mm:ss"), ar.TemperatureADC.ToString("N2"));
                }
                try
                {
                    SaveArchiveToCSV(sfd.FileName, tblArchiveData);
                }
                catch (Exception ex)
                {
                    ShowError(ex.Message);
                }
            }
        }

        /// <summary>
        /// Writes the header and then one line per row, fields joined with ';' and no quoting, in
        /// Windows-1251. DBNull cells are left empty, so a row with a missing second value ends
        /// with a trailing ';'. Exceptions reach the caller, which reports them with ShowError.
        /// </summary>
        private void SaveArchiveToCSV(string filePath, DataTable table)
        {
            StreamWriter sw = new StreamWriter(filePath, false, Encoding.GetEncoding(1251));
            int columnCount = table.Columns.Count;
            for (int i = 0; i < columnCount; i++)
            {
                // Writing a DataColumn writes its ColumnName, which is the header text added by
                // the export handler.
                sw.Write(table.Columns[i]);
                if (i < columnCount - 1)
                {
                    sw.Write(";");
                }
            }
            sw.Write(sw.NewLine);
            foreach (DataRow dr in table.Rows)
            {
                for (int j = 0; j < columnCount; j++)
                {
                    if (!Convert.IsDBNull(dr[j]))
                    {
                        sw.Write(dr[j].ToString());
                    }
                    if (j < columnCount - 1)
                    {
                        sw.Write(";");
                    }
                }
                sw.Write(sw.NewLine);
            }
            sw.Close();
        }

        private void BCancelReadingArchive_Click(object sender, RoutedEventArgs e)
        {
            // Stops the device-side archive read; records already received stay in ArchiveRecords.
            _device?.StopReadingArchive();
        }

        private void BClearArchiveData_Click(object sender, RoutedEventArgs e)
        {
            // Clears the device's record list itself, then refreshes the list view and clears the
            // chart so both match the empty collection.
            _device?.ArchiveRecords.Clear();
            lvArchiveData.Items.Refresh();
            PI002Chart.Clear();
        }


        /// <summary>
        /// Runs on every change of the busy indicator but acts only when it turns off, that is when
        /// the archive read has finished.
        /// </summary>
        private void BYArchive_IsBusyChanged(object sender, EventArgs e)
        {
            if (BYArchive.IsBusy == false)
            {
                
                // _device is dereferenced directly here, so this handler expects Device to be set
                // whenever the indicator becomes idle.
                PI002Chart.SetTitle(string.Format("Архивные показания ПИ-002/4М зав.№ {0}", _device.SerialNumber));

                // The series key "YTemperature" must match the key passed to AddDataPoint below;
                // -245 and 860 are passed through unchanged.
                PI002Chart.AddSeries("Температура [°C]", "Температура", "YTemperature", OxyColors.Red, -245, 860);
                for (int i = 0; i < _device?.ArchiveRecords.Count; i++)
                {
                    PI002Chart.AddDataPoint("YTemperature", _device.ArchiveRecords[i].TemperatureADC, _device.ArchiveRecords[i].Time);
                }
                // A date range needs two distinct endpoints, so with zero or one record the chart
                // is only refreshed.
                if (_device?.ArchiveRecords.Count >= 2)
                {
                    PI002Chart.SetDateRange(_device.ArchiveRecords[0].Time, _device.ArchiveRecords[_device.ArchiveRecords.Count - 1].Time);
                }
                else
                {
                    PI002Chart.UpdateChart();
                }
                lvArchiveData.ItemsSource = _device?.ArchiveRecords;

                var dataView = CollectionViewSource.GetDefaultView(lvArchiveData.ItemsSource);
                // Sorting is applied to the default view of ArchiveRecords, which is also the
                // order the CSV export reads from Items.
                dataView.SortDescriptions.Add(new SortDescription("Time", ListSortDirection.Descending));
                lvArchiveData.Items.Refresh();

                Log.Add(Log.LOG_LEVEL_e.INFO, string.Format("Считывание архива завершено, доступно записей {0}", _device?.ArchiveRecords.Count));
            }
        }

        private void BClearArchive_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BWritePVType_Click(object sender, RoutedEventArgs e)
        {
            // A null selection is reported and nothing is sent.
            if (cbPVType.SelectedValue == null)
            {
                ShowError("Не выбран тип датчика");
                return;
            }
            // The combo's selected text is mapped back through enum descriptions.
            Enums.PVType selectedPVType = Enums.GetValueFromDescription<Enums.PVType>(cbPVType.SelectedValue.ToString());
            // The enum value is sent as a single byte, so only its low eight bits reach the
            // device.
            _device?.AddCommand(_device?.HID005_Variable(MainApp.PI002Devices.PI002_4.VariablesTable.ADC_SENSOR_TYPE, MainApp.PI002Devices.PI002_4.VariablesDirection.WRITE, new byte[] { (byte)selectedPVType }));
        }

        private void BReadPVType_Click(object sender, RoutedEventArgs e)
        {
            _device?.AddCommand(_device?.HID005_Variable(MainApp.PI002Devices.PI002_4.VariablesTable.ADC_SENSOR_TYPE, MainApp.PI002Devices.PI002_4.VariablesDirection.READ));
        }

        private void DGCalibrationADC_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, and that value is passed to the device
            // unchanged; _device is used without a null check.
            _device.SelectedPointADC = DGCalibrationADC.SelectedIndex;
        }

        private void BWriteCalibrationADC_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BReadRawADC_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BWritePeriodMeasure_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BWriteCompensationEn_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
