using System;
using System.Collections.Generic;
using System.IO;

using System.Runtime.Serialization;

using Kitware.VTK;
using System.Windows.Forms;

namespace CameraRegistrationSystem_1._0
{       
    /// <summary>
    /// Holds the transform that maps tracking-camera points onto depth-camera points, plus its
    /// printable form for display.
    /// </summary>
    public class Transformation
    {
        List<DataGridCords> _DataGrids;
        MainWindow _mainwindow;
        
        public TransformationMatrix Transmatrix;
        public string TransmatrixString;
        

        //berechnet die Transformation aus den Punkt-Listen direkt
        public void CalculateTransMatrixWithDataGridCords(MainWindow mainwindow, List<DataGridCords> DataGrids)
        {
            _DataGrids = DataGrids;
            _mainwindow = mainwindow;

            //VTK Punkte konstruieren der Transformation
            vtkPoints source = new vtkPoints();
            vtkPoints target = new vtkPoints();
            foreach (DataGridCords DaGr in DataGrids)
            {
                source.InsertNextPoint(DaGr.TrackingKameraCords.tX, DaGr.TrackingKameraCords.tY, DaGr.TrackingKameraCords.tZ);
                // The i-th source and i-th target point must describe the same physical spot, so
                // both lists grow in the same loop and stay index-aligned.
                target.InsertNextPoint(DaGr.KinectKameraCords.tX, DaGr.KinectKameraCords.tY, DaGr.KinectKameraCords.tZ);
            }
           
            //Neuberechnung der Transformation mit neuen Punkten
            Transmatrix = new TransformationMatrix(source, target);
            // The error is computed against the same point pairs used for the fit, so it measures
            // residual fit, not accuracy on unseen points.
            Transmatrix.TransMatrixErrorCalculation(source, target);
            // Refreshed after the error step so the string carries the current error.
            TransmatrixString = Transmatrix.ReceiveTransMatrixStringAndError();
        }

        //Berechnet für einen gegebenen Punkt die transformierte Koordinate
        public Matrix CallculateCordsWithTransMatrix(Coordinates InputCords)
        {
            Matrix CordMatrix = new Matrix();
            CordMatrix.CordstoMatrix(InputCords);                  //kovinetiert input in matrixformat

            Matrix FinalMatrix = new Matrix();
            // Order here is coordinates times transform, the reverse of the order used for an
            // input matrix below; the two methods are not interchangeable.
            vtkMatrix4x4.Multiply4x4(CordMatrix.CordMatrix, this.Transmatrix.TransMatrix, FinalMatrix.CordMatrix);  //führ transformation über multiplikation aus
            FinalMatrix.MatrixtoCords(FinalMatrix.CordMatrix);     //konvertiert matrix in koordinaten
            return(FinalMatrix);            
        }

        //Wendet die Transformationsmatrix auf die übergebene CordMatrix an (Trackingkamera)
        public Matrix CallculateCordsMatrixWithTransMatrix(Matrix InputMatrix)
        {        
            Matrix FinalMatrix = new Matrix();
            // Transform on the left: the result is the transform applied to the input matrix.
            vtkMatrix4x4.Multiply4x4(this.Transmatrix.TransMatrix, InputMatrix.CordMatrix, FinalMatrix.CordMatrix);
            FinalMatrix.MatrixtoCords(FinalMatrix.CordMatrix);
            return (FinalMatrix);           
        }

        // Save the Transformation Matrix to a xml file
        internal void SaveTransMatrixXML()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "XML Files |*.XML";
            dialog.Title = "Save as XML File";
            dialog.InitialDirectory = @"C:\Users\jsmith\documents\visual studio 2012\Projects\CameraRegistrationSystem 1.0\CameraRegistrationSystem 1.0\";
            dialog.ShowDialog();           
            if (dialog.FileName != "")
            {
               DataContractSerializer ser = new DataContractSerializer(typeof(MatrixInElements));
               using (Stream writer = dialog.OpenFile())
               {
                   ser.WriteObject(writer, Transmatrix.TransMatrixElemental);
                   writer.Close();
               }
            }
        }
          
        //Load an Transmatrix xml file and converts it in an vtk object
        internal void LoadTransMatrixXML()
        {

            OpenFileDialog dialog = new OpenFileDialog();
            
            dialog.Filter = "XML Files |*.xml";
            dialog.Title = "Open a Xml File";            
            dialog.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory + @"\XMLs";
            dialog.ShowDialog();
            // Only a chosen file replaces the transform; after a cancelled dialog Transmatrix
            // stays as it was, null for a new Transformation.
            if (dialog.FileName != "")
            {
                Transmatrix = new TransformationMatrix(null, null);
                DataContractSerializer ser = new DataContractSerializer(typeof(MatrixInElements));
                using (Stream reader = dialog.OpenFile())
                {
                    // The stream must hold a MatrixInElements written by the save method; any
                    // other XML makes ReadObject throw.
                    Transmatrix.TransMatrixElemental = (MatrixInElements)ser.ReadObject(reader);
                    reader.Close();
                }
                Transmatrix.TransMatrix = Transmatrix.TransMatrixElemental.ElementsToVTKMatrix4x4();
                TransmatrixString = Transmatrix.ReceiveTransMatrixStringAndError();
            }
        }   
    }
}
