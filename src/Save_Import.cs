using Microsoft.Win32;
using System;
using System.Globalization;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using Kitware.VTK;
using MessageBox = System.Windows.MessageBox;
using Visibility = System.Windows.Visibility;

namespace CameraRegistrationSystem_1._0
{
    [DataContract]
    public class Coordinates
    {
        [DataMember] public string bez;
        [DataMember] public double vis, tX, tY, tZ, q0, qX, qY, qZ, err;

        /// <summary> Constructor for coordinates values </summary>
        public Coordinates(string Bez, double vis, double X, double Y, double Z, double q0, double qX, double qY,
            double qZ, double err)
        {
            this.bez = Bez;
            this.vis = vis;
            this.tX = X;
            this.tY = Y;
            this.tZ = Z;
            this.q0 = q0;
            this.qX = qX;
            this.qY = qY;
            this.qZ = qZ;
            this.err = err;
        }

        /// <summary> Creating string for displaying coordinates</summary>
        public string Output()
        {
            return bez + " ; " + vis + " ; " + tX + " ; " + tY + " ; " + tZ + " ; " + q0 + " ; " + qX + " ; " +
                   qY + " ; " + qZ + " ; " + err;
        }
    }

    [DataContract, KnownType(typeof(Coordinates))]
    public class DataGridCords
    {
        [DataMember] public System.Windows.Point MapPointCords;
        [DataMember] public Coordinates TrackingKameraCords;
        [DataMember] public Coordinates KinectKameraCords;

        /// <summary>
        /// These read-only text properties feed the grid columns. They throw if the matching
        /// Coordinates is null.
        /// </summary>
        public string MapPointCoordinates => MapPointCords.ToString();

        public string KinectKameraCoordinates => KinectKameraCords.Output();

        public string TrackingKameraCoordinates => TrackingKameraCords.Output();
    }

    /// <summary> Container for generated Evaluation Data</summary>
    public class DataEvaluGridCords
    {
        public System.Windows.Point MapPointCords;
        public Coordinates TrackingKameraCords;
        public Coordinates KinectKameraCords;
        public string MapPointCoordinates => MapPointCords.ToString();
        public string TrackingKameraCoordinates => TrackingKameraCords.Output();
        public string KinectKameraCoordinates => KinectKameraCords.Output();
        /// <summary>
        /// These properties give the text forms of the t and e fields for grid display.
        /// </summary>
        public string CordsX => tX.ToString();
        public string CordsY => tY.ToString();
        public string CordsZ => tZ.ToString();
        public Coordinates KinectCalculatedCords;
        public double ErrorDifference;
        public double eX;
        public double eY;
        public double eZ;
        public double tX;
        public double tY;
        public double tZ;
        public string KinectCalculatedCoordinates => KinectCalculatedCords.Output();
        public string CalculatedErrorAverage => ErrorDifference.ToString();
        public string ErrorX => eX.ToString();
        public string ErrorY => eY.ToString();
        public string ErrorZ => eZ.ToString();
    }

    public class DataGridTrackingCords
    {
        [DataMember] public Coordinates TrackingKameraCords;

        public string TrackingKameraCoordinates => TrackingKameraCords.Output();
    }

    /// <summary> Creating Transformation Matrix from two Point sets </summary>
    public class TransformationMatrix
    {
        /// <summary> Container for the Matrix</summary>
        public vtkMatrix4x4 TransMatrix;

        /// <summary> TransMatrix in containe<para/>
        /// It is used for exporting the variables into the XML File</summary>
        public MatrixInElements TransMatrixElemental;

        /// <summary> Error for the TransMatrix calculated in TransMatrixErrorCalculation</summary>
        public double Error;

        /// <summary> Constructor generating the Matrix </summary>
        public TransformationMatrix(vtkPoints sourcepoints, vtkPoints targetpoints)
        {
            // A rigid-body landmark transform allows only rotation and translation, with no
            // scaling. Source point i is paired with target point i, so both sets must be in
            // matching order.
            var transform = new vtkLandmarkTransform();
            transform.SetSourceLandmarks(sourcepoints);
            transform.SetTargetLandmarks(targetpoints);
            transform.SetModeToRigidBody();
            transform.Update();
            // The matrix is read once after Update. The element copy is made straight away, so the
            // serialisable form matches this matrix.
            this.TransMatrix = transform.GetMatrix();
            this.TransMatrixElemental = new MatrixInElements(this.TransMatrix);
        }

