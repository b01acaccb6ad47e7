/*
 * Code-behind for a WPF view. It adds no logic of its own: the constructor only builds the layout
 * declared in the matching XAML.
 */
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;

namespace MainApp.Forms.ModbusDevices
{
    /// <summary>
    /// Логика взаимодействия для Lora_Gateway_MeasureChanel.xaml
    /// </summary>
    public partial class Lora_Gateway_MeasureChanel
    {
        public Lora_Gateway_MeasureChanel()
        {
            InitializeComponent();
        }
    }
}
