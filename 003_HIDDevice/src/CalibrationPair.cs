/*
 * Holds one calibration point as two floats, X kept in _real and Y in _etalon, and raises
 * PropertyChanged on each set so bindings see edits.
 */
using System.ComponentModel;

namespace HIDDevice
{
    public class CalibrationPair : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private float _real;
        private float _etalon;

        public CalibrationPair(float x,float y)
        {
            // Goes through the setters, which raise PropertyChanged, though no handler can be
            // attached yet.
            X = x;Y = y;
        }

        public float X
        { get { return _real; } set { _real = value; OnPropertyChanged("X"); } }
        public float Y
        { get { return _etalon; } set { _etalon = value; OnPropertyChanged("Y"); } }
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string prop = "") { if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop)); }
    }
}
