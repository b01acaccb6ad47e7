/*
 * Code-behind for a window that can close itself and open hyperlinks. The navigate handler hands
 * the link target to the operating system shell, which opens it with the default handler, and then
 * marks the request handled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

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
            this.Close();
        }

        private void URL_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // An absolute URI is passed in its AbsoluteUri form. A relative one falls back to
            // ToString, because AbsoluteUri throws InvalidOperationException for a relative Uri.
            if (e.Uri.IsAbsoluteUri)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            }
            else
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
            }
            // Marking the request handled stops WPF from processing this navigation any further.
            e.Handled = true;
        }
    }
}
