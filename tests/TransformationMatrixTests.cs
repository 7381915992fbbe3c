/*
 * Tests TransformationMatrix, which is built from matching source and target point sets. A known
 * rotation and translation must come back in both TransMatrix and TransMatrixElemental, and
 * TransMatrixErrorCalculation must give the mean distance between each target and its transformed
 * source. The displayed text of TransformationMatrix and Matrix must keep tiny elements in
 * exponent form and cut long ones to eight characters.
 */
using System;
using Kitware.VTK;
using Xunit;

namespace CameraRegistrationSystem_1._0.Tests
{
    public class TransformationMatrixTests
    {
        // 90 degrees about Z, then moved by (10, -20, 30).
        private static vtkPoints Carried(vtkPoints source)
        {
            var target = new vtkPoints();
            for (var i = 0; i < source.GetNumberOfPoints(); i++)
            {
                var p = source.GetPoint(i);
                // (x, y, z) goes to (-y + 10, x - 20, z + 30): the 90-degree turn about Z sends
                // (1, 0, 0) to (0, 1, 0), then the shift is added, which gives the expected matrix
                // in the first test.
                target.InsertNextPoint(-p[1] + 10, p[0] - 20, p[2] + 30);
            }
            return target;
        }

        private static vtkPoints Source()
        {
            var source = new vtkPoints();
            // Four points that do not lie in one plane, so only one rotation and translation
            // carries them onto their targets.
            source.InsertNextPoint(0, 0, 0);
            source.InsertNextPoint(100, 0, 0);
            source.InsertNextPoint(0, 50, 0);
            source.InsertNextPoint(0, 0, 70);
            return source;
        }

        [Fact]
        public void PointPairsGiveTheirRotationAndTranslationWithNoError()
        {
            var source = Source();
            var target = Carried(source);

            var transformation = new TransformationMatrix(source, target);
            transformation.TransMatrixErrorCalculation(source, target);

            double[,] expected = { { 0, -1, 0, 10 }, { 1, 0, 0, -20 }, { 0, 0, 1, 30 }, { 0, 0, 0, 1 } };
            for (var row = 0; row < 4; row++)
            {
                for (var column = 0; column < 4; column++)
                {
                    Assert.Equal(expected[row, column], transformation.TransMatrix.GetElement(row, column), 6);
                    Assert.Equal(expected[row, column], transformation.TransMatrixElemental.ElementsToVTKMatrix4x4().GetElement(row, column), 6);
                }
            }
            Assert.Equal(0, transformation.Error, 6);
            Assert.EndsWith("Error: " + transformation.Error, transformation.ReceiveTransMatrixStringAndError());
        }

        [Fact]
        public void ErrorIsTheMeanDistanceOfTheTargetsFromTheCarriedSources()
        {
            var source = Source();
            var transformation = new TransformationMatrix(source, Carried(source));

            // The exactly carried targets are (10, -20, 30), (10, 80, 30), (-40, -20, 30) and (10,
            // -20, 100); here the second is moved 1 in x and the third 3 in z, so the mean is 4 /
            // 4 = 1.
            var moved = new vtkPoints();
            moved.InsertNextPoint(10, -20, 30);
            moved.InsertNextPoint(11, 80, 30);
            moved.InsertNextPoint(-40, -20, 33);
            moved.InsertNextPoint(10, -20, 100);
            transformation.TransMatrixErrorCalculation(source, moved);

            // Distances 0, 1, 3 and 0.
            Assert.Equal(1, transformation.Error, 6);
        }

        [Fact]
        public void DisplayedMatricesKeepTheExponentOfTinyElements()
        {
            var source = Source();
            var transformation = new TransformationMatrix(source, Carried(source));
            // The elements are changed after construction, so the strings asserted below must
            // reflect the current element values.
            transformation.TransMatrix.SetElement(0, 2, 1.2345e-7);
            var pose = new Matrix();
            pose.CordMatrix.SetElement(2, 0, -3.25e-9);
            pose.CordMatrix.SetElement(1, 0, 0.123456789);

            // Element (0, 2) sits inside its row, so it follows a space, and every element is
            // followed by " ;"; Convert.ToString writes a value this small in exponent form under
            // the current culture.
            Assert.Contains(" " + Convert.ToString(1.2345e-7) + " ;", transformation.ReceiveTransMatrixStringAndError());
            // Element (2, 0) starts its row, so it follows a newline.
            Assert.Contains("\n" + Convert.ToString(-3.25e-9) + " ;", pose.ReceiveMatrixString());
            // Remove(8) keeps the first eight characters, "0.123456" where the decimal separator
            // is a dot, so longer elements must be cut to that length while the exponent forms
            // above stay whole.
            Assert.Contains("\n" + Convert.ToString(0.123456789).Remove(8) + " ;", pose.ReceiveMatrixString());
        }
    }
}
