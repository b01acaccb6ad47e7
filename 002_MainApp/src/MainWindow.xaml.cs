namespace MainApp
{
    using System;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Controls;
    using System.Reflection;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using MainApp.Forms;

    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private static object _logEventsLock = MainApp.Log.SyncRoot;
        private UserControl deviceForm;

        public MainWindow()
        {
            InitializeComponent();
            this.Title = "PointConfigure v" + Assembly.GetExecutingAssembly()
                                                 .GetName()
                                                 .Version
                                                 .ToString(); //вывод версии ПО в заголовок
            statusMessages.ItemsSource = MainApp.Log.LogEvents;                                                            //занесение очереди сообщений лога в строку состояния
            Log.LogEvents.CollectionChanged += LogEventsChanged;
            // Lets LogEvents change off the UI thread while the ComboBox is bound; WPF takes
            // _logEventsLock, the lock Log.Add holds, around its own reads.
            BindingOperations.EnableCollectionSynchronization(MainApp.Log.LogEvents, _logEventsLock);
            CheckVersion(false);
        }
        /// <summary>
        /// isFromMenu is false only for the startup check, which stays silent when up to date; a
        /// newer version is announced either way.
        /// </summary>
        private async void CheckVersion(bool isFromMenu)
        {
            AddEventInfo("Запущена проверка обновления ПО");
            string appVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(); //версия ПО
            string productName = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyProductAttribute>().Product; //идентификатор ПО
            UpdateChecker.UpdateChecker myUpdate = new UpdateChecker.UpdateChecker(AppArgs.UpdateAddress); //объект пакета проверки версий на сервере
            string lastVersion = await myUpdate.GetLastVersion(productName); //получение последней версии ПО с сервера
            AddEventInfo("Актуальная версия ПО - " + lastVersion);

            // An empty or malformed result skips the comparison.
            if (!Version.TryParse(lastVersion, out Version v2)) return;
            Version v1 = new Version(appVersion);
            int isv2MoreV1 = v1.CompareTo(v2);//результат сравнения версий

            if (isv2MoreV1 >= 0) //если версия актуальна
            {
                if (isFromMenu) ShowMessageInfo("Данная версия актуальна"); //сообщение при нажатии кнопки меню "Проверить обновления"
            }
            if (isv2MoreV1 < 0) ShowMessageInfo("Доступна новая версия ПО - " + lastVersion); //сообщение о доступности обновления ПО
        }
        private void MenuItem_AppExit(object sender, RoutedEventArgs e)//Меню - выход
        {
            Close();
        }
        private void MenuItem_CheckForUpdates(object sender, RoutedEventArgs e)//Меню - вызвать проверку версии
        {
            CheckVersion(true);
        }
        private void MenuItem_About(object sender, RoutedEventArgs e)//Меню - о программе
        {
            AboutForm abf = new AboutForm();
            // The owned window stays above the main window and closes with it; Show keeps it
            // modeless.
            abf.Owner = System.Windows.Application.Current.MainWindow;
            abf.Show();
        }
        private void MenuItem_DecodeErrorCodePI002(object sender, RoutedEventArgs e)
        {
            DecodeErrorPI002Form abf = new DecodeErrorPI002Form();
            abf.Owner = System.Windows.Application.Current.MainWindow;
            abf.Show();    
        }

        
        private void MenuItem_Help(object sender, RoutedEventArgs e)//вызов файла руководства
        {
            try
            {
                // Opens the file beside the program with its associated viewer; a missing file or
                // viewer lands in the catch.
                Process.Start(new ProcessStartInfo(System.IO.Path.Combine(AppContext.BaseDirectory, "help.pdf")) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                ShowMessageError(ex.Message);
                return;
            }
        }

        private void MenuItem_HartChecked(object sender, RoutedEventArgs e)
        {
            (deviceForm as IConnectionForm)?.Dispose();

            // Child 0 is the header Border, so index 1 holds the current device form; removing it
            // keeps at most one form in the panel.
            if (DevicePanel.Children.Count > 1)
                DevicePanel.Children.RemoveAt(1);

            deviceForm = new HartConnection_Form();
            MenuItem_Device_PI002.IsChecked = false;
            MenuItem_Device_RS485.IsChecked = false;
            DevicePanel.Children.Add(deviceForm);
            Grid.SetRow(deviceForm, 1);

            AddEventInfo("Выбрано устройство с HART-протоколом");
        }

        private void MenuItem_RS485Checked(object sender, RoutedEventArgs e)
        {
            (deviceForm as IConnectionForm)?.Dispose();

            if (DevicePanel.Children.Count > 1)
                DevicePanel.Children.RemoveAt(1);

            deviceForm = new ModbusConnection_Form();
            MenuItem_Device_HART.IsChecked = false;
            MenuItem_Device_PI002.IsChecked = false;
            DevicePanel.Children.Add(deviceForm);
            Grid.SetRow(deviceForm, 1);

            AddEventInfo("Выбрано устройство с протоколом Modbus-RTU");
        }

        private void MenuItem_PI002Checked(object sender, RoutedEventArgs e)
        {
            (deviceForm as IConnectionForm)?.Dispose();

            if (DevicePanel.Children.Count > 1)
                DevicePanel.Children.RemoveAt(1);

            deviceForm = new PI002Connection_Form();
            MenuItem_Device_HART.IsChecked = false;
            MenuItem_Device_RS485.IsChecked = false;
            DevicePanel.Children.Add(deviceForm);
            Grid.SetRow(deviceForm, 1);

            AddEventInfo("Выбрано устройство ПИ-002/1-4М, 11М");
        }        
        
        private void ShowMessageError(string msg)
        {
            AddEventError(msg);
            MessageBoxResult result = System.Windows.MessageBox.Show(msg, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void ShowMessageInfo(string msg)
        {
            AddEventInfo(msg);
            MessageBoxResult result = System.Windows.MessageBox.Show(msg, "Info", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void AddEventInfo(string eventMessage)
        {
            // Runs synchronously on the UI thread, so entries from any thread are appended in call
            // order.
            Dispatcher.Invoke(() => { MainApp.Log.Add(Log.LOG_LEVEL_e.INFO, eventMessage); });
        }

        private void AddEventDebug(string eventMessage)
        {
            Dispatcher.Invoke(() => {MainApp.Log.Add(Log.LOG_LEVEL_e.DEBUG, eventMessage);});
        }

        private void AddEventError(string eventMessage)
        {
            Dispatcher.Invoke(() =>{MainApp.Log.Add(Log.LOG_LEVEL_e.ERROR, eventMessage);});        
        }

        private void LogEventsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Selects the newest message; on an empty list this gives -1, which clears the
            // selection. BeginInvoke: the writer holds the log lock that the UI thread may wait on.
            Dispatcher.BeginInvoke(new Action(() =>{statusMessages.SelectedIndex = statusMessages.Items.Count - 1;}));    
        }

    }
}