        /// <summary>Testing of created Matrix</summary>
        public void TransMatrixErrorCalculation(vtkPoints sourcepoints, vtkPoints targetpoints)
        {
            var transformpoints = new vtkPoints();
            var transformcalculation = new vtkTransform();
            double errorpre;
            double errorreal = 0;
            //Converting VTKMatrix into Transform
            transformcalculation.SetMatrix(TransMatrix);
            //Transform Kinectpoints using VTK Class 
            transformcalculation.TransformPoints(sourcepoints, transformpoints);
            // The loop walks the target set and reads the transformed point at the same index. The
            // source and target sets must therefore have the same order and at least as many
            // points as the targets.
            for (var i = 0; i < targetpoints.GetNumberOfPoints(); i++)
            {
                //Extract Kinectpoint from Vector
                double[] pointkinect = targetpoints.GetPoint(i);
                //Extract TransformPoint from Vector
                double[] pointcalcpoint = transformpoints.GetPoint(i);
                //Calculating Euclidian(?) Distance for both points
                errorpre = Math.Pow(Math.Abs(pointkinect[0] - pointcalcpoint[0]), 2.0)
                           + Math.Pow(Math.Abs(pointkinect[1] - pointcalcpoint[1]), 2.0)
                           + Math.Pow(Math.Abs(pointkinect[2] - pointcalcpoint[2]), 2.0);
                //Add Calculated Distance into the TransFormError
                errorreal += Math.Sqrt(errorpre);
            }
            // Mean Euclidean distance between each target point and its transformed source point,
            // in the same units as the points. For example, per-point distances of 1 and 3 give an
            // Error of 2. With zero target points this divides by zero, and the double result
            // becomes NaN.
            this.Error = errorreal / targetpoints.GetNumberOfPoints();
        }

        /// <summary> Output TransMatrix and Error with string </summary>
        public string ReceiveTransMatrixStringAndError()
        {
            var output = "";
            for (var matrixrow = 0; matrixrow < 4; matrixrow++)
            {
                for (var matrixcolum = 0; matrixcolum < 4; matrixcolum++)
                {
                    // Each element is cut to its first 8 characters for display, so long values
                    // lose digits. A value with an exponent such as "E-05" is shown whole.
                    var matrixelement = Convert.ToString(TransMatrix.GetElement(matrixrow, matrixcolum));
                    if (matrixelement.Length > 8 && !matrixelement.Contains("E"))
                    {
                        matrixelement = matrixelement.Remove(8);
                    }
                    output = output + matrixelement + " ; ";
                }
                output += "\r\n";
            }
            return output + "Error: " + Convert.ToString(this.Error);
        }
    }

    /// <summary> Class for variable of different Camerasystems or Camera Perspectives</summary>
    public class Matrix
    {
        /// <summary> Container for the Matrix</summary>
        public vtkMatrix4x4 CordMatrix = new vtkMatrix4x4();

        /// <summary> Coordinates in container</summary>
        public Coordinates Cords;

        /// <summary> TranMatrix in container<para/>
        /// It is used for exporting the variables into the XML File
        /// </summary>
        public MatrixInElements ElementMatrix;

        /// <summary> Constructor for the class. Creating basic Container to store Coordinates or a Matrix</summary>
        public Matrix()
        {
            CordMatrix = new vtkMatrix4x4();
            Cords = new Coordinates(null, 0, 0, 0, 0, 0, 0, 0, 0, 0);
            ElementMatrix = new MatrixInElements(CordMatrix);
        }

        /// <summary> Converting Coordinates into a Matrix</summary>
        public void CordstoMatrix(Coordinates InCords)
        {
            CordMatrix = new vtkMatrix4x4();
            //Rotation Matrix calculation
            CordMatrix.SetElement(0, 0, 1 - 2 * (InCords.qY * InCords.qY + InCords.qZ * InCords.qZ));
            CordMatrix.SetElement(0, 1, 2 * (InCords.qX * InCords.qY - InCords.q0 * InCords.qZ));
            CordMatrix.SetElement(0, 2, 2 * (InCords.q0 * InCords.qY + InCords.qX * InCords.qZ));

            CordMatrix.SetElement(1, 0, 2 * (InCords.q0 * InCords.qZ + InCords.qX * InCords.qY));
            CordMatrix.SetElement(1, 1, 1 - 2 * (InCords.qX * InCords.qX + InCords.qZ * InCords.qZ));
            CordMatrix.SetElement(1, 2, 2 * (InCords.qY * InCords.qZ - InCords.q0 * InCords.qX));

            CordMatrix.SetElement(2, 0, 2 * (InCords.qX * InCords.qZ - InCords.q0 * InCords.qY));
            CordMatrix.SetElement(2, 1, 2 * (InCords.q0 * InCords.qX + InCords.qY * InCords.qZ));
            CordMatrix.SetElement(2, 2, 1 - 2 * (InCords.qX * InCords.qX + InCords.qY * InCords.qY));

            //Translation Matrix calculation
            CordMatrix.SetElement(0, 3, InCords.tX);
            CordMatrix.SetElement(1, 3, InCords.tY);
            CordMatrix.SetElement(2, 3, InCords.tZ);
            CordMatrix.SetElement(3, 3, 1);
            ElementMatrix = new MatrixInElements(CordMatrix);
            // The result is tagged with name "TFC" and vis 2. MatrixtoCords then refills it from
            // the matrix just built.
            Cords = new Coordinates("TFC", 2, 0, 0, 0, 0, 0, 0, 0, 0);
            if (Cords.bez != null)
            {
                MatrixtoCords(CordMatrix);
            }
        }

