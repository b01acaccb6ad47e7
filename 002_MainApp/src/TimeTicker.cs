/*
 * Raises PropertyChanged for Now about once a second from a System.Timers thread; Now stores
 * nothing, so each bound read returns the current local time.
 */
namespace MainApp
{
    using System;
    using System.ComponentModel;
    using System.Timers;

    public class TimeTicker : INotifyPropertyChanged
    {
        public TimeTicker()
        {
            // Interval is in milliseconds, so 1000 means one tick per second.
            var timer = new Timer { Interval = 1000 };
            timer.Elapsed += timer_Elapsed;
            timer.Start();
        }

        public DateTime Now
        {
            get { return DateTime.Now; }
        }

        void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("Now"));
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
