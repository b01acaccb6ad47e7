/*
 * Provides the WPF view for a PI002 USB LoRa modem. The control is data-bound to a single device
 * model, and every working button handler forwards to that model. Reads, writes, reboot, factory
 * reset and clock setting therefore all happen in the model, while the form only gathers input and
 * confirmation. Once BYMsgsBuffer stops being busy after StartReadingMsgsBuffer, the list is bound
 * to the model's message buffer and sorted newest first. Export copies the list's current rows
 * into a DataTable whose columns mirror the grid headers, then writes it as a semicolon-separated
 * file.
 */
using MainApp.Forms.PI002Devices;
using MainApp.LEDControl;
using Microsoft.Win32;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using static MainApp.ModbusDevices.Lora_PI002_USB_Modem;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для Lora_PI002_USB_Modem_Form.xaml
    /// </summary>
    public partial class Lora_PI002_USB_Modem_Form : UserControl, ModbusDevices.IModbusDevice
    {
        /// <summary>
        /// The one model instance behind this control; it is the DataContext, and both interface
        /// properties and all handlers go through it.
        /// </summary>
        MainApp.ModbusDevices.Lora_PI002_USB_Modem device = new MainApp.ModbusDevices.Lora_PI002_USB_Modem();
                
        /// <summary>
        /// Lock object handed to WPF for the message buffer; the binding engine takes it whenever
        /// it touches that collection.
        /// </summary>
        private object _lockNothing = new object();

        public Lora_PI002_USB_Modem_Form()
        {
            InitializeComponent();
            this.DataContext = device;
            // The buffer is filled on the serial thread while the list shows it.
            BindingOperations.EnableCollectionSynchronization(device.MsgsBuffer, _lockNothing);

            // The factory tab is both disabled and hidden, so none of its controls can be reached
            // from the UI.
            tabFactory.IsEnabled = false;
            tabFactory.Visibility = Visibility.Hidden;
        }

        #region Свойства

        /// <summary>
        /// Pass-through to the model, so the form satisfies IModbusDevice without holding any
        /// connection state of its own.
        /// </summary>
        public Modbus.BasicDevice ModbusDevice
        {
            get
            {
                return device.BasicDevice;
            }
            set
            {
                device.BasicDevice = value;
            }
        }

        public Modbus.ReportServerID ReportServerID
        {
            get
            {
                return device.ReportServerID;
            }
            set
            {
                device.ReportServerID = value;
            }
        }

        #endregion // Свойства

        #region Методы

        public void ReadAllRegs()
        {
            device.ReadAllRegs();
        }

        #endregion // Методы

        #region Обработчики событий

        private void BResetToFactory_Click(object sender, RoutedEventArgs e)
        {
            // The default result is No, so pressing Enter on the dialog does not start the
            // irreversible reset.
            MessageBoxResult dialogResult = MessageBox.Show("Вы уверены что хотите осуществить сброс настроек на заводские ?\r\nОтменить данное действие невозможно",
                "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if (dialogResult == MessageBoxResult.Yes)
                device.ResetToFactoryDevice();
        }

        private void bCalibWriteToFactory_Click(object sender, RoutedEventArgs e)
        {
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            object source = e.OriginalSource;
            _ = tabControlGeneral;
        }

        private void bDeviceReset_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult dialogResult = MessageBox.Show("Вы уверены что хотите перезапустить устройство ?",
                "Внимание", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if (dialogResult == MessageBoxResult.Yes)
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
        
        private void BSetTime_Click(object sender, RoutedEventArgs e)
        {
            DateTime time;

            // An empty date picker falls back to the PC clock at the moment of the click.
            if (DeviceDateTime.Value.HasValue)
                time = DeviceDateTime.Value.Value;
            else
                time = DateTime.Now;

            device.WriteTime(time);
        }

        private void BReadTime_Click(object sender, RoutedEventArgs e)
        {
            device.ReadTime();
        }

        private void BSyncTimeWithPC_Click(object sender, RoutedEventArgs e)
        {
            // The read follows the write, so the device clock is fetched after it has been set.
            device.WriteTime(DateTime.Now);
            device.ReadTime();
        }

        private void bWriteFactoryNumber_Click(object sender, RoutedEventArgs e)
        {           
        }

        private void BYMsgsBuffer_IsBusyChanged(object sender, EventArgs e)
        {
            // This runs on every busy change; only the transition to not busy binds and sorts the
            // list.
            if (!BYMsgsBuffer.IsBusy)
            {
                // Можно выводить
                lvArchiveData.ItemsSource = device.MsgsBuffer;
                // Sorting the default view by Timestamp descending puts the newest message at the
                // top; the export loop reads this same view, so the CSV keeps that order.
                CollectionViewSource.GetDefaultView(lvArchiveData.ItemsSource).SortDescriptions.Add(new System.ComponentModel.SortDescription("Timestamp", System.ComponentModel.ListSortDirection.Descending));
                lvArchiveData.Items.Refresh();
                Log.Add(Log.LOG_LEVEL_e.INFO, string.Format("Считывание буфера завершено, доступно записей {0}", device.MsgsBuffer.Count));
            }
        }

        private void bCancelReadingMsgsBuffer_Click(object sender, RoutedEventArgs e)
        {
            device.StopReadingMsgsBuffer();
        }

        private void bReadMsgsBuffer_Click(object sender, RoutedEventArgs e)
        {
            device.StartReadingMsgsBuffer();
        }

        private void bExportMsgsBuffer_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog(); 
            dlg.Filter = "Файл .CSV (*.csv)|*.csv";
            dlg.FileName = $"Буфер принятых пакетов ПИ-002М USB-LoRa модем Зав.№{device.SerialNumber}.csv";
            if (dlg.ShowDialog() == true)
            {
                DataTable table = new DataTable();

                // Column names come from the grid headers, and a repeated header gets a numeric
                // suffix because DataTable rejects duplicate names; for example, three headers
                // named RSSI become RSSI, RSSI1 and RSSI2.
                foreach (var gridColumn in ((GridView)lvArchiveData.View).Columns)
                {
                    string colName = gridColumn.Header.ToString();
                    int i = 1;
                    while (table.Columns.Contains(colName))
                    {
                        colName = $"{gridColumn.Header.ToString()}{i}";
                        i++;
                    }
                    table.Columns.Add(colName);
                }

                // Rows are taken from the list view, so they follow its sorting; the values must
                // be listed in the grid's column order, since Rows.Add fills columns by position.
                foreach (PI002MMsg row in lvArchiveData.Items)
                {
                    table.Rows.Add(new object[]
                    {
                        row.Timestamp.ToString("dd.MM.yyyy HH:mm:ss")
                        , row.Type
                        , row.SerialNumber.ToString("")
                        , row.Pv.ToString("N2")
                        , row.PvSi.ToString("")
                        , row.Sv.ToString("N2")
                        , row.SvSi.ToString("")
                        , row.Tv.ToString("N2")
                        , row.TvSi.ToString("")
                        , row.Qv.ToString("N3")
                        , row.QvSi.ToString("")
                        , row.Battery.ToString("N11")
                        , row.SelfState.ToString("")
                        , row.RSSI.ToString("")
                        , row.SNR.ToString("")
                    });
                }
                // Only the file writing is guarded, so a failure such as a locked file is shown to
                // the user instead of escaping the click handler.
                try
                {
                    SavBufferToCSV(dlg.FileName, table);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Сохранение таблицы с сообщениями в файл
        /// </summary>
        /// <param name="filePath">Путь к файлу</param>
        /// <param name="table">Таблица (буфер сообщений)</param>
        void SavBufferToCSV(string filePath, DataTable table)
        {
            // Passing false for append means an existing file of that name is overwritten.
            StreamWriter sw = new StreamWriter(filePath, false, Encoding.GetEncoding("Windows-1251")); //кодировка для корректного отображения русских символов в Excel

            //заголовок табл.
            for (int i = 0; i < table.Columns.Count; i++)
            {
                // Writing a DataColumn prints its ColumnName, so the header row holds the
                // deduplicated names separated by semicolons, with none after the last.
                sw.Write(table.Columns[i]);
                if (i < table.Columns.Count - 1)
                {
                    sw.Write(";");
                }
            }
            sw.Write(sw.NewLine);

            //содержимое табл.
            foreach (DataRow dr in table.Rows)
            {
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    // DBNull cells are written as empty fields, so every line keeps as many
                    // separators as the header.
                    if (!Convert.IsDBNull(dr[i]))
                    {
                        sw.Write(dr[i].ToString());
                    }
                    if (i < table.Columns.Count - 1)
                    {
                        sw.Write(";");
                    }
                }
                sw.Write(sw.NewLine);
            }
            sw.Close();
        }

        #endregion // Обработчики событий
    }
}
