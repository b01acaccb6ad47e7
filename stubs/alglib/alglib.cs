// Stand-in for the ALGLIB library (not served by any package registry here): only the two members
// that PolynomApproximation calls. The least-squares fit is handed on to MathNet.Numerics.
using System;
using MathNet.Numerics.LinearAlgebra;

public static class alglib
{
    /// <summary>Fitted polynomial; this stand-in keeps its power-form coefficients.</summary>
    public class barycentricinterpolant
    {
        internal double[] Coefficients;
    }

    public class polynomialfitreport
    {
    }

    /// <summary>
    /// Least-squares fit of y by a polynomial with m basis functions (degree m-1). Where the points
    /// allow fewer, the minimum-norm solution gives the fit of the highest degree they allow;
    /// all x equal gives the mean of y. info is 1 on success, -1 when there are no points.
    /// </summary>
    public static void polynomialfit(double[] x, double[] y, int m, out int info, out barycentricinterpolant p, out polynomialfitreport rep)
    {
        int n = x.Length;
        rep = new polynomialfitreport();
        p = new barycentricinterpolant { Coefficients = new double[m] };
        info = n == 0 || m < 1 ? -1 : 1;
        if (info < 0)
            return;

        // The fit runs on t = (x - mid) / half, which lies in [-1, 1], to keep the matrix well conditioned.
        double xa = double.MaxValue, xb = double.MinValue;
        foreach (var v in x) { xa = Math.Min(xa, v); xb = Math.Max(xb, v); }
        double mid = (xa + xb) / 2, half = xb > xa ? (xb - xa) / 2 : 1;

        // y is fitted about its mean, so where the points allow a lower degree than m the
        // minimum-norm solution puts nothing into the higher powers (two points give a line).
        double mean = 0;
        foreach (var v in y) mean += v / n;
        var f = Matrix<double>.Build.Dense(n, m, (i, j) => Math.Pow((x[i] - mid) / half, j));
        var c = f.PseudoInverse() * Vector<double>.Build.Dense(n, i => y[i] - mean);
        p.Coefficients[0] = mean;

        // Back to powers of x: ((x - mid) / half)^j expanded by the binomial theorem.
        for (int j = 0; j < m; j++)
        {
            double binomial = 1;
            for (int k = 0; k <= j; k++)
            {
                p.Coefficients[k] += c[j] / Math.Pow(half, j) * binomial * Math.Pow(-mid, j - k);
                binomial = binomial * (j - k) / (k + 1);
            }
        }
    }

    /// <summary>Power-form coefficients of the fitted polynomial, lowest power first.</summary>
    public static void polynomialbar2pow(barycentricinterpolant p, out double[] a)
    {
        a = (double[])p.Coefficients.Clone();
    }
}
