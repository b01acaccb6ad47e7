/*
 * Code-behind for the base station screen: nearly every button and command forwards to one
 * Lora_Gateway_D instance, which is also the DataContext, so bindings and handlers share the same
 * state. Commands that drive relays or analog outputs first check IsVerifyMode and refuse with a
 * warning otherwise, and reboot and factory reset ask for confirmation. Reading the archive starts
 * with StartReadingArchive. When BYArchive's IsBusy turns false, the chart, the device filter list
 * and the table are rebuilt from ArchiveRecords. Filtering sets IsShow on each record, a style
 * trigger collapses the hidden rows, and export writes only the shown rows to a
 * semicolon-separated CSV.
 */
using MainApp.Charts;
using MainApp.Converters;
using MainApp.ModbusDevices;
using OxyPlot;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для Lora_Gateway_D_Form.xaml
    /// </summary>
    public partial class Lora_Gateway_D_Form : UserControl, ModbusDevices.IModbusDevice
    {
        /// <summary>
        /// Lock object registered for device.Transmitters in the constructor; WPF takes this lock
        /// whenever it reads that collection for binding.
        /// </summary>
        private object _lockNothing = new object();
        /// <summary>
        /// The one model for this screen: the DataContext for every binding and the target of every
        /// handler below.
        /// </summary>
        Lora_Gateway_D device = new Lora_Gateway_D();

        /// <summary>
        /// Passes the Modbus connection straight through to the device model; the form keeps no
        /// copy of its own.
        /// </summary>
        public Modbus.BasicDevice ModbusDevice
        {
            get { return device.BasicDevice; }
            set { device.BasicDevice = value; }
        }

        /// <summary>
        /// Passes straight through to the device model, like ModbusDevice.
        /// </summary>
        public Modbus.ReportServerID ReportServerID
        {
            get { return device.ReportServerID; }
            set { device.ReportServerID = value; }
        }

        public void ReadAllRegs()
        {
            device.ReadAllRegs();
        }

        /// <summary>
        /// Builds the controls, binds them to the device model, and hides the factory tab.
        /// </summary>
        public Lora_Gateway_D_Form()
        {
            InitializeComponent();
            // Must be set after InitializeComponent so the XAML bindings such as Transmitters,
            // AnalogOutputs and IsVerifyMode resolve against the device model.
            DataContext = device;

            // Registers the lock so the channel TabControl bound to Transmitters can be fed by
            // changes made while WPF is reading it.
            System.Windows.Data.BindingOperations.EnableCollectionSynchronization(device.Transmitters, _lockNothing);

            // The factory tab is both disabled and hidden; Hidden rather than Collapsed keeps its
            // header's space in the tab strip.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Hidden;
        }

        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            // The default button is No. Because the box only offers Yes or No, every answer other
            // than No goes on to the reset.
            MessageBoxResult result = MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if (result == MessageBoxResult.No)
                return;

            device.ResetToFactoryDevice();
        }

        private void bCalibWriteToFactory_Click(object sender, RoutedEventArgs e)
        {
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested selectors such as the inner tab controls and
            // combo boxes, so events not raised by the top-level TabControl are ignored.
            if (e.OriginalSource != tabControlGeneral)
                return;

            if (tabSpecial.IsSelected == true)
            {

            }
        }

        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Вы уверены что хотите перезапустить устройство ?", "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if (result == MessageBoxResult.No)
                return;

            device.RebootDevice();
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
            // An empty picker falls back to the PC clock, so pressing Set with no value chosen
            // behaves like a one-way sync.
            DateTime currentTime = DeviceDateTime.Value.HasValue == false ? DateTime.Now : DeviceDateTime.Value.Value;
            device.WriteTime(currentTime);
        }

        private void BReadTime_Click(object sender, RoutedEventArgs e)
        {
            device.ReadTime();
        }

        private void BSyncTimeWithPC_Click(object sender, RoutedEventArgs e)
        {
            // Reads the time back right after writing it, so the model holds the value the device
            // reports.
            device.WriteTime(DateTime.Now);
            device.ReadTime();
        }

        private void bSetRelay0_Click(object sender, RoutedEventArgs e)
        {
            // The check uses IsVerifyMode as last stored in the model, the same value shown by the
            // read-only checkbox; nothing is queried from the device here.
            if (device.IsVerifyMode == false)
            {
                MessageBox.Show("Необходимо установить режим поверки", "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            device.SetRelay(0, true);
        }

        private void bResetRelay0_Click(object sender, RoutedEventArgs e)
        {
            if (device.IsVerifyMode == false)
            {
                MessageBox.Show("Необходимо установить режим поверки", "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            device.SetRelay(0, false);
        }

        private void bSetRelay1_Click(object sender, RoutedEventArgs e)
        {
            if (device.IsVerifyMode == false)
            {
                MessageBox.Show("Необходимо установить режим поверки", "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            device.SetRelay(1, true);
        }

        private void bResetRelay1_Click(object sender, RoutedEventArgs e)
        {
            if (device.IsVerifyMode == false)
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
            // Passes the index of the selected channel tab; with no tab selected (-1) nothing is
            // written.
            if (tabMeasureChanelsTest.SelectedIndex == -1)
            {
                MessageBox.Show("Необходимо выбрать канал", "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            device.WriteChanelsParams(tabMeasureChanelsTest.SelectedIndex);
        }

        private void bReadAOParams_Click(object sender, RoutedEventArgs e)
        {
            device.ReadAOParams();
        }

        private void bWriteAOParams_Click(object sender, RoutedEventArgs e)
        {
            // Passes the selected output tab's index; tabAnalogOutput_SelectionChanged keeps this
            // button disabled when that output is not enabled or nothing is selected.
            device.WriteAOParams(tabAnalogOutput.SelectedIndex);
        }

        /// <summary>
        /// Expects e.Parameter to be a List&lt;object&gt; of [output index, percent]. For example,
        /// {1, "50"} becomes aoIndex 1 and percent 50f, and Convert.ToSingle parses a string in the
        /// current culture.
        /// </summary>
        private void SetFixedSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Marked handled before the verify-mode check, so the command stops routing even when
            // it is refused.
            e.Handled = true;

            if (device.IsVerifyMode == false)
            {
                MessageBox.Show("Необходимо установить режим поверки", "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            int aoIndex = Convert.ToInt32((e.Parameter as List<object>)[0]);
            float percent;
            try
            {
                percent = Convert.ToSingle((e.Parameter as List<object>)[1]);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            device.SetAOPercent(aoIndex, percent);
        }

        /// <summary>
        /// Same parameter shape as SetFixedSource_Executed, but the second item is text turned into
        /// a current value by TextParser.GetFloat.
        /// </summary>
        private void SetSettedSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            if (device.IsVerifyMode == false)
            {
                MessageBox.Show("Необходимо установить режим поверки", "Внимание", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            int aoIndex = Convert.ToInt32((e.Parameter as List<object>)[0]);
            float current;
            try
            {
                current = TextParser.GetFloat(Convert.ToString((e.Parameter as List<object>)[1]));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            device.SetAOSource(aoIndex, current);
        }

        /// <summary>
        /// Unlike the two set commands, this one takes a single value as its parameter, does no
        /// verify-mode check, and does not mark the event handled.
        /// </summary>
        private void DisableFixedSource_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            int aoIndex = Convert.ToInt32(e.Parameter);
            device.ClearAOSource(aoIndex);
        }

        private void bWriteFactoryNumber_Click(object sender, RoutedEventArgs e)
        {

        }

        private void bCalibSetLoopOutput_Click(object sender, RoutedEventArgs e)
        {


        }

        private void bCalibrateSource_Click(object sender, RoutedEventArgs e)
        {

        }

        private void bEraseArchive_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Runs on every IsBusy change, but only rebuilds the view when the indicator turns not
        /// busy, which is when the archive read has ended.
        /// </summary>
        private void BYArchive_IsBusyChanged(object sender, EventArgs e)
        {
            if (BYArchive.IsBusy == false)
            {
                GatewayChart.SetTitle(string.Format("Архивные показания БС R1-Д зав.№ {0}", device.SerialNumber));

                // Collects one "Type № SerialNumber" label per device found in the archive; each
                // label also names a chart device and later fills the filter combo.
                List<string> fileterDevicesList = new List<string>();

                if (device.ArchiveRecords.Count != 0)
                {
                    for (int i = 0; i < device.ArchiveRecords.Count; i++)
                    {
                        string devType = string.Format("{0} № {1}", device.ArchiveRecords[i].Type, device.ArchiveRecords[i].SerialNumber);

                        // A label is added the first time it is met, so AddDevice runs once per
                        // label and not once per record.
                        if (fileterDevicesList.Exists(x => x == devType) == false)
                        {
                            fileterDevicesList.Add(devType);
                            GatewayChart.AddDevice(devType, devType);
                        }
                    }

                    // Axis ranges come from the whole archive. When all values are equal the top
                    // is raised by one to give the axis a non-zero span; for example, all PV
                    // readings of 4.0 give an axis from 4.0 to 5.0.
                    double minPv = device.ArchiveRecords.Min(x => x.Value);
                    double maxPv = device.ArchiveRecords.Max(x => x.Value);
                    if (minPv == maxPv)
                        maxPv = minPv + 1;

                    double minPercent = device.ArchiveRecords.Min(x => x.Percent);
                    double maxPercent = device.ArchiveRecords.Max(x => x.Percent);
                    if (minPercent == maxPercent)
                        maxPercent = minPercent + 1;

                    double minCurrent = device.ArchiveRecords.Min(x => x.Current);
                    double maxCurrent = device.ArchiveRecords.Max(x => x.Current);
                    if (minCurrent == maxCurrent)
                        maxCurrent = minCurrent + 1;

                    // The axis keys "YPv", "YPercent" and "YCurrent" must match the keys used in
                    // AddDataPoint below.
                    GatewayChart.AddSeries("Значение PV", "PV", "YPv", OxyColors.Red, minPv, maxPv);
                    GatewayChart.AddSeries("Процент от диапазона измерения [%]", "%", "YPercent", OxyColors.Blue, minPercent, maxPercent);
                    GatewayChart.AddSeries("Ток [mA]", "Ток", "YCurrent", OxyColors.Brown, minCurrent, maxCurrent);

                    // Each record adds three points at its time, one per axis, to the device
                    // series named by its label.
                    for (int i = 0; i < device.ArchiveRecords.Count; i++)
                    {
                        string devType = string.Format("{0} № {1}", device.ArchiveRecords[i].Type, device.ArchiveRecords[i].SerialNumber);

                        GatewayChart.AddDataPoint(devType, "YPv", device.ArchiveRecords[i].Value, device.ArchiveRecords[i].Time);
                        GatewayChart.AddDataPoint(devType, "YPercent", device.ArchiveRecords[i].Percent, device.ArchiveRecords[i].Time);
                        GatewayChart.AddDataPoint(devType, "YCurrent", device.ArchiveRecords[i].Current, device.ArchiveRecords[i].Time);
                    }
                }

                // With two or more records, the time span runs from the first to the last record
                // in list order; with fewer, the chart is only redrawn.
                if (device.ArchiveRecords.Count >= 2)
                    GatewayChart.SetDateRange(device.ArchiveRecords[0].Time, device.ArchiveRecords[device.ArchiveRecords.Count - 1].Time);
                else
                    GatewayChart.UpdateChart();

                // Sorted so the filter combo lists devices alphabetically.
                fileterDevicesList.Sort();
                ccbFilterDevices.ItemsSource = fileterDevicesList;

                lvArchiveData.ItemsSource = device.ArchiveRecords;
                CollectionView viewGrp = (CollectionView)CollectionViewSource.GetDefaultView(lvArchiveData.ItemsSource);
                // The table shows the newest records first; this sorts only the default view and
                // leaves ArchiveRecords itself in its order.
                viewGrp.SortDescriptions.Add(new SortDescription("Time", ListSortDirection.Descending));
                lvArchiveData.Items.Refresh();

                Log.Add(Log.LOG_LEVEL_e.INFO, string.Format("Считывание архива завершено, доступно записей {0}", device.ArchiveRecords.Count));
            }
        }

        /// <summary>
        /// Filter predicate shaped like CollectionView.Filter. When the filter box has no text
        /// every item passes; otherwise an item passes when its ToString() equals the ToString() of
        /// any selected entry.
        /// </summary>
        private bool UserFilter(object Item)
        {
            if (string.IsNullOrEmpty(ccbFilterDevices.Text))
                return true;

            System.Collections.IList selectedItems = ccbFilterDevices.SelectedItems;
            bool show = false;

            foreach (object item in selectedItems)
            {
                if ((Item as Lora_Gateway_D.ArchiveRecord).ToString() == item.ToString())
                {
                    show = true;
                    break;
                }
            }

            return show;
        }

        /// <summary>
        /// Shows a record when its FilterName is among the checked entries, so clearing every check
        /// hides all rows and export then finds nothing to write.
        /// </summary>
        private void ccbFilterDevices_ItemSelectionChanged(object sender, Xceed.Wpf.Toolkit.Primitives.ItemSelectionChangedEventArgs e)
        {
            System.Collections.IList selectedItems = ccbFilterDevices.SelectedItems;
            for (int i = 0; i < device.ArchiveRecords.Count; i++)
            {
                device.ArchiveRecords[i].IsShow = selectedItems.Contains(device.ArchiveRecords[i].FilterName);
            }
            // Rebuilds the rows so the IsShow trigger in the item style is applied to the new
            // values.
            lvArchiveData.Items.Refresh();
        }

        private void bCancelReadingArchive_Click(object sender, RoutedEventArgs e)
        {
            device.StopReadingArchive();
        }

        private void bReadAllArchive_Click(object sender, RoutedEventArgs e)
        {
            // The chart is cleared before reading so series from a previous archive are not mixed
            // with the new one.
            GatewayChart.Clear();
            device.StartReadingArchive();
        }

        private void bExportArchiveData_Click(object sender, RoutedEventArgs e)
        {
            bool isEmpty = true;

            var dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = "Файл .CSV (*.csv)|*.csv";
            dialog.FileName = string.Format("Архив показаний БС R1-Д Зав.№{0}.csv", device.SerialNumber);


            // Checks for at least one shown row before opening the dialog, so the user is never
            // asked for a file name when there is nothing to write.
            foreach (var item in lvArchiveData.Items)
            {
                if ((item as Lora_Gateway_D.ArchiveRecord).IsShow == true)
                {
                    isEmpty = false;
                    break;
                }
            }

            if (isEmpty == true)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show("В таблице отсутствуют данные для экспорта", "Внмиание", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            if (dialog.ShowDialog() == true)
            {
                DataTable tableExport = new DataTable();

                // CSV header names are taken from the GridView column headers, so the values added
                // per row below must keep the same column order.
                foreach (var column in (lvArchiveData.View as GridView).Columns)
                {
                    tableExport.Columns.Add(column.Header.ToString());
                }

                foreach (var item in lvArchiveData.Items)
                {
                    if ((item as Lora_Gateway_D.ArchiveRecord).IsShow == true)
                    {
                        // Values are turned to text here: time as dd.MM.yyyy HH:mm:ss, and value,
                        // percent and current with N3, which gives three decimals and group
                        // separators in the current culture.
                        tableExport.Rows.Add((item as Lora_Gateway_D.ArchiveRecord).Time.ToString("dd.MM.yyyy HH:mm:ss"), (item as Lora_Gateway_D.ArchiveRecord).Type,
                            (item as Lora_Gateway_D.ArchiveRecord).SerialNumber.ToString(), (item as Lora_Gateway_D.ArchiveRecord).Status.ToString(""),
                            (item as Lora_Gateway_D.ArchiveRecord).Value.ToString("N3"), (item as Lora_Gateway_D.ArchiveRecord).ValueType.ToString(""),
                            (item as Lora_Gateway_D.ArchiveRecord).Percent.ToString("N3"), (item as Lora_Gateway_D.ArchiveRecord).Current.ToString("N3"));
                    }
                }
                try
                {
                    SaveArchiveToCSV(dialog.FileName, tableExport);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Writes the table as text in Windows-1251 so Cyrillic headers and values keep their
        /// characters. Cells are separated by semicolons and not quoted, and an existing file at
        /// the path is overwritten.
        /// </summary>
        private void SaveArchiveToCSV(string filePath, DataTable table)
        {
            StreamWriter streamWriter = new StreamWriter(filePath, false, Encoding.GetEncoding("Windows-1251"));

            int columnCount = table.Columns.Count;

            // The header row is the column names joined by ";" with no separator after the last
            // column.
            for (int i = 0; i < columnCount; i++)
            {
                streamWriter.Write(table.Columns[i]);
                if (i < columnCount - 1)
                {
                    streamWriter.Write(";");
                }
            }
            streamWriter.Write(streamWriter.NewLine);

            foreach (DataRow row in table.Rows)
            {
                for (int i = 0; i < columnCount; i++)
                {
                    // DBNull cells are written as empty fields; the separator is still written so
                    // the columns stay aligned.
                    if (!Convert.IsDBNull(row[i]))
                    {
                        streamWriter.Write(row[i].ToString());
                    }
                    if (i < columnCount - 1)
                    {
                        streamWriter.Write(";");
                    }
                }
                streamWriter.Write(streamWriter.NewLine);
            }
            streamWriter.Close();
        }

        /// <summary>
        /// Allows writing only when the selected analog output is enabled in the model; with no tab
        /// selected (index -1) the write button is disabled.
        /// </summary>
        private void tabAnalogOutput_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (tabAnalogOutput.SelectedIndex != -1)
            {
                bWriteAOParams.IsEnabled = device.AnalogOutputs[tabAnalogOutput.SelectedIndex].IsEnabled;
            }
            else
            {
                bWriteAOParams.IsEnabled = false;
            }
        }

        private void cbLoraP2PFreq_DropDownOpened(object sender, EventArgs e)
        {
        }
    }
}
