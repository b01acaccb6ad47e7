/*
 * A WPF user control acting as the screen for a Lora_Gateway_D Modbus device object. That object
 * is the DataContext, and most button handlers pass straight to one of its methods, some only
 * after a Yes/No confirmation or a check that verify mode is on. Archive reading starts from one
 * button and ends in BYArchive_IsBusyChanged, which fills the chart, the device filter list and
 * the archive table from device.ArchiveRecords once busy turns false. Filtering works by setting
 * IsShow on each record. Export copies the shown rows into a DataTable and writes it as
 * semicolon-separated text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MainApp.LEDControl;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для Lora_Gateway_D_Form.xaml
    /// </summary>
    public partial class Lora_Gateway_D_Form : UserControl, ModbusDevices.IModbusDevice
    {
        #region ModbusDevice
        /// <summary>
        /// These properties pass straight through to the device field, so the form keeps no copy of
        /// the Modbus state.
        /// </summary>
        public Modbus.BasicDevice ModbusDevice
        {
            get { return device.BasicDevice; }
            set { device.BasicDevice = value; }
        }
        public Modbus.ReportServerID ReportServerID
        {
            get { return device.ReportServerID; }
            set { device.ReportServerID = value; }
        }

        public void ReadAllRegs()
        {
            device.ReadAllRegs();
        }
        #endregion

        /// <summary>
        /// The one device instance, created with the form; DataContext and the collection
        /// registration in the constructor point at it for the form's whole life.
        /// </summary>
        MainApp.ModbusDevices.Lora_Gateway_D device = new MainApp.ModbusDevices.Lora_Gateway_D();
        /// <summary>
        /// Stable lock object shared with WPF for Transmitters; any code that changes that
        /// collection off the UI thread must lock on this same reference.
        /// </summary>
        private Object _lockNothing = new Object();

        public Lora_Gateway_D_Form()
        {
            InitializeComponent();

            DataContext = device;

            // With this registration WPF can read Transmitters while another thread changes it,
            // provided the changer holds _lockNothing.
            System.Windows.Data.BindingOperations.EnableCollectionSynchronization(device.Transmitters, _lockNothing);

            // The factory tab is both disabled and Hidden, so it takes no input and is not drawn,
            // but Hidden still keeps its layout space.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Hidden;
        }


        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            // The default result is No, so pressing Enter cancels; only an explicit Yes sends the
            // factory reset.
            if (MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                device.ResetToFactoryDevice();
            }
        }

        private void bCalibWriteToFactory_Click(object sender, RoutedEventArgs e)
        {

        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested selectors such as inner tab controls and
            // combo boxes, so OriginalSource limits this to the outer tabControlGeneral.
            if (e.OriginalSource == tabControlGeneral)
            {
                if (tabSpecial.IsSelected)
                {
                }
            }
        }

        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                device.RebootDevice();
            }
        }

        private void bReadMainParams_Click(object sender, RoutedEventArgs e)
        {
            device.ReadMainParams();
        }

        private void bWriteMainParams_Click(object sender, RoutedEventArgs e)
        {
            device.WriteMainParams();
        }

        private void bEnableVerifyMode_Click(object sender, RoutedEventArgs e)
        {
            device.SetVerifyMode(true);
        }

        private void bDisableVerifyMode_Click(object sender, RoutedEventArgs e)
        {
            device.SetVerifyMode(false);
        }

        private void bReadDeviceStatus_Click(object sender, RoutedEventArgs e)
        {
            device.ReadDeviceStatus();
        }

        private void bSaveSettings_Click(object sender, RoutedEventArgs e)
        {
            device.SaveSettings();
        }

        private void bEnterBootloader_Click(object sender, RoutedEventArgs e)
        {

        }

        private void bWriteRelayParams_Click(object sender, RoutedEventArgs e)
        {
            device.WriteRelayParams();
        }

        private void bReadRelayParams_Click(object sender, RoutedEventArgs e)
        {
            device.ReadRelayParams();
        }

        private void BSetTime_Click(object sender, RoutedEventArgs e)
        {
            // The picker value is nullable; when it is empty, the PC clock at the moment of the
            // click is written instead.
            DateTime dateTime = DeviceDateTime.Value == null ? DateTime.Now : DeviceDateTime.Value.Value;
            device.WriteTime(dateTime);
        }

        private void BReadTime_Click(object sender, RoutedEventArgs e)
        {
            device.ReadTime();
        }

        private void BSyncTimeWithPC_Click(object sender, RoutedEventArgs e)
        {
            // Reading back right after the write refreshes the shown time with what the device now
            // reports.
            device.WriteTime(DateTime.Now);

            device.ReadTime();
        }

        private void bSetRelay0_Click(object sender, RoutedEventArgs e)
        {
            // Relay commands are refused unless the device's IsVerifyMode is true; the verify-mode
            // buttons above call SetVerifyMode. When refused, only a warning is shown and nothing
            // is sent.
            if (!device.IsVerifyMode)
            {
                MessageBox.Show("Необходимо установить режим поверки", "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Relay index 0 is switched on here; the paired handlers switch it off or act on relay
            // 1 in the same way.
            device.SetRelay(0, true);
        }

        private void bResetRelay0_Click(object sender, RoutedEventArgs e)
        {
            if (!device.IsVerifyMode)
            {
                MessageBox.Show("Необходимо установить режим поверки", "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            device.SetRelay(0, false);
        }

        private void bSetRelay1_Click(object sender, RoutedEventArgs e)
        {
            if (!device.IsVerifyMode)
            {
                MessageBox.Show("Необходимо установить режим поверки", "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            device.SetRelay(1, true);
        }

        private void bResetRelay1_Click(object sender, RoutedEventArgs e)
        {
            if (!device.IsVerifyMode)
            {
                MessageBox.Show("Необходимо установить режим поверки", "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            device.SetRelay(1, false);
        }

        private void bReadChanelsParams_Click(object sender, RoutedEventArgs e)
        {
            device.ReadChanelsParams();
        }

        private void bWriteChanelsParams_Click(object sender, RoutedEventArgs e)
        {
            // Only the channel on the currently selected test tab is written; SelectedIndex is -1
            // when no tab is selected, and that value is passed on unchanged.
            device.WriteChanelsParams(tabMeasureChanelsTest.SelectedIndex);
        }

        private void bReadAOParams_Click(object sender, RoutedEventArgs e)
        {
            device.ReadAOParams();
        }

        private void bWriteAOParams_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as the channel write: the selected analog-output tab's index picks
            // which output's parameters are written.
            device.WriteAOParams(tabAnalogOutput.SelectedIndex);
        }

        private void bWriteFactoryNumber_Click(object sender, RoutedEventArgs e)
        {

        }
        #region Calibrate
        private void bCalibSetLoopOutput_Click(object sender, RoutedEventArgs e)
        {

        }
        private void bCalibrateSource_Click(object sender, RoutedEventArgs e)
        {

        }

        private void SetFixedSource_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Handled is set before the verify-mode check, so the command is consumed even when it
            // is refused.
            e.Handled = true;

            if (!device.IsVerifyMode)
            {
                MessageBox.Show("Необходимо установить режим поверки", "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Parameter is taken as a List<Object> of [channel, percent]; for example {1, "50"}
            // gives channel 1 and 50f. Convert parses strings with the current culture.
            int channel = Convert.ToInt32((e.Parameter as List<Object>)[0]);
            float percent = Convert.ToSingle((e.Parameter as List<Object>)[1]);

            device.SetAOPercent(channel, percent);
        }
        private void SetSettedSource_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            if (!device.IsVerifyMode)
            {
                MessageBox.Show("Необходимо установить режим поверки", "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            int channel = Convert.ToInt32((e.Parameter as List<Object>)[0]);
            string textSource = Convert.ToString((e.Parameter as List<Object>)[1]);
            // Unlike the percent command, the source text is parsed by TextParser.GetFloat rather
            // than by Convert.
            float source = Converters.TextParser.GetFloat(textSource);
            device.SetAOSource(channel, source);
        }
        private void DisableFixedSource_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Here the parameter is the bare channel value, not a list, and no verify-mode check
            // comes before the source is cleared.
            int channel = Convert.ToInt32(e.Parameter);
            device.ClearAOSource(channel);
        }
        #endregion


        private void bEraseArchive_Click(object sender, RoutedEventArgs e)
        {
        }
        #region Non-modbus

        private void BYArchive_IsBusyChanged(object sender, EventArgs e)
        {
            // IsBusyChanged fires on both transitions; only the change to not busy, when reading
            // has finished, rebuilds the chart and table.
            if (BYArchive.IsBusy == false)
            {
                GatewayChart.SetTitle(String.Format("Архивные показания БС R1-Д зав.№ {0}", device.SerialNumber));

                // TypeList gathers the distinct record labels; each new label registers a chart
                // device exactly once.
                List<string> TypeList = new List<string>();

                if (device.ArchiveRecords.Count > 0)
                {
                    for (int j = 0; j < device.ArchiveRecords.Count; j++)
                    {
                        // The label joins type and serial number, e.g. Type "X" with SerialNumber
                        // 12 gives "X № 12"; the point loop below must build the same text.
                        string devType = String.Format("{0} № {1}", device.ArchiveRecords[j].Type, device.ArchiveRecords[j].SerialNumber);
                        // Exists is a linear scan, so this de-duplication costs about n·k for n
                        // records and k distinct devices.
                        if (TypeList.Exists(x => x == devType) == false)
                        {
                            TypeList.Add(devType);
                            GatewayChart.AddDevice(devType, devType);
                        }
                    }

                    // Axis ranges come from the min and max over all records. When every value is
                    // equal, e.g. 4.0 and 4.0, the max becomes 5.0 so the axis still has a
                    // non-zero span.
                    double ValueMin = device.ArchiveRecords.Min(x => x.Value);
                    double ValueMax = device.ArchiveRecords.Max(x => x.Value);
                    if (ValueMin == ValueMax) ValueMax += 1.0;

                    double PercentMin = device.ArchiveRecords.Min(x => x.Percent);
                    double PercentMax = device.ArchiveRecords.Max(x => x.Percent);
                    if (PercentMin == PercentMax) PercentMax += 1.0;

                    double CurrentMin = device.ArchiveRecords.Min(x => x.Current);
                    double CurrentMax = device.ArchiveRecords.Max(x => x.Current);
                    if (CurrentMin == CurrentMax) CurrentMax += 1.0;

                    // Each series gets its own axis key (YPv, YPercent, YCurrent), and
                    // AddDataPoint below uses the same keys to place points.
                    GatewayChart.AddSeries("Значение PV", "PV", "YPv", OxyPlot.OxyColors.Red, ValueMin, ValueMax);
                    GatewayChart.AddSeries("Процент от диапазона измерения [%]", "%", "YPercent", OxyPlot.OxyColors.Blue, PercentMin, PercentMax);
                    GatewayChart.AddSeries("Ток [mA]", "Ток", "YCurrent", OxyPlot.OxyColors.Brown, CurrentMin, CurrentMax);


                    // This second pass rebuilds each record's label so that its three points, PV,
                    // percent and current, land on that device's lines.
                    for (int i = 0; i < device.ArchiveRecords.Count; i++)
                    {
                        string devType = String.Format("{0} № {1}", device.ArchiveRecords[i].Type, device.ArchiveRecords[i].SerialNumber);

                        GatewayChart.AddDataPoint(devType, "YPv", device.ArchiveRecords[i].Value, device.ArchiveRecords[i].Time);
                        GatewayChart.AddDataPoint(devType, "YPercent", device.ArchiveRecords[i].Percent, device.ArchiveRecords[i].Time);
                        GatewayChart.AddDataPoint(devType, "YCurrent", device.ArchiveRecords[i].Current, device.ArchiveRecords[i].Time);
                    }
                }

                // The first and last records give the ends of the date range. With 0 or 1 records
                // no range is set, and the chart is only redrawn.
                if (device.ArchiveRecords.Count >= 2)
                {
                    GatewayChart.SetDateRange(device.ArchiveRecords[0].Time, device.ArchiveRecords[device.ArchiveRecords.Count - 1].Time);
                }
                else
                {
                    GatewayChart.UpdateChart();
                }


                // Sorting happens after chart setup, so chart devices stay in order of first
                // appearance while the filter list is alphabetical.
                TypeList.Sort();

                ccbFilterDevices.ItemsSource = TypeList;

                // The table binds directly to the device's record collection, and its default view
                // is sorted newest first by Time.
                lvArchiveData.ItemsSource = device.ArchiveRecords;
                System.Windows.Data.CollectionViewSource.GetDefaultView(lvArchiveData.ItemsSource).SortDescriptions.Add(new System.ComponentModel.SortDescription("Time", System.ComponentModel.ListSortDirection.Descending));
                lvArchiveData.Items.Refresh();

                Log.Add(Log.LOG_LEVEL_e.INFO, String.Format("Считывание архива завершено, доступно записей {0}", device.ArchiveRecords.Count));
            }
        }
        /// <summary>
        /// Filter predicate: with no filter text every item passes; otherwise an item passes when
        /// its ToString equals the text of any selected entry.
        /// </summary>
        private bool UserFilter(object Item)
        {
            if (String.IsNullOrEmpty(ccbFilterDevices.Text))
            {
                return true;
            }
            else
            {
                System.Collections.IList FilteredDevices = ccbFilterDevices.SelectedItems;


                bool isPrint = false;
                foreach (var device in FilteredDevices)
                {
                    if ((Item as MainApp.ModbusDevices.Lora_Gateway_D.ArchiveRecord).ToString() == device.ToString())
                    {
                        isPrint = true;
                        break;
                    }
                }

                return isPrint;
            }
        }
        /// <summary>
        /// Visibility is kept on each record's IsShow flag, set by whether its FilterName is in the
        /// selection. Items.Refresh makes bindings on that flag update.
        /// </summary>
        private void ccbFilterDevices_ItemSelectionChanged(object sender, Xceed.Wpf.Toolkit.Primitives.ItemSelectionChangedEventArgs e)
        {
            System.Collections.IList targets = ccbFilterDevices.SelectedItems;
            for (int i = 0; i < device.ArchiveRecords.Count; i++)
            {
                device.ArchiveRecords[i].IsShow = targets.Contains(device.ArchiveRecords[i].FilterName);
            }
            lvArchiveData.Items.Refresh();
        }

        private void bCancelReadingArchive_Click(object sender, RoutedEventArgs e)
        {
            device.StopReadingArchive();
        }

        private void bReadAllArchive_Click(object sender, RoutedEventArgs e)
        {
            // The chart is cleared before reading starts, so the completion handler builds fresh
            // series instead of adding to old ones.
            GatewayChart.Clear();

            device.StartReadingArchive();
        }

        private void bExportArchiveData_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog SaveArchiveFileDialog = new Microsoft.Win32.SaveFileDialog();
            SaveArchiveFileDialog.Filter = "Файл .CSV (*.csv)|*.csv";

            SaveArchiveFileDialog.FileName = String.Format("Архив показаний БС R1-Д Зав.№{0}.csv", device.SerialNumber);
            // Export is refused when no listed row has IsShow set; an empty table also counts as
            // all hidden.
            bool AllRowsHidden = true;
            foreach (MainApp.ModbusDevices.Lora_Gateway_D.ArchiveRecord row in lvArchiveData.Items)
            {
                if (row.IsShow == true)
                {
                    AllRowsHidden = false;
                    break;
                }
            }

            if (AllRowsHidden)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("В таблице отсутствуют данные для экспорта", "Внмиание", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            if (SaveArchiveFileDialog.ShowDialog() == true)
            {
                System.Data.DataTable dataTable = new System.Data.DataTable();

                // The header text of each GridView column becomes a DataTable column. Rows.Add
                // below supplies eight values in the order Time, Type, SerialNumber, Status,
                // Value, ValueType, Percent, Current, so the view needs matching columns in that
                // order.
                foreach (GridViewColumn column in (lvArchiveData.View as GridView).Columns)
                {
                    dataTable.Columns.Add(column.Header.ToString());
                }

                foreach (MainApp.ModbusDevices.Lora_Gateway_D.ArchiveRecord rowTemp in lvArchiveData.Items)
                {
                    if (rowTemp.IsShow)
                    {
                        // Time is written day-first with a 24-hour clock; numbers use "N3", three
                        // decimals with the current culture's separators.
                        dataTable.Rows.Add
                        (
                            rowTemp.Time.ToString("dd.MM.yyyy HH:mm:ss"),
                            rowTemp.Type,
                            rowTemp.SerialNumber.ToString(),
                            rowTemp.Status.ToString(),
                            rowTemp.Value.ToString("N3"),
                            rowTemp.ValueType.ToString(),
                            rowTemp.Percent.ToString("N3"),
                            rowTemp.Current.ToString("N3")
                        );
                    }
                }
                // Only the file write is inside the try; an IO failure is shown as a message box
                // with the exception text.
                try
                {
                    SaveArchiveToCSV(SaveArchiveFileDialog.FileName, dataTable);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void SaveArchiveToCSV(string filePath, System.Data.DataTable table)
        {

            // The file is written in Windows-1251 so the Cyrillic headers and types are kept;
            // append is false, so an existing file is overwritten.
            var stream = new System.IO.StreamWriter(filePath, false, System.Text.Encoding.GetEncoding("Windows-1251"));
            int columnCount = table.Columns.Count;

            for (int i = 0; i < columnCount; i++)
            {
                // The header line holds the column names joined by semicolons, with no separator
                // after the last one.
                stream.Write(table.Columns[i]);
                if (i < columnCount - 1)
                {
                    stream.Write(";");
                }
            }
            stream.Write(stream.NewLine);

            foreach (System.Data.DataRow row in table.Rows)
            {
                for (int i = 0; i < columnCount; i++)
                {
                    // A DBNull cell writes nothing, which leaves an empty field between two
                    // separators so later columns stay aligned.
                    if (!Convert.IsDBNull(row[i]))
                    {
                        stream.Write(row[i].ToString());
                    }
                    if (i < columnCount - 1)
                    {
                        stream.Write(";");
                    }
                }
                stream.Write(stream.NewLine);
            }
            // Close flushes the buffered text to disk and releases the file.
            stream.Close();
        }
        #endregion

        private void tabAnalogOutput_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The write button follows the IsEnabled flag of the selected analog output; with no
            // tab selected (-1) it is disabled, which also avoids indexing AnalogOutputs with -1.
            if (tabAnalogOutput.SelectedIndex != -1)
                bWriteAOParams.IsEnabled = device.AnalogOutputs[tabAnalogOutput.SelectedIndex].IsEnabled;
            else
                bWriteAOParams.IsEnabled = false;
        }

        private void cbLoraP2PFreq_DropDownOpened(object sender, EventArgs e)
        {
        }
    }
}
