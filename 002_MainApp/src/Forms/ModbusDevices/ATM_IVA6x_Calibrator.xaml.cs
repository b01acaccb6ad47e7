/*
 * Code-behind for a WPF view whose constructor only builds the layout declared in its XAML through
 * InitializeComponent.
 */
using Xceed.Wpf.Toolkit;
using System.Windows.Controls;

namespace MainApp.Forms.ModbusDevices
{
    public partial class Calibrator_IDS_QMK_NSA2860
    {
        public Calibrator_IDS_QMK_NSA2860()
        {
            InitializeComponent();
        }
    }
}