        /// <summary> Converting Matrix into a Coordinates</summary>
        public void MatrixtoCords(vtkMatrix4x4 InCordMatrix)
        {
            // The same tag is used as in CordstoMatrix. The err field stays at 0.
            Cords = new Coordinates("TFC", 2, 0, 0, 0, 0, 0, 0, 0, 0);
            //Converting transformationvector from matrix into Cords struct
            Cords.tX = InCordMatrix.GetElement(0, 3);
            Cords.tY = InCordMatrix.GetElement(1, 3);
            Cords.tZ = InCordMatrix.GetElement(2, 3);

            //Converting rotationvector to quaternion
            var trace = InCordMatrix.GetElement(0, 0) + InCordMatrix.GetElement(1, 1) +
                              InCordMatrix.GetElement(2, 2);
            //Implementing calculation method
            if (trace > 0)
            {
                // scale = 0.5 / sqrt(trace + 1), so q0 = 0.25 / scale = 0.5 * sqrt(trace +
                // 1). For the identity matrix the trace is 3, so q0 = 1 and qX, qY and qZ are 0.
                var scale = 0.5 / Math.Sqrt(trace + 1);
                Cords.q0 = 0.25 / scale;
                Cords.qX = (InCordMatrix.GetElement(2, 1) - InCordMatrix.GetElement(1, 2)) * scale;
                Cords.qY = (InCordMatrix.GetElement(0, 2) - InCordMatrix.GetElement(2, 0)) * scale;
                Cords.qZ = (InCordMatrix.GetElement(1, 0) - InCordMatrix.GetElement(0, 1)) * scale;
            }
            else if (InCordMatrix.GetElement(0, 0) > InCordMatrix.GetElement(1, 1) &&
                     InCordMatrix.GetElement(0, 0) > InCordMatrix.GetElement(2, 2))
            {
                // This branch runs when m00 is the largest diagonal element, so the radicand is
                // positive. scale equals 4 * qX, which is why qX = 0.25 * scale.
                var scale = 2.0 * Math.Sqrt(1.0 + InCordMatrix.GetElement(0, 0) - InCordMatrix.GetElement(1, 1) -
                                            InCordMatrix.GetElement(2, 2));
                Cords.q0 = (InCordMatrix.GetElement(2, 1) - InCordMatrix.GetElement(1, 2)) / scale;
                Cords.qX = 0.25 * scale;
                Cords.qY = (InCordMatrix.GetElement(0, 1) + InCordMatrix.GetElement(1, 0)) / scale;
                Cords.qZ = (InCordMatrix.GetElement(0, 2) + InCordMatrix.GetElement(2, 0)) / scale;
            }
            else if (InCordMatrix.GetElement(1, 1) > InCordMatrix.GetElement(2, 2))
            {
                // This branch runs when m11 is the largest diagonal element. scale equals 4 *
                // qY.
                var scale = 2.0 * Math.Sqrt(1.0 + InCordMatrix.GetElement(1, 1) - InCordMatrix.GetElement(0, 0) -
                                            InCordMatrix.GetElement(2, 2));
                Cords.q0 = (InCordMatrix.GetElement(0, 2) - InCordMatrix.GetElement(2, 0)) / scale;
                Cords.qX = (InCordMatrix.GetElement(0, 1) + InCordMatrix.GetElement(1, 0)) / scale;
                Cords.qY = 0.25 * scale;
                Cords.qZ = (InCordMatrix.GetElement(1, 2) + InCordMatrix.GetElement(2, 1)) / scale;
            }
            else
            {
                // This branch runs when m22 is the largest diagonal element. scale equals 4 *
                // qZ.
                var scale = 2.0 * Math.Sqrt(1.0 + InCordMatrix.GetElement(2, 2) - InCordMatrix.GetElement(0, 0) -
                                            InCordMatrix.GetElement(1, 1));
                Cords.q0 = (InCordMatrix.GetElement(1, 0) - InCordMatrix.GetElement(0, 1)) / scale;
                Cords.qX = (InCordMatrix.GetElement(0, 2) + InCordMatrix.GetElement(2, 0)) / scale;
                Cords.qY = (InCordMatrix.GetElement(1, 2) + InCordMatrix.GetElement(2, 1)) / scale;
                Cords.qZ = 0.25 * scale;
            }
            //Keeping the Matrix itself, not a copy
            CordMatrix = InCordMatrix;
        }

