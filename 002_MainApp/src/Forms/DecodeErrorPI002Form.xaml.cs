/*
 * Parses the hexadecimal code typed by the user, keeps only its low 16 bits and passes the decimal
 * form to the ErrorState display's Status. Parse failures are shown in an error message box.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для DecodeErrorPI002Form.xaml
    /// </summary>
    public partial class DecodeErrorPI002Form : Window
    {
        public DecodeErrorPI002Form()
        {
            InitializeComponent();
            this.ErrorState.Status = "0";
        }

        private void DecodeErrorCode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int buf = Int32.Parse(this.tbErrorCode.Text, NumberStyles.HexNumber);
                // For input "1A0F3", 0x1A0F3 is reduced to 0xA0F3 (41203).
                buf = buf & 0xffff;
                this.ErrorState.Status = buf.ToString();
            }
            catch(Exception ex)
            {
                Xceed.Wpf.Toolkit.MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
