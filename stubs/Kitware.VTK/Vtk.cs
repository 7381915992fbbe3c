// Stand-in for the VTK classes (assembly Kitware.VTK) that src/Save_Import.cs, src/Transformation.cs
// and src/MainWindow.xaml.cs call: no registry serves VTK. Only those members, doing the real
// computation with MathNet.Numerics for the SVD and the inverse.
using System;
using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra;

namespace Kitware.VTK
{
    public class vtkMatrix4x4
    {
        private readonly double[,] elements = new double[4, 4];

        /// <summary> A new matrix is the identity </summary>
        public vtkMatrix4x4()
        {
            for (var i = 0; i < 4; i++)
            {
                elements[i, i] = 1;
            }
        }

        public double GetElement(int row, int column)
        {
            return elements[row, column];
        }

        public void SetElement(int row, int column, double value)
        {
            elements[row, column] = value;
        }

        /// <summary> c = a * b; c may be a or b </summary>
        public static void Multiply4x4(vtkMatrix4x4 a, vtkMatrix4x4 b, vtkMatrix4x4 c)
        {
            c.SetElements(a.ToMatrix() * b.ToMatrix());
        }

        /// <summary> output = inverse of input; output may be input </summary>
        public static void Invert(vtkMatrix4x4 input, vtkMatrix4x4 output)
        {
            output.SetElements(input.ToMatrix().Inverse());
        }

        internal Matrix<double> ToMatrix()
        {
            return Matrix<double>.Build.DenseOfArray(elements);
        }

        internal void SetElements(Matrix<double> matrix)
        {
            for (var row = 0; row < 4; row++)
            {
                for (var column = 0; column < 4; column++)
                {
                    elements[row, column] = matrix[row, column];
                }
            }
        }
    }

    public class vtkPoints
    {
        private readonly List<double[]> points = new List<double[]>();

        public int InsertNextPoint(double x, double y, double z)
        {
            points.Add(new[] { x, y, z });
            return points.Count - 1;
        }

        public int GetNumberOfPoints()
        {
            return points.Count;
        }

        public double[] GetPoint(int id)
        {
            return (double[])points[id].Clone();
        }

        internal Vector<double> GetVector(int id)
        {
            return Vector<double>.Build.DenseOfArray(points[id]);
        }
    }

    public class vtkTransform
    {
        private vtkMatrix4x4 matrix = new vtkMatrix4x4();

        public void SetMatrix(vtkMatrix4x4 matrix)
        {
            this.matrix = matrix;
        }

        /// <summary> Appends each input point, carried by the matrix, to output </summary>
        public void TransformPoints(vtkPoints input, vtkPoints output)
        {
            var m = matrix.ToMatrix();
            for (var i = 0; i < input.GetNumberOfPoints(); i++)
            {
                var p = input.GetPoint(i);
                var result = m * Vector<double>.Build.DenseOfArray(new[] { p[0], p[1], p[2], 1 });
                output.InsertNextPoint(result[0] / result[3], result[1] / result[3], result[2] / result[3]);
            }
        }
    }

    /// <summary> Least-squares rotation and translation that carries source point i onto target point i </summary>
    public class vtkLandmarkTransform
    {
        private vtkPoints source;
        private vtkPoints target;
        private vtkMatrix4x4 matrix = new vtkMatrix4x4();

        public void SetSourceLandmarks(vtkPoints points)
        {
            source = points;
        }

        public void SetTargetLandmarks(vtkPoints points)
        {
            target = points;
        }

        /// <summary> Rigid body (no scaling) is the only mode this stand-in computes </summary>
        public void SetModeToRigidBody()
        {
        }

        public void Update()
        {
            matrix = new vtkMatrix4x4();
            if (source == null || target == null)
            {
                return;
            }
            var count = Math.Min(source.GetNumberOfPoints(), target.GetNumberOfPoints());
            if (count == 0)
            {
                return;
            }

            var sourceCentre = Vector<double>.Build.Dense(3);
            var targetCentre = Vector<double>.Build.Dense(3);
            for (var i = 0; i < count; i++)
            {
                sourceCentre += source.GetVector(i) / count;
                targetCentre += target.GetVector(i) / count;
            }
            var covariance = Matrix<double>.Build.Dense(3, 3);
            for (var i = 0; i < count; i++)
            {
                covariance += (source.GetVector(i) - sourceCentre).OuterProduct(target.GetVector(i) - targetCentre);
            }

            // Kabsch: R = V D U^T, with D turning a reflection into a rotation.
            var svd = covariance.Svd();
            var v = svd.VT.Transpose();
            var ut = svd.U.Transpose();
            var d = Matrix<double>.Build.DenseIdentity(3);
            if ((v * ut).Determinant() < 0)
            {
                d[2, 2] = -1;
            }
            var rotation = v * d * ut;
            var translation = targetCentre - rotation * sourceCentre;

            for (var row = 0; row < 3; row++)
            {
                for (var column = 0; column < 3; column++)
                {
                    matrix.SetElement(row, column, rotation[row, column]);
                }
                matrix.SetElement(row, 3, translation[row]);
            }
        }

        public vtkMatrix4x4 GetMatrix()
        {
            return matrix;
        }
    }
}
