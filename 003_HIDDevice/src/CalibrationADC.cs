/*
 * Keeps a resizable, observable list of X/Y calibration pairs and packs a polynomial fit of them
 * into 12 bytes. The Count setter trims or pads Data to match, and each property change raises
 * PropertyChanged so bound views refresh. Calibrate copies the current pairs into an Approximation
 * solver and writes its result as consecutive 4-byte floats.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PolynomApproximation;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace HIDDevice
{
    public class CalibrationADC : INotifyPropertyChanged
    {
        private float _temperature;
        private int _count = 5;

        public event PropertyChangedEventHandler PropertyChanged;

        public float Temperature
        {
            get { return _temperature; }
            set
            {
                _temperature = value;
                OnPropertyChanged("Temperature");
            }
        }

        public int Count
        {
            get { return _count; }
            set
            {
                _count = value;
                if (Data.Count > _count)
                {
                    // Removes from the tail, so the first Count pairs survive; e.g. 5 pairs and
                    // Count = 3 removes indices 4 then 3.
                    for (int i = Data.Count - 1; i >= _count && i >= 0; i--)
                    {
                        Data.RemoveAt(i);
                    }
                }
                else
                {
                    // Pads with zero pairs; e.g. 5 pairs and Count = 7 adds two.
                    int Ost = _count - Data.Count;
                    for (int i = 0; i < Ost; i++)
                    {
                        Data.Add(new CalibrationPair(0.0f, 0.0f));
                    }
                }
                OnPropertyChanged("Count");
            }
        }
        public CalibrationADC()
        {
            // Relies on the default Count of 5, so a new instance starts with five zero pairs.
            for(int i=0;i<Count;i++)
            {
                Data.Add(new CalibrationPair(0.0f, 0.0f));
            }
        }
        public CalibrationADC(int Count ,float[] x, float[] y)
        {
            for (int i = 0; i < Count; i++)
            {
                Data.Add(new CalibrationPair(x[i],y[i]));
            }
            // Data already holds Count pairs here, so the setter neither trims nor pads; it stores
            // the size and raises the notification. x and y need at least Count elements.
            this.Count = Count;
        }

        private ObservableCollection<CalibrationPair> _data = new ObservableCollection<CalibrationPair>();
        public ObservableCollection<CalibrationPair> Data
        { get { return _data; } set { _data = value;OnPropertyChanged("Data"); } }
      

        public void OnPropertyChanged([CallerMemberName]string prop = "") 
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        public void AddPoint(float x, float y)
        {
            _data.Add(new CalibrationPair(x, y));
        }
        public byte[] Calibrate()
        {
            // Room for three 4-byte values; if Solve fails, the caller gets twelve zero bytes.
            byte[] Data = new byte[3 * 4];
            List<float> x = new List<float>();
            List<float> y = new List<float>();
            for (int i = 0; i < _data.Count; i++)
            { x.Add(_data[i].X); y.Add(_data[i].Y); }
            var ac = new Approximation();

            if (ac.Solve(x, y, 3))
            {

                for (int j = 0; j < ac.Result.Length; j++)
                {
                    // BitConverter uses the machine's byte order.
                    Array.Copy(BitConverter.GetBytes(ac.Result[j]), 0, Data, j * 4, 4);
                }
            }
            return Data;
        }
    }
}
