/*
 * Checks that Matrix.CordstoMatrix puts a pose's translation into the last column of both
 * CordMatrix and ElementMatrix, and fills Cords with the same translation and unit quaternion to
 * nine decimals, under the name "TFC".
 */
using System;
using Xunit;

namespace CameraRegistrationSystem_1._0.Tests
{
    public class MatrixTests
    {
        // Unit quaternions: a small turn (positive trace), then turns of 170 degrees about
        // axes near X, Y and Z, each making that diagonal element the largest.
        [Theory]
        [InlineData(60, 1, 2, 3)]
        [InlineData(170, 1, 0.2, 0.1)]
        [InlineData(170, 0.2, 1, 0.1)]
        [InlineData(170, 0.1, 0.2, 1)]
        public void PoseTurnedIntoAMatrixAndBackIsThePose(double degrees, double x, double y, double z)
        {
            var length = Math.Sqrt(x * x + y * y + z * z);
            // Half the turn in radians, because a unit quaternion holds the cosine and sine of
            // half the angle: 60 degrees gives π/6, so q0 = cos(π/6) ≈ 0.866, and the axis is
            // scaled to unit length first.
            var half = degrees * Math.PI / 360;
            var pose = new Coordinates("EDC", 3, 120.5, -30.25, 2000, Math.Cos(half),
                Math.Sin(half) * x / length, Math.Sin(half) * y / length, Math.Sin(half) * z / length, 0.1);

            var matrix = new Matrix();
            matrix.CordstoMatrix(pose);

            Assert.Equal(pose.tX, matrix.CordMatrix.GetElement(0, 3));
            Assert.Equal(pose.tZ, matrix.ElementMatrix.m23);
            Assert.Equal("TFC", matrix.Cords.bez);
            var expected = new[] { pose.tX, pose.tY, pose.tZ, pose.q0, pose.qX, pose.qY, pose.qZ };
            var actual = new[] { matrix.Cords.tX, matrix.Cords.tY, matrix.Cords.tZ, matrix.Cords.q0, matrix.Cords.qX, matrix.Cords.qY, matrix.Cords.qZ };
            for (var i = 0; i < expected.Length; i++)
            {
                // Compared to nine decimals rather than exactly, because the quaternion comes back
                // from matrix elements through floating-point arithmetic.
                Assert.Equal(expected[i], actual[i], 9);
            }
        }
    }
}