        /// <summary> Output string of CordMatrix</summary>
        public string ReceiveMatrixString()
        {
            var output = "";
            for (var matrixrow = 0; matrixrow < 4; matrixrow++)
            {
                for (var matrixcolum = 0; matrixcolum < 4; matrixcolum++)
                {
                    var matrixelement = Convert.ToString(CordMatrix.GetElement(matrixrow, matrixcolum));
                    // As in ReceiveTransMatrixStringAndError, a value with an exponent is shown whole.
                    if (matrixelement.Length > 8 && !matrixelement.Contains("E"))
                    {
                        matrixelement = matrixelement.Remove(8);
                    }
                    output = output + matrixelement + " ; ";
                }
                output += "\r\n";
            }
            return output;
        }
    }

    /// <summary> Connection between the VTK Matrix and the Matrix that can be arranged in strings</summary>
    [DataContract]
    public class MatrixInElements
    {
        /// <summary>
        /// These are plain doubles, so the matrix can go through the DataContract serialiser. The
        /// names are mRowColumn.
        /// </summary>
        [DataMember] public double m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

        /// <summary> Initialize MatrixElements<para/>
        /// Because of the serialization the variables of the VTK Matrix have to be converted<para/>
        /// into a double containing Matrix
        /// </summary>
        public MatrixInElements(vtkMatrix4x4 InputVTKMatrix)
        {
            this.m00 = InputVTKMatrix.GetElement(0, 0);
            this.m01 = InputVTKMatrix.GetElement(0, 1);
            this.m02 = InputVTKMatrix.GetElement(0, 2);
            this.m03 = InputVTKMatrix.GetElement(0, 3);
            this.m10 = InputVTKMatrix.GetElement(1, 0);
            this.m11 = InputVTKMatrix.GetElement(1, 1);
            this.m12 = InputVTKMatrix.GetElement(1, 2);
            this.m13 = InputVTKMatrix.GetElement(1, 3);
            this.m20 = InputVTKMatrix.GetElement(2, 0);
            this.m21 = InputVTKMatrix.GetElement(2, 1);
            this.m22 = InputVTKMatrix.GetElement(2, 2);
            this.m23 = InputVTKMatrix.GetElement(2, 3);
            this.m30 = InputVTKMatrix.GetElement(3, 0);
            this.m31 = InputVTKMatrix.GetElement(3, 1);
            this.m32 = InputVTKMatrix.GetElement(3, 2);
            this.m33 = InputVTKMatrix.GetElement(3, 3);
        }

        /// <summary> Convert the double containing Matrix<para/>
        /// into a VTK Matrix for Rendering
        /// </summary>
        public vtkMatrix4x4 ElementsToVTKMatrix4x4()
        {
            var target = new vtkMatrix4x4();
            target.SetElement(0, 0, this.m00);
            target.SetElement(0, 1, this.m01);
            target.SetElement(0, 2, this.m02);
            target.SetElement(0, 3, this.m03);
            target.SetElement(1, 0, this.m10);
            target.SetElement(1, 1, this.m11);
            target.SetElement(1, 2, this.m12);
            target.SetElement(1, 3, this.m13);
            target.SetElement(2, 0, this.m20);
            target.SetElement(2, 1, this.m21);
            target.SetElement(2, 2, this.m22);
            target.SetElement(2, 3, this.m23);
            target.SetElement(3, 0, this.m30);
            target.SetElement(3, 1, this.m31);
            target.SetElement(3, 2, this.m32);
            target.SetElement(3, 3, this.m33);
            return target;
        }
    }

    internal class PointDetection
    {
        private readonly int _minlength;
        private readonly double _cutoff;
        private readonly int _sleeptimer;
        private readonly bool _onetime;

        private Coordinates lastdetectioncords;
        private Coordinates enddetectioncords;
        private Coordinates nextdetectioncords;

        private bool isrunning;
        private bool iswaiting;
        private bool isstop;
        private bool hasenddetpointfound;

        private int numberfound;

        private double distance;
        private double error;
        private double sigmaerror;
        private double S;
        private double K;
        private string outputendcords;
        private string testbox;

        /// <summary>
        /// This is 1/sqrt(3). It spreads the reported 3D error evenly over the three axes. For
        /// example, err = 1.732 gives about 1.0 per axis.
        /// </summary>
        private readonly double sqrt13 = 0.57735026919;
        private readonly double[] cordpoints = new double[3];
        private readonly double[] cordsigmas = new double[3];
        private readonly double[] distcords = new double[3];

        public PointDetection(int minlength, double cutoff, int sleeptimer, bool onetime)
        {
            _minlength = minlength;
            _cutoff = cutoff;
            _sleeptimer = sleeptimer;
            _onetime = onetime;
        }

