/*
 * Code-behind for the About window: the OK button closes it, and clicking either hyperlink passes
 * its URI to the shell so Windows opens it with whatever handler is registered for that scheme.
 */
using System;
using System.Diagnostics;
using System.Reflection;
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
            // Product and version, as in the main window's title.
            textBlockAbout.Text = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyProductAttribute>().Product
                                  + " v" + Assembly.GetExecutingAssembly().GetName().Version;
        }

        private void Form_Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void URL_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // This logic for Windows to call an installed browser
            if (e.Uri.IsAbsoluteUri)
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            }
            else
            {
                Process.Start(new ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
            }
            // Marks the navigation request as dealt with so no further handler acts on it.
            e.Handled = true;
        }
    }
}
