/*
 * A calibration dialog that works with no device itself. The owner attaches the ReadRawPV and
 * Adjust delegates, and the buttons call them with the sensor number fixed at construction.
 * bAdjust_Click parses two text boxes as floats and passes them on, together with whether zero or
 * scale is being adjusted. Any failure is shown in a message box and logged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MainApp.Converters;

namespace MainApp.Forms
{
    /// <summary>
    /// Логика взаимодействия для UserCalibrationMeasure.xaml
    /// </summary>
    public partial class UserCalibrationMeasure : Window
    {
        public delegate void AdjustHandler(int sensorNum, bool IsZeroAdjust, Single raw, Single etalon);
        public delegate void ReadRawPVHandler(int sensorNum);

        public AdjustHandler Adjust;
        public ReadRawPVHandler ReadRawPV;
        /// <summary>
        /// These defaults are always overwritten by the constructor.
        /// </summary>
        private bool _isZeroTarget = true;
        private int _sensorNum = 1;

        public UserCalibrationMeasure(bool IsZeroTarget, int SensorNum)
        {
            InitializeComponent();
            _isZeroTarget = IsZeroTarget;
            _sensorNum = SensorNum;
            this.Title = _isZeroTarget ? "Подстройка \"ноля\"" : "Юстировка \"шкалы\"";
        }

        private void bReadCorrectionRaw_Click(object sender, RoutedEventArgs e)
        {
            // With no handler attached, the button does nothing.
            if (ReadRawPV != null)
            {
                ReadRawPV(_sensorNum);
            }
        }

        private void bAdjust_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both values are parsed before the call, so Adjust never receives only one parsed
                // value.
                Single raw = TextParser.GetFloat(tbCorrection.Text);
                Single etalon = TextParser.GetFloat(tbCorrectionEtalon.Text);
                if (Adjust != null)
                {
                    Adjust(_sensorNum, _isZeroTarget, raw, etalon);
                }
            }
            catch (Exception ex)
            {
                // The catch also covers exceptions thrown by the Adjust handler itself, which are
                // reported with the same data-preparation message.
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                Log.Add(Log.LOG_LEVEL_e.ERROR, "Ошибка подготовки данных для подстройки");
            }

        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