        /// <summary> Kalman filter </summary>
        public bool Kalman()
        {
            distcords[0] = lastdetectioncords.tX - cordpoints[0];
            distcords[1] = lastdetectioncords.tY - cordpoints[1];
            distcords[2] = lastdetectioncords.tZ - cordpoints[2];

            // This is the squared distance, compared with _cutoff as it stands. With cutoff 1.5, a
            // jump of about 1.22 or more in position counts as a break in the steady point.
            distance = distcords[0] * distcords[0] + distcords[1] * distcords[1] + distcords[2] * distcords[2];
            if (distance < _cutoff)
            {
                // This is a one-dimensional Kalman update for each axis. S is the prior variance
                // plus the measurement noise, and K is the gain in the range 0 to 1. Each accepted
                // sample pulls the estimate toward the measurement and shrinks the variance. For
                // example, sigma 0.005 and error 0.005 give K = 0.5, so the new sigma is 0.0025.
                S = cordsigmas[0] + error;
                K = cordsigmas[0] / S;
                // distcords is the measurement minus the estimate, so adding K times it moves the
                // estimate toward the new sample.
                cordpoints[0] = cordpoints[0] + K * distcords[0];
                cordsigmas[0] = (1 - K) * cordsigmas[0];

                S = cordsigmas[1] + error;
                K = cordsigmas[1] / S;
                cordpoints[1] = cordpoints[1] + K * distcords[1];
                cordsigmas[1] = (1 - K) * cordsigmas[1];

                S = cordsigmas[2] + error;
                K = cordsigmas[2] / S;
                cordpoints[2] = cordpoints[2] + K * distcords[2];
                cordsigmas[2] = (1 - K) * cordsigmas[2];
                return true;
            }
            return false;
        }

        /// <summary> Set start four every cycle </summary>
        public void Backset()
        {
            //The program had crashes once and might again, that is why the try catch
            try
            {
                iswaiting = true;
                numberfound = 0;
                cordpoints[0] = nextdetectioncords.tX;
                cordpoints[1] = nextdetectioncords.tY;
                cordpoints[2] = nextdetectioncords.tZ;

                // This seeds each axis variance with the per-axis share of the reported error. A
                // zero error would make S zero on the first update and give K = 0/0, so 0.005 is
                // used instead.
                error = nextdetectioncords.err * sqrt13;
                if (error == 0)
                {
                    error = 0.005;
                }
                cordsigmas[0] = error;
                cordsigmas[1] = error;
                cordsigmas[2] = error;
            }
            catch
            {
                // If no coordinates have arrived yet, nextdetectioncords is null and the reads
                // above throw. The catch only waits, and the next cycle tries again.
                Thread.Sleep(_sleeptimer);
            }
        }

        /// <summary> Process Endpoint detection </summary>
        public void ProcessBuffer()
        {
            testbox += " 1 ";
            enddetectioncords = new Coordinates("Searching", 0, 0, 0, 0, 0, 0, 0, 0, 0);
            hasenddetpointfound = false;
            isrunning = true;
            isstop = false;
            iswaiting = true;
            //Thread.Sleep is just to make sure the starting Cords are calculated in time,
            //as they are to small
            Thread.Sleep(_sleeptimer * 3);
            Backset();

            while (!isstop)
            {
                // This compares references, not values. Each parsed message creates a new
                // Coordinates object, so any new message counts as a change, even if its values
                // are the same.
                lastdetectioncords = nextdetectioncords;
                Thread.Sleep(_sleeptimer);
                testbox += " 2 ";
                if (nextdetectioncords != lastdetectioncords)
                {
                    testbox += " 3 ";
                    error = nextdetectioncords.err * sqrt13;
                    //if Nextdetectioncords doesn't already impove error check
                    if (error == 0)
                    {
                        error = 0.005;
                    }
                    // This is the waiting phase. It collects _minlength consecutive samples inside
                    // the cutoff before end detection starts. Any outlier resets the count through
                    // Backset.
                    if (iswaiting)
                    {
                        Thread.Sleep(_sleeptimer);
                        //if Nextdetectioncords is to close to Lastdetectioncords restart 
                        //loop by using backset values
                        if (Kalman())
                        {
                            numberfound ++;
                            testbox += " 4.1 ";
                        }
                        else
                        {
                            Backset();
                            testbox += " 4.2 ";
                        }
                        //Check if the minimum of detected points to begin the Endpoint Detection has been reached
                        if (numberfound >= _minlength)
                        {
                            iswaiting = false;
                            testbox += " 4.3 ";
                        }
                    }
                    else
                    {
                        //End Detection
                        if (Kalman())
                        {
                            numberfound ++;
                            //Check wether the error is small enough for the Endpoint to be accepted
                            if (cordsigmas[0]*cordsigmas[0] + cordsigmas[1]*cordsigmas[1] + cordsigmas[2]*cordsigmas[2]
                                < _cutoff)
                            {
                                EndDetPointFound();
                                Backset();
                                testbox += " 5 ";
                                if (_onetime)
                                {
                                    isstop = true;
                                }
                            }
                        }
                        //in case the next point is to far off from the last point start again with backset
                        else
                        {
                            // A jump outside the cutoff also reports the current estimate as an
                            // endpoint before restarting. The result is the last steady position
                            // before the movement.
                            EndDetPointFound();
                            Backset();
                            testbox += " 6 ";
                            if (_onetime)
                            {
                                isstop = true;
                            }
                        }
                    }
                }
                else
                {
                    testbox += " sleep ";
                    Thread.Sleep(_sleeptimer);
                    Backset();
                }
            }
            isrunning = false;
            testbox += " end ";
        }

