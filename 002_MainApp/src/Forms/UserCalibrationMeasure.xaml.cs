/*
 * Gathers a measured and a reference value for one sensor and passes them to the owner's Adjust
 * delegate, along with the sensor number and the zero-or-scale flag fixed at construction. The
 * read button calls the owner's ReadRawPV delegate with the same sensor number. Input that fails
 * to parse is reported in a message box and logged, and the window stays open.
 */
using System;
using System.Windows;
using MainApp.Converters;
using UIElement = System.Windows.UIElement;

namespace MainApp.Forms
{
    public partial class UserCalibrationMeasure : Window
    {
        public delegate void AdjustHandler(int sensorNum, bool IsZeroAdjust, float raw, float etalon);

        public delegate void ReadRawPVHandler(int sensorNum);

        /// <summary>
        /// Both delegates may stay unassigned, and the null-conditional calls then make their
        /// buttons do nothing.
        /// </summary>
        public AdjustHandler Adjust;
        public ReadRawPVHandler ReadRawPV;
        private bool _isZeroTarget = true;
        private int _sensorNum = 1;

        public UserCalibrationMeasure(bool IsZeroTarget, int SensorNum)
        {
            InitializeComponent();

            _isZeroTarget = IsZeroTarget;
            _sensorNum = SensorNum;
            Title = _isZeroTarget ? "Подстройка \"ноля\"" : "Юстировка \"шкалы\"";
        }
        
        private void bReadCorrectionRaw_Click(object sender, RoutedEventArgs e)
        {
            // The reading comes back in the device's RawPV, which tbCorrection shows.
            ReadRawPV?.Invoke(_sensorNum);
        }

        private void bAdjust_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var raw = TextParser.GetFloat(tbCorrection.Text);
                // If either parse throws, Adjust is never invoked for that click.
                var etalon = TextParser.GetFloat(tbCorrectionEtalon.Text);
                
                Adjust?.Invoke(_sensorNum, _isZeroTarget, raw, etalon);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для подстройки");
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
