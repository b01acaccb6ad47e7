/*
 * Fits a least-squares polynomial to paired measured and reference values through alglib and
 * stores its power-basis coefficients as floats. Both Solve overloads pair the lists, order the
 * pairs by reference value, cap the number of basis functions at the point count, then write the
 * converted coefficients into the shared array that Result exposes and the next call overwrites.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace PolynomApproximation
{
    public class Approximation
    {
        public float[] Result => _result;

        /// <summary>
        /// Starts with five slots, matching the cap of the overload without a degree; Result
        /// returns this same array.
        /// </summary>
        private float[] _result = new float[5];

        public bool Solve(List<float> real, List<float> etalon, int degree)
        {
            Array.Clear(_result, 0, _result.Length);
            int    info;
            // With fewer points than the requested count, the fit uses Count functions. This is
            // less than degree, so it fits in _result.
            var start_degree = etalon.Count;
            var    x = new double[real.Count];
            var    y = new double[etalon.Count];
            double[] norder;
            var    tuples = new List<Tuple<double, double>>();

            if (real.Count != etalon.Count)
            {
                // Nothing is fitted here, so Result keeps the zeros written by the clear above.
                return false;
            }

            if (etalon.Count >= degree)
            {
                start_degree = degree;
            }

            // With 2 points and degree 4, start_degree is 2, so only slots 0 and 1 get values and
            // slots 2 and 3 stay zero.
            _result = new float[degree];

            for (var i = 0; i < real.Count; i++)
            {
                tuples.Add(new Tuple<double, double>(real[i], etalon[i]));
            }

            // Each x moves together with its y, so the pairs stay matched after sorting.
            var newList = tuples.OrderBy(t => t.Item2).ToList();

            for (var i = 0; i < newList.Count; i++)
            {
                x[i] = newList[i].Item1;
                y[i] = newList[i].Item2;
            }

            alglib.polynomialfit(x, y, start_degree, out info, out var barycentricinterpolant, out var polynomialfitreport);
            // norder holds one coefficient per basis function, lowest power first.
            alglib.polynomialbar2pow(barycentricinterpolant, out norder);

            for (var i = 0; i < norder.Length; i++)
            {
                _result[i] = (float) norder[i];
            }

            return true;
        }

        public bool Solve(List<float> real, List<float> etalon)
        {
            Array.Clear(_result, 0, _result.Length);
            int    info;
            var start_degree = etalon.Count;
            var    x = new double[real.Count];
            var    y = new double[etalon.Count];
            double[] norder;
            var    tuples = new List<Tuple<double, double>>();

            if (real.Count != etalon.Count)
            {
                return false;
            }

            if (etalon.Count >= 5)
            {
                start_degree = 5;
            }

            // The array only grows. Because it was cleared, slots past norder.Length read as zero:
            // for example, 3 points leave slots 3 and 4 at zero.
            if (_result.Length < start_degree)
            {
                _result = new float[start_degree];
            }

            for (var i = 0; i < real.Count; i++)
            {
                tuples.Add(new Tuple<double, double>(real[i], etalon[i]));
            }

            var newList = tuples.OrderBy(t => t.Item2).ToList();

            for (var i = 0; i < newList.Count; i++)
            {
                x[i] = newList[i].Item1;
                y[i] = newList[i].Item2;
            }

            alglib.polynomialfit(x, y, start_degree, out info, out var barycentricinterpolant, out var polynomialfitreport);
            alglib.polynomialbar2pow(barycentricinterpolant, out norder);

            for (var i = 0; i < norder.Length; i++)
            {
                _result[i] = (float) norder[i];
            }

            return true;
        }
    }
}
