/*
 * A dialog window with a close handler that closes it, and a hyperlink handler that opens the
 * clicked link through the operating system shell instead of navigating inside the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Navigation;
using System.Windows.Resources;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для AboutForm.xaml
    /// </summary>
    public partial class AboutForm : Window
    {
        public AboutForm()
        {
            InitializeComponent();
        }

        private void Form_Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void URL_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            if (e.Uri.IsAbsoluteUri)
            {
                // UseShellExecute lets the shell pick the default handler for the URI, for example
                // the browser for an http link.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            }
            else
            {
                Process.Start(new ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
            }
            // Marking the event handled stops WPF from also trying to navigate the hyperlink
            // itself.
            e.Handled = true;
        }
    }
}
