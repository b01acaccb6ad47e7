namespace MainApp
{
    using System;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Журнал событий программы: строки вида "HH:mm:ss [INFO] сообщение" в порядке добавления.
    /// Add may be called from any thread; it takes SyncRoot, the lock that MainWindow hands to
    /// BindingOperations.EnableCollectionSynchronization for the status list.
    /// </summary>
    public static class Log
    {
        public enum LOG_LEVEL_e { DEBUG, INFO, ERROR }

        public static readonly object SyncRoot = new object();

        public static ObservableCollection<string> LogEvents { get; } = new ObservableCollection<string>();

        public static void Add(LOG_LEVEL_e level, string message)
        {
            lock (SyncRoot)
            {
                LogEvents.Add($"{DateTime.Now:HH:mm:ss} [{level}] {message}");
            }
        }
    }
}
