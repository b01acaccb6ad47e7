/*
 * Holds an editable, change-notifying list of calibration pairs whose length follows Count.
 * Setting Count trims pairs from the end or appends (0,0) pairs; SetDefault resizes first and then
 * fills the pairs in order, and GetSorted returns copies ordered by X.
 */
using System;
using HIDDevice;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Hart
{
    public class UserCorrection : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling setter's name, so setters may call this with no
        /// argument.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        
        private ObservableCollection<CalibrationPair> _points = new ObservableCollection<CalibrationPair>();

        public ObservableCollection<CalibrationPair> Points
        {
            get => _points;
            // Replacing the collection does not update Count, yet GetSorted and SetDefault index
            // Points up to Count, so the new collection needs at least Count pairs.
            set
            {
                _points = value;
                OnPropertyChanged();
            }
        }

        private bool _isEnabled;

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                OnPropertyChanged();
            }
        }

        private float _currentMeasured;

        public float CurrentMeasured
        {
            get => _currentMeasured;
            set
            {
                _currentMeasured = value;
                OnPropertyChanged(nameof(CurrentMeasured));
            }
        }

        private int _readIndex = -1;

        public int ReadIndex
        {
            get => _readIndex;
            set
            {
                _readIndex = value;
                OnPropertyChanged(nameof(ReadIndex));
            }
        }


        private int _count = 3;

        public int Count
        {
            get => _count;
            set
            {
                _count = value;
                if (Points.Count > _count)
                {
                    for (int i = Points.Count - _count, j = 0; j < i; j++)
                    {
                        Points.RemoveAt(Points.Count - 1);
                    }
                }
                else
                {
                    for (int i = _count - Points.Count, j = 0; j < i; j++)
                    {
                        Points.Add(new CalibrationPair(0, 0));
                    }
                }

                OnPropertyChanged();
            }
        }

        public UserCorrection()
        {
            // The backing field of Count starts at 3, so this adds three (0,0) pairs without going
            // through the setter.
            for (int i = 0; i < Count; i++)
            {
                Points.Add(new CalibrationPair(0, 0));
            }
        }

        public UserCorrection(int count)
        {
            Count = count;
        }

        public List<CalibrationPair> GetSorted()
        {
            List<CalibrationPair> orderList = new List<CalibrationPair>();
            // Copies each pair, so sorting and any later edits by the caller leave Points
            // untouched; OrderBy is stable, so pairs with equal X keep their list order.
            for (int i = 0; i < Count; i++)
            {
                orderList.Add(new CalibrationPair(Points[i].X, Points[i].Y));
            }

            return orderList.OrderBy(o => o.X).ToList();
        }

        public void SetDefault(int count, float init, float step)
        {
            Count = count;
            // Every pair gets X equal to Y, e.g. count 3, init 10, step 5 gives (10,10), (15,15),
            // (20,20).
            for (int i = 0; i < Count; i++)
            {
                Points[i].X = init;
                Points[i].Y = init;
                init += step;
            }
        }

        public void SetDefault()
        {
            Count = 3;

            for (int i = 0; i < Count; i++)
            {
                Points[i].X = i * 50;
                Points[i].Y = i * 50;
            }
        }
    }
}