        /// <summary> Collect Endpoint data and write them in a string for the Textbox </summary>
        public void EndDetPointFound()
        {
            // The reported error is the mean of the three remaining axis variances. The
            // orientation is taken unfiltered from the newest sample.
            sigmaerror = (cordsigmas[0] + cordsigmas[1] + cordsigmas[2]) / 3;
            enddetectioncords = new Coordinates("EDC", 3, cordpoints[0], cordpoints[1], cordpoints[2],
                nextdetectioncords.q0, nextdetectioncords.qX, nextdetectioncords.qY, nextdetectioncords.qZ, sigmaerror);
            outputendcords = enddetectioncords.bez + " ; " + enddetectioncords.vis + " ; "
                             + enddetectioncords.tX + " ; " + enddetectioncords.tY + " ; " + enddetectioncords.tZ
                             + " ; " + enddetectioncords.err;
            hasenddetpointfound = true;
        }

        /// <summary> Send Cords from TrackingControl to PointDetection </summary>
        public void SendNewCoordinates(Coordinates sendcords)
        {
            nextdetectioncords = sendcords;
        }

        /// <summary> Send NumberFound to TrackingControl </summary>
        public int ReceiveNumberfound()
        {
            return numberfound;
        }

        /// <summary> Send EndPoint Coordinates to TrackingControl </summary>
        public Coordinates ReceiveEndPointCoordinates()
        {
            return enddetectioncords;
        }

        /// <summary> Send wether PointDetection has ended to TrackingControl </summary>
        public bool ReceiveEndPointStatus()
        {
            return isstop;
        }
    }

    internal class TrackingControl
    {
        private Socket ReceiveSocket;
        private Socket ServerSocket;
        private Socket SendSocket;
        private Coordinates TCCords;
        private Matrix TCCordsMatrix;
        private Thread TCFilterThread;
        private Thread SocketServerThread;
        private Thread SocketSenderThread;
        private Matrix SendMatrix;
        private MainWindow _mainwindow;
        public bool _transactive;
        public bool _centeractive;

        public void ConnectSocket(string IPv4, int Port, MainWindow Mainwindow)
        {
            _mainwindow = Mainwindow;
            ReceiveSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            var ipaddress = System.Net.IPAddress.Parse(IPv4);
            var ipendpoint = new System.Net.IPEndPoint(ipaddress, Port);
            try
            {
                ReceiveSocket.Connect(ipendpoint);
            }
            catch
            {
                _mainwindow.TextBlock_LiveTracking.Text = "Connection failed";
            }
        }

