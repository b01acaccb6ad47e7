/*
 * Checks that Approximation.Solve returns true and leaves in Result the polynomial coefficients,
 * lowest power first, both for exact quadratic data and for point sets too small for the degree
 * asked.
 */
using System.Collections.Generic;
using PolynomApproximation;
using Xunit;

namespace Tests
{
    public class ApproximationTests
    {
        [Fact]
        public void Solve_GivesBackTheQuadraticOfExactData()
        {
            var x = new List<float> { 1, 2, 3, 4, 5 };
            var y = new List<float>();
            foreach (var v in x)
                y.Add(2 + 3 * v + 0.5f * v * v);

            var approximation = new Approximation();

            // The third argument is the number of coefficients. Here it is 3, so a quadratic is
            // fitted: y = 2 + 3x + 0.5x² comes back as {2, 3, 0.5}, within 1e-3 because the data
            // are floats.
            Assert.True(approximation.Solve(x, y, 3));
            Assert.Equal(new[] { 2f, 3f, 0.5f }, approximation.Result, (a, b) => System.Math.Abs(a - b) < 1e-3);
        }

        [Fact]
        public void Solve_FitsTheHighestDegreeThePointsAllow()
        {
            var approximation = new Approximation();

            // A single point can only fix a constant, so the fit is y = 10, and both higher
            // coefficients must be exactly zero.
            Assert.True(approximation.Solve(new List<float> { 7 }, new List<float> { 10 }, 3));
            Assert.Equal(new[] { 10f, 0f, 0f }, approximation.Result);

            // Two points give a line through them. From (1, 10) to (3, 20) the slope is 5, and 10
            // − 5 = 5 at x = 0, so the result is {5, 5, 0}.
            Assert.True(approximation.Solve(new List<float> { 1, 3 }, new List<float> { 10, 20 }, 3));
            Assert.Equal(new[] { 5f, 5f, 0f }, approximation.Result, (a, b) => System.Math.Abs(a - b) < 1e-3);

            // When all x are equal, only the mean of y, (1 + 2 + 3) / 3 = 2, is fixed. The third
            // coefficient is not asserted.
            Assert.True(approximation.Solve(new List<float> { 0, 0, 0 }, new List<float> { 1, 2, 3 }, 3));
            Assert.Equal(2f, approximation.Result[0], 3);
            Assert.Equal(0f, approximation.Result[1], 3);
        }
    }
}