        public void SendSocketConnecting()
        {
            SendSocket = null;
            while (true)
            {
                try
                {
                    //start sendsocket in seperate thread for async sending over 54321
                    var AcceptedSocket = ServerSocket.Accept();
                    // A new client replaces the previous one, whose sender thread and socket end.
                    if (SocketSenderThread != null)
                    {
                        SocketSenderThread.Abort();
                    }
                    if (SendSocket != null)
                    {
                        SendSocket.Close();
                    }
                    SendSocket = AcceptedSocket;
                    SocketSenderThread = new Thread(ServerSend);
                    SocketSenderThread.Start();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

                Thread.Sleep(50); //wait for restart
            }
        }

        public void ServerSend()
        {
            try
            {
                var enc = new System.Text.ASCIIEncoding();
                while (true)
                {
                    // Nothing is sent before a transformation has given SendMatrix.
                    if (SendSocket != null && SendMatrix != null)
                    {
                        // The wire format is "%" followed by the 16 elements row by row, separated
                        // by ";" and ending with "$". The translation column is divided by 1000.
                        // For example, 250 becomes 0.25, which fits a millimetre-to-metre
                        // conversion. Numbers use the current culture format.
                        var sendstring = "%" + SendMatrix.CordMatrix.GetElement(0, 0) + ";"
                                         + SendMatrix.CordMatrix.GetElement(0, 1) + ";"
                                         + SendMatrix.CordMatrix.GetElement(0, 2) + ";"
                                         + SendMatrix.CordMatrix.GetElement(0, 3) / 1000 + ";"
                                         + SendMatrix.CordMatrix.GetElement(1, 0) + ";"
                                         + SendMatrix.CordMatrix.GetElement(1, 1) + ";"
                                         + SendMatrix.CordMatrix.GetElement(1, 2) + ";"
                                         + SendMatrix.CordMatrix.GetElement(1, 3) / 1000 + ";"
                                         + SendMatrix.CordMatrix.GetElement(2, 0) + ";"
                                         + SendMatrix.CordMatrix.GetElement(2, 1) + ";"
                                         + SendMatrix.CordMatrix.GetElement(2, 2) + ";"
                                         + SendMatrix.CordMatrix.GetElement(2, 3) / 1000 + ";"
                                         + SendMatrix.CordMatrix.GetElement(3, 0) + ";"
                                         + SendMatrix.CordMatrix.GetElement(3, 1) + ";"
                                         + SendMatrix.CordMatrix.GetElement(3, 2) + ";"
                                         + SendMatrix.CordMatrix.GetElement(3, 3) + "$";


                        var sendMessage = enc.GetBytes(sendstring);
                        SendSocket.Send(sendMessage, sendMessage.Length, SocketFlags.None);

                        Console.WriteLine(sendstring);
                    }
                    // The pose is resent about every 50 ms, whether or not it has changed.
                    Thread.Sleep(50);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public void TCCordRecive()
        {
            try
            {
                while (true)
                {
                    //move from SocketReceiving data to a separate buffer
                    var receiveMessage = new byte[4096];
                    string message;
                    var receiveBytes = ReceiveSocket.Receive(receiveMessage, receiveMessage.Length,
                        SocketFlags.None); //receive from kinecttab

                    // Zero bytes: the tracking system closed the connection, which also ends the
                    // loop in SocketSendReceive.
                    if (receiveBytes == 0)
                    {
                        ReceiveSocket.Shutdown(SocketShutdown.Both);
                        ReceiveSocket.Close();
                        break;
                    }

                    message = System.Text.Encoding.ASCII.GetString(receiveMessage, 0, receiveBytes);

                    // This field is written by this thread and read by the loop in
                    // SocketSendReceive without a lock, and the reader only ever sees a whole
                    // reference. A message that does not parse leaves the last pose in place.
                    var ParsedCords = StringSplitter(message);
                    if (ParsedCords != null)
                    {
                        TCCords = ParsedCords;
                    }
                    Thread.Sleep(50); //wait for queue from the kinecttab
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        internal void SocketSendReceive(object obj)
        {
            if (ReceiveSocket.Connected)
            {
                if (TCFilterThread != null)
                {
                    // Only one filter thread runs at a time. A restart aborts the previous one
                    // before creating a new filter.
                    TCFilterThread.Abort();
                }

                // Minimum run of 15 samples, squared-distance cutoff of 1.5, a 100 ms period, and
                // continuous detection.
                var TCFilterClass = new PointDetection(15, 1.5, 100, false);
                TCFilterThread = new Thread(TCFilterClass.ProcessBuffer);
                TCFilterThread.Start();
                Coordinates TCDetEndCords = null;
                Matrix MatrixTransCords = null;
                Matrix CenterMatrixCords = null;
                Matrix CenterMatrixTransCords = null;
                SocketServerThread = new Thread(SendSocketConnecting);
                ServerSocket = null;
                SendSocket = null;

                try
                {
                    ServerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    ServerSocket.NoDelay = true;
                    // The server listens on every interface on port 54321. Each accepted client
                    // replaces SendSocket.
                    ServerSocket.Bind(new System.Net.IPEndPoint(System.Net.IPAddress.Any, 54321));
                    ServerSocket.Listen(54321);
                    //thread to receive asynch not to block
                    SocketServerThread.Start();
                }
                catch (SocketException e)
                {
                    Console.WriteLine(e.ErrorCode + ": " + e.Message);
                }

                var TCCordsReceiveThread = new Thread(TCCordRecive);
                TCCordsReceiveThread.Start();
                // This gives the receive thread time to parse a first message.
                Thread.Sleep(300);


                while (ReceiveSocket.Connected)
                {
                    // Until a first message has been parsed, TCCords is null and there is nothing
                    // to pass on.
                    if (TCCords == null)
                    {
                        Thread.Sleep(50);
                        continue;
                    }
                    TCFilterClass.SendNewCoordinates(TCCords);
                    var TCFilterEndCoordinates = TCFilterClass.ReceiveEndPointCoordinates();
                    var TCFilterNumberfound = TCFilterClass.ReceiveNumberfound();

                    if (_transactive)
                    {
                        TCCordsMatrix = new Matrix();
                        TCCordsMatrix.CordstoMatrix(TCCords);
                        MatrixTransCords =
                            _mainwindow.BasicTransFormation.CallculateCordsMatrixWithTransMatrix(TCCordsMatrix);
                        if (!_centeractive)
                        {
                            SendMatrix = MatrixTransCords;
                        }
                    }
                    // With centring on, the tracked pose is first moved by the centre transform
                    // and then by the basic transform. The result replaces the plain transformed
                    // pose as the one sent.
                    if (_centeractive && _transactive)
                    {
                        CenterMatrixCords = _mainwindow.CenterTransFormation.CallculateCordsWithTransMatrix(TCCords);
                        CenterMatrixTransCords =
                            _mainwindow.BasicTransFormation.CallculateCordsMatrixWithTransMatrix(CenterMatrixCords);
                        SendMatrix = CenterMatrixTransCords;
                    }
                    else if (!_transactive && _centeractive)
                    {
                        CenterMatrixCords = _mainwindow.CenterTransFormation.CallculateCordsWithTransMatrix(TCCords);
                    }
                    SendtoGUI(TCCords, TCFilterEndCoordinates, TCFilterNumberfound, TCDetEndCords, MatrixTransCords,
                        CenterMatrixCords, CenterMatrixTransCords);
                }
            }
        }

        private void SendtoGUI(Coordinates TCCordsSend, Coordinates TCDetEndCordsSend, int TCFilterNumberfoundSend,
            Coordinates TransCordsSend, Matrix MatrixTransCordsSend, Matrix CenterMatrixCordsSend,
            Matrix CenterMatrixTransCordsSend)
        {
            MethodInvoker del = delegate
            {
                _mainwindow.TextBlock_LiveTracking.Text = TCCordsSend.Output();
                _mainwindow.TextBlock_FilteredTracking.Text = TCDetEndCordsSend.Output();
                _mainwindow.ProgressBar_TrackingFilter.Value = TCFilterNumberfoundSend;
                _mainwindow.TCEndDetCords = TCDetEndCordsSend;
                if (MatrixTransCordsSend != null)
                {
                    _mainwindow.TextBlock_TransTrackCalc.Text = MatrixTransCordsSend.ReceiveMatrixString();
                }
                if (CenterMatrixCordsSend != null)
                {
                    _mainwindow.TextBlock_CentralizedCords.Text = CenterMatrixCordsSend.ReceiveMatrixString();
                }
                if (CenterMatrixTransCordsSend != null)
                {
                    _mainwindow.TextBlock_CentralizedTransCords.Text =
                        CenterMatrixTransCordsSend.ReceiveMatrixString();

                }
              
            };
            // Invoke blocks until the UI thread has applied the update. This keeps the loop paced
            // by the dispatcher.
            _mainwindow.Dispatcher.Invoke(del);
        }

        public void Tracking_Stop(MainWindow MainWindow)
        {
            if (SocketServerThread != null)
            {
                SocketServerThread.Abort();
            }   
            if (TCFilterThread != null)
            {
                TCFilterThread.Abort();
            }

            if (SocketSenderThread != null)
            {
                SocketSenderThread.Abort();
            }
            
            if (ServerSocket != null)
            {
                ServerSocket.Close();
            }
            
            if (SendSocket != null)
            {
                SendSocket.Close();
            }

            if (ReceiveSocket != null)
            {
                ReceiveSocket.Close();
            }
        }

        /// <summary> String-Splitter to convert the received message into Coordinates</summary>
        public Coordinates StringSplitter(string _Socketstring)
        {
            // The expected format is "name;v1;...;v8;v9\n": ten fields, with the first nine ending
            // in ";" and the last ending in a newline. A missing delimiter makes IndexOf return
            // -1, Substring throws, and null is returned instead.
            var stringsplit = new string[10];
            var doublesplit = new double[10];
            try
            {
                for (var i = 0; i <= 9; i++) //init limit
                {
                    if (i <= 8) //we receive 8 values and an end-message so split after 8th
                    {
                        stringsplit[i] = _Socketstring.Substring(0, _Socketstring.IndexOf(";"));
                    }
                    if (i == 9)
                    {
                        stringsplit[i] = _Socketstring.Substring(0, _Socketstring.IndexOf("\n"));
                    }
                    //parse our string "ARRAY" to a double "ARRAY"
                    if (i > 0)
                    {
                        // Field 0 is the name and is kept as text. The other fields are parsed
                        // with a culture that uses "." as the decimal separator, so the parsing
                        // does not depend on the machine's locale.
                        doublesplit[i] = Convert.ToDouble(stringsplit[i], new CultureInfo("en-GB"));
                    }
                    if (i < 9)
                    {
                        // This drops the field just read together with its ";" delimiter, so the
                        // next pass starts at the next field.
                        _Socketstring = _Socketstring.Remove(0, _Socketstring.IndexOf(";") + 1);
                    }
                }
                return new Coordinates(stringsplit[0], doublesplit[1], doublesplit[2], doublesplit[3],
                    doublesplit[4], doublesplit[5], doublesplit[6], doublesplit[7], doublesplit[8], doublesplit[9]);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }
    }
}
