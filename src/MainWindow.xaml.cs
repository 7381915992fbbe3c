using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Kinect;
using System.IO;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading;
using Kitware.VTK;
using System.Windows.Media.Media3D;

namespace CameraRegistrationSystem_1._0
{
    public partial class MainWindow : Window
    {
        KinectControl KinectCam = new KinectControl();
        TrackingControl TrackingCam = new TrackingControl();

        //Overall XMl DataGrids

        public List<DataGridCords> ListDataGrid1Cords = new List<DataGridCords>();
        public List<DataGridTrackingCords> ListDataGrid2CornerCords = new List<DataGridTrackingCords>();
        public List<DataEvaluGridCords> ListDataGrid3Evalu = new List<DataEvaluGridCords>();


        //Affintrafo variables

        public Transformation BasicTransFormation;
        public Transformation CenterTransFormation; 

        public Coordinates TCEndDetCords;
        public Matrix CenterCordsMatrix;
        public Matrix TrackCordsMatrix;

        //Thread for live Tracking Frame arrival

        Thread TrackingThread;

        //Constructor 

        public MainWindow()
        {
            InitializeComponent();

        }
        //Ende des Programms
        /// <summary>
        /// Beenden der KinectCam und des TrackingSystems
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow1_Closed(object sender, EventArgs e)
        {
            KinectCam.Kinect_Stop(this);
            // TrackingThread is only assigned in Loaded.
            TrackingThread.Abort();
            TrackingCam.Tracking_Stop(this);
        }

        //Starten der Programm
        /// <summary>
        /// Starten der KinectCam und Verbinden mit dem Tracking System
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow1_Loaded(object sender, RoutedEventArgs e)
        {
            //Aktivieren des KinectSensors
            KinectCam.Kinect_Start(this);


            //DataGrids für Mappingpunktkoordinaten
            DataGrid1PointCoordinates.ItemsSource = ListDataGrid1Cords;

            //DataGrid für Mittelpunktskoordinaten
            DataGrid2CornerCoordinates.ItemsSource = ListDataGrid2CornerCords;

            //DataGrid für Evaluierung
            DataGrid3EvaluGrid.ItemsSource = ListDataGrid3Evalu;

            // Starten des TrackingSystems

            TrackingCam.ConnectSocket(System.Configuration.ConfigurationManager.AppSettings["TrackingSystemAddress"], 12345, this);

            // The socket is connected first, then the receive loop runs on its own thread.
            TrackingThread = new Thread(TrackingCam.SocketSendReceive);
            TrackingThread.Start();

        }

        #region Farbstrom-Kameraauswahl
        /// <summary>
        /// Aktiviert Tiefenstrom
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void ComboBoxItem1_Selected(object sender, RoutedEventArgs e)
        {
            KinectCam.DepthStreamActivated();
        }

        /// <summary>
        /// Aktiviert Farbstrom
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void ComboBoxItem3_Selected(object sender, RoutedEventArgs e)
        {
            KinectCam.ColorStreamActivated();
        }

        /// <summary>
        /// Aktiviert IR-Strom
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void ComboBoxItem2_Selected(object sender, RoutedEventArgs e)
        {
            KinectCam.InfraredStreamActivated();
        }
        #endregion

        /// <summary>
        /// Eventhandler für eine Mausklick im Kinect Canvas
        ///  -> Zeichnen eines Kreuzes
        ///  -> Hinzufügen eines neuen DataGridCords-Objekts
        ///  -> Starten des Kinect-ToThreads
        ///  -> Refresh der DataGrid1 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Image1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            
            

            Point clickpoint = e.GetPosition(Image1);
            KinectCam.DrawCrossPoint(clickpoint,false,this);
            DataGridCords p = new DataGridCords();
            p.MapPointCords = clickpoint;
            ListDataGrid1Cords.Add(p);
            
            //Berechnung der Kinectkoordinaten

            // The row number is taken now, not when the thread runs.
            int rowIndex = ListDataGrid1Cords.Count;
            ThreadStart ThreadKinectCordsTrans = new ThreadStart(() =>KinectCam.PointToSkelTrans(clickpoint,rowIndex));
            Thread T_ThreadKinectCordsTrans = new Thread(ThreadKinectCordsTrans);
            T_ThreadKinectCordsTrans.Start();
            
            
            DataGrid1PointCoordinates.Items.Refresh();
            


        }


        /// <summary>
        /// EventHandler für Änderungen in der DataGrid1
        ///  -> Anzeige der Kinectkoordinaten in StatusBar
        ///  -> Zeichnen eines Kreuzes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void DataGrid1PointCoordinates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // First every cross is drawn unselected, then the selected one is drawn with the
            // highlight flag.
            foreach (DataGridCords DataGrid in ListDataGrid1Cords)
            {
                KinectCam.DrawCrossPoint(DataGrid.MapPointCords, false, this);
            }

            //Abfangen von IndexOut-Of-Bounce-Fehler

            if (DataGrid1PointCoordinates.SelectedIndex != -1 && DataGrid1PointCoordinates.SelectedIndex < ListDataGrid1Cords.Count)
            {
                // Rows whose Kinect conversion has not finished yet have no Kinect coordinates to
                // show.
                if (ListDataGrid1Cords[DataGrid1PointCoordinates.SelectedIndex].KinectKameraCords != null)
                {
                    TextBlock_FilterKinect.Text = ListDataGrid1Cords[DataGrid1PointCoordinates.SelectedIndex].KinectKameraCords.Output();
                }
                KinectCam.DrawCrossPoint(ListDataGrid1Cords[DataGrid1PointCoordinates.SelectedIndex].MapPointCords, true, this);
            }
        }

        /// <summary>
        /// EventHandler für den AddTrackingCords-Button
        ///  -> Speichern der Trackingkoordinaten
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Button_AddTrackingCords_Click(object sender, RoutedEventArgs e)
        {

            if (DataGrid1PointCoordinates.SelectedIndex != -1 && DataGrid1PointCoordinates.SelectedIndex < ListDataGrid1Cords.Count)
            {
                // Stores the reference to the latest tracking coordinates. If none have arrived
                // yet, null is stored.
                ListDataGrid1Cords[DataGrid1PointCoordinates.SelectedIndex].TrackingKameraCords= TCEndDetCords;
                             
            }
            DataGrid1PointCoordinates.Items.Refresh();
            
        }

        /// <summary>
        /// EventHandler für den Button_DeleteSelectedRow-Button
        ///  -> Löschen der aktuell durch den Nutzer per Mausklick Element
        ///  -> Refresh des MapCanvas und Zeichenen aller Kreuze der verbleibenden Datengrideinträge
        ///  -> Refresh der DataGrid1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Button_DeleteSelectedRow_Click(object sender, RoutedEventArgs e)
        {
            // The canvas is cleared before the redraw, so the cross of the removed row disappears.
            Canvas4Image1.Children.Clear();
            if (DataGrid1PointCoordinates.SelectedIndex != -1 && DataGrid1PointCoordinates.SelectedIndex < ListDataGrid1Cords.Count)
            {
                // SelectedIndex maps directly to the list index because the grid is bound to this
                // same list.
                ListDataGrid1Cords.RemoveAt(DataGrid1PointCoordinates.SelectedIndex);
            }
          
            foreach (DataGridCords Data in ListDataGrid1Cords)
            {
                KinectCam.DrawCrossPoint(Data.MapPointCords,false,this);
            }
            DataGrid1PointCoordinates.Items.Refresh();


        }

        /// <summary>
        /// EventHandler für den Button_Clear-Button
        ///  -> Leeren der DataGrid1-Liste
        ///  -> Leeren des MapCanvas
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Button_ClearAll_Click(object sender, RoutedEventArgs e)
        {
            // Both the crosses and the list are emptied, which keeps the canvas and the grid
            // consistent.
            Canvas4Image1.Children.Clear();
            ListDataGrid1Cords.Clear();
            DataGrid1PointCoordinates.Items.Refresh();
        }

        #region Laden und Speichern der Daten in DataGrid1
        /// <summary>
        /// EventHandler für den Button_Save-Button
        ///  -> Speichern der gesamtem DataGrid1 mittels einer DataContractSerializer-Methode in einen Xml-File
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Button_SaveDataGrid_Click(object sender, RoutedEventArgs e)
        {
            
            System.Windows.Forms.SaveFileDialog SaveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            SaveFileDialog1.Filter = "XML Files |*.xml";
            SaveFileDialog1.Title = "Save as Xml File";
            SaveFileDialog1.InitialDirectory = @"C:\Users\labuser\documents\visual studio 2012\Projects\CameraRegistrationSystem 1.0\CameraRegistrationSystem 1.0\";
            SaveFileDialog1.ShowDialog();


            // An empty FileName means the dialog was cancelled or no file was chosen.
            if (SaveFileDialog1.FileName != "")
            {
                DataContractSerializer ListGridSerializer = new DataContractSerializer(typeof(List<DataGridCords>));
                // OpenFile creates or overwrites the chosen file.
                System.IO.Stream XmlWriteStream = SaveFileDialog1.OpenFile();
                ListGridSerializer.WriteObject(XmlWriteStream, ListDataGrid1Cords);
                XmlWriteStream.Close();

            }
        }

        /// <summary>
        /// EventHandler für den Button_Load-Button
        ///  -> Laden der gesamtem DataGrid1 mittels einer DataContractSerializer-Methode
        ///  -> Refresh der DataGrid1
        ///  -> Refresh des MapCanvas und Generierung der Kreuze an den geladenen Koordinaten
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Button_LoadDataGrid_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog OpenFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            OpenFileDialog1.Filter = "XML Files |*.xml";
            OpenFileDialog1.Title = "Open a Xml File";
            OpenFileDialog1.InitialDirectory = @"C:\Users\labuser\documents\visual studio 2012\Projects\CameraRegistrationSystem 1.0\CameraRegistrationSystem 1.0\";
            OpenFileDialog1.ShowDialog();


            if (OpenFileDialog1.FileName != "")
            {

                DataContractSerializer ListGridSerializer = new DataContractSerializer(typeof(List<DataGridCords>));
                using (System.IO.Stream XmlReadStream = OpenFileDialog1.OpenFile())
                {
                    // If the dialog is cancelled, the previous list is kept, and the code below
                    // only rebinds and redraws it.
                    ListDataGrid1Cords = (List<DataGridCords>)ListGridSerializer.ReadObject(XmlReadStream);
                    XmlReadStream.Close();
                }
            }
            // ItemsSource is set again because a new list object was assigned on load. The grid
            // would otherwise still show the old list.
            DataGrid1PointCoordinates.ItemsSource = ListDataGrid1Cords;

            //Neuzeichnen der Map-Kreuze
            Canvas4Image1.Children.Clear();
            
                foreach (DataGridCords data in ListDataGrid1Cords)
                {
                    KinectCam.DrawCrossPoint(data.MapPointCords,false,this);
                }
   
            DataGrid1PointCoordinates.Items.Refresh();
        }

        /// <summary>
        /// EventHandler für den Button_SaveMap-Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Button_SaveMapPoints_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog SaveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            SaveFileDialog1.Filter = "XML Files |*.xml";
            SaveFileDialog1.Title = "Save as Xml File";
            SaveFileDialog1.InitialDirectory = @"C:\Users\labuser\documents\visual studio 2012\Projects\CameraRegistrationSystem 1.0\CameraRegistrationSystem 1.0\";
            SaveFileDialog1.ShowDialog();
            if (SaveFileDialog1.FileName != "")
            {
                // New rows that carry only the clicked image points, so the live table keeps its
                // coordinates.
                List<DataGridCords> DataGridwithMapCords = new List<DataGridCords>();
                foreach (DataGridCords cords in ListDataGrid1Cords)
                {
                    // Files written here carry null Kinect coordinates, so the evaluation finds
                    // nothing to compare in them; it needs a file saved with "Tabelle speichern".
                    DataGridCords mapCords = new DataGridCords();
                    mapCords.MapPointCords = cords.MapPointCords;
                    DataGridwithMapCords.Add(mapCords);

                }

                DataContractSerializer ListGridSerializer = new DataContractSerializer(typeof(List<DataGridCords>));
                using (System.IO.Stream XmlWriteStream = SaveFileDialog1.OpenFile())
                {
                    ListGridSerializer.WriteObject(XmlWriteStream, DataGridwithMapCords);
                    XmlWriteStream.Close();
                }

            }

            

        }

        /// <summary>
        /// EventHandler für den Button_LoadMap-Button  
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Button_LoadMapPoints_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog OpenFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            OpenFileDialog1.Filter = "XML Files |*.xml";
            OpenFileDialog1.Title = "Open a Xml File";
            OpenFileDialog1.InitialDirectory = @"C:\Users\labuser\documents\visual studio 2012\Projects\CameraRegistrationSystem 1.0\CameraRegistrationSystem 1.0\";
            OpenFileDialog1.ShowDialog();


            if (OpenFileDialog1.FileName != "")
            {

                DataContractSerializer ListGridSerializer = new DataContractSerializer(typeof(List<DataGridCords>));
                using (System.IO.Stream XmlReadStream = OpenFileDialog1.OpenFile())
                {
                    // A new list object is assigned, so the grid has to be rebound below.
                    ListDataGrid1Cords = (List<DataGridCords>)ListGridSerializer.ReadObject(XmlReadStream);
                    XmlReadStream.Close();
                }
            }
            DataGrid1PointCoordinates.ItemsSource = ListDataGrid1Cords;

            //Neuzeichnen der Map-Kreuze
           Canvas4Image1.Children.Clear();
            int counter = 0;
            
                foreach (DataGridCords DataGridCord in ListDataGrid1Cords)
                {
                    counter++;
                    KinectCam.DrawCrossPoint(DataGridCord.MapPointCords,false,this);
                    // Tracking coordinates are cleared for every loaded point, so they must be
                    // recorded again for the new session.
                    DataGridCord.TrackingKameraCords = null;
                    

                    // The delegate gets the value of counter at this iteration.
                    int rowIndex = counter;
                    ThreadStart ThreadKinectCordsTrans = delegate()
                    {
                        KinectCam.PointToSkelTrans(DataGridCord.MapPointCords, rowIndex);
                        return;
                    };

                    Thread T_ThreadKinectCordsTrans = new Thread(ThreadKinectCordsTrans);
                    T_ThreadKinectCordsTrans.Start();
                    // Waits 50 ms after starting each conversion thread.
                    Thread.Sleep(50);
                    
                }

                DataGrid1PointCoordinates.Items.Refresh();
        }

        #endregion

        #region Methoden zum Starten der Affintrafomatrixberechnung und zum Speichern bzw. Laden der Matrix

        /// <summary>
        /// EventHandler für den Button_TransMatrixBerechnen-Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Button_TransMatrixBerechnen_Click(object sender, RoutedEventArgs e)
        {
        
            // Every row needs tracking and Kinect coordinates before the matrix is computed from
            // the whole list.
            if (ListDataGrid1Cords.Count > 0 && ListDataGrid1Cords.All(cords => cords.TrackingKameraCords != null && cords.KinectKameraCords != null))
            {
                BasicTransFormation = new Transformation();
                BasicTransFormation.CalculateTransMatrixWithDataGridCords(this,ListDataGrid1Cords);
                TextBlock_Transmatrix.Text = BasicTransFormation.TransmatrixString;
                // Once this flag is set, the tracking side starts using the transformation matrix.
                TrackingCam._transactive = true;
            }

            
        }

        /// <summary>
        /// EventHandler für den Button_TransSerialisieren-Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Button_TransSerialisieren_Click(object sender, RoutedEventArgs e)
        {
            if (BasicTransFormation != null)
            {
                BasicTransFormation.SaveTransMatrixXML();
            }

            
        }

        /// <summary>
        /// EventHandler für den Button_TransSerialisierenLoad-Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Button_TransSerialisierenLoad_Click(object sender, RoutedEventArgs e)
        {
            //Erneut erstellen, da es sich bei BasicTransFormation nur um eine Referenz auf BasicTransFormation handelt
            Transformation LoadedTransFormation = new Transformation();
            LoadedTransFormation.LoadTransMatrixXML();
            // The loaded matrix replaces any previously computed one; a cancelled dialog keeps it.
            if (LoadedTransFormation.Transmatrix != null)
            {
                BasicTransFormation = LoadedTransFormation;
                TextBlock_Transmatrix.Text = BasicTransFormation.TransmatrixString;
                TrackingCam._transactive = true;
            }

            
        }
        #endregion

        #region Methoden zur Bestimmung des Trackingmittelpunkts
        /// <summary>
        /// EventHandler für den Button_AddCornerTrackingCords-Button zur Trackingkoordinatenhinzunahme in DataGrid2
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Button_AddCornerTrackingCords_Click(object sender, RoutedEventArgs e)
        {

            // Takes the latest tracking coordinates as they are at the moment of the click, once
            // a first tracking frame has brought some.
            if (TCEndDetCords != null)
            {
                DataGridTrackingCords cornerCords = new DataGridTrackingCords();
                cornerCords.TrackingKameraCords = TCEndDetCords;
                ListDataGrid2CornerCords.Add(cornerCords);
            }
            DataGrid2CornerCoordinates.Items.Refresh();


        }

        /// <summary>
        /// EventHandler für den Button_DeleteSelectedCornerCords-Button zum Löschen eines Datagrid-Objekts in DataGrid2
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Button_DeleteSelectedCornerCords_Click(object sender, RoutedEventArgs e)
        {
            if (DataGrid2CornerCoordinates.SelectedIndex != -1 && DataGrid2CornerCoordinates.SelectedIndex < ListDataGrid2CornerCords.Count)
            {
                ListDataGrid2CornerCords.RemoveAt(DataGrid2CornerCoordinates.SelectedIndex);
            }
            DataGrid2CornerCoordinates.Items.Refresh();
        }

        /// <summary>
        /// EventHandler für den Button_DeleteAllCorner-Button zum Löschen aller Datagrid-Objekte in DataGrid2
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Button_DeleteAllCorner_Click(object sender, RoutedEventArgs e)
        {
            ListDataGrid2CornerCords.Clear();
            DataGrid2CornerCoordinates.Items.Refresh();
        }

        /// <summary>
        /// EventHandler für den Button_SetTrackStarPos-Button mit Konvertierung der Tracking-Koordinaten zu Track-Start Position in Koordinaten und Matrix
        ///      Erzeugen einer Kopie der Tracking-Koordinaten
        ///      Ausgabe der Koordinaten in TextBlock_TrackPos
        ///      Erstellen einer poseMatrix
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        public void Button_SetTrackStarPos_Click(object sender, RoutedEventArgs e)
        {
            // Before the first tracking frame there is no pose to take.
            if (TCEndDetCords != null)
            {
                //-> Erzeugen einer Kopie der Tracking-Koordinaten
                Coordinates TrackKoords = new Coordinates("TPC", 2, TCEndDetCords.tX, TCEndDetCords.tY, TCEndDetCords.tZ, TCEndDetCords.q0, TCEndDetCords.qX, TCEndDetCords.qY, TCEndDetCords.qZ, 0);
                TextBlock_TrackPos.Text = TrackKoords.Output();
                TrackCordsMatrix = new Matrix();
                // The start pose is kept as a matrix.
                TrackCordsMatrix.CordstoMatrix(TrackKoords);
            }
        }

        /// <summary>
        /// EventHandler für den Button_CalculateCenter-Button zur Berechnung des Trackingmittelpunktes
        ///      Summierung der Datagrid-Werte zur Mittelwertberechnung
        ///      Berchnung des Mttelwerts und Erstellung einer  Koordinaten-Instanz 
        ///      Ausgabe der Daten in TextBlock_CenterPos
        ///      Erstellen einer poseMatrix
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        public void Button_CalculateCenter_Click(object sender, RoutedEventArgs e)
        {
            // Without corner rows there is no centre to average.
            if (ListDataGrid2CornerCords.Count == 0)
            {
                return;
            }
            //Berechnung der Mittelpunktskoordinaten
            //Mittelwertgerechnung
            double X = 0;
            double Y = 0;
            double Z = 0;
            double q0 = 0;
            double qX = 0;
            double qY = 0;
            double qZ = 0;

                        
            foreach(DataGridTrackingCords TrackingData in ListDataGrid2CornerCords)//Summierung der Werte
            {
                X += TrackingData.TrackingKameraCords.tX; 
                Y += TrackingData.TrackingKameraCords.tY; 
                Z += TrackingData.TrackingKameraCords.tZ;
                q0 += TrackingData.TrackingKameraCords.q0;
                qX += TrackingData.TrackingKameraCords.qX;
                qY += TrackingData.TrackingKameraCords.qY;
                qZ += TrackingData.TrackingKameraCords.qZ;
            }

            //Berechnung der Mittelwerte
            X /= ListDataGrid2CornerCords.Count;
            Y /= ListDataGrid2CornerCords.Count;
            Z /= ListDataGrid2CornerCords.Count;
            q0 /= ListDataGrid2CornerCords.Count;
            qX /= ListDataGrid2CornerCords.Count;
            qY /= ListDataGrid2CornerCords.Count;
            qZ /= ListDataGrid2CornerCords.Count;
            Coordinates CenterCoords = new Coordinates("CTP", 2, X, Y, Z, q0, qX, qY, qZ, 0);
            //Ausgabe
            TextBlock_CenterPos.Text = CenterCoords.Output();

            //Umwandlung in MatrixInstanz
            CenterCordsMatrix = new Matrix();

            // Converts the averaged pose into a matrix for later use.
            CenterCordsMatrix.CordstoMatrix(CenterCoords);
                      
            
        }
        /// <summary>
        /// EventHandler für den Button_SaveCenter-Button zum Speichern der CenterMatrix
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Button_SaveCenter_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog SaveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            SaveFileDialog1.Filter = "XML Files |*.xml";
            SaveFileDialog1.Title = "Save as Xml File";
            SaveFileDialog1.InitialDirectory = @"C:\Users\labuser\documents\visual studio 2012\Projects\CameraRegistrationSystem 1.0\CameraRegistrationSystem 1.0\";
            SaveFileDialog1.ShowDialog();


            // There is nothing to save before "Mittelpunkt berechnen" has set CenterCordsMatrix.
            if (SaveFileDialog1.FileName != "" && CenterCordsMatrix != null)
            {
                // Saves only CenterCordsMatrix in the form that "Mittelpunkt laden" reads.
                DataContractSerializer ListGridSerializer = new DataContractSerializer(typeof(MatrixInElements));
                System.IO.Stream XmlWriteStream = SaveFileDialog1.OpenFile();
                ListGridSerializer.WriteObject(XmlWriteStream, CenterCordsMatrix.ElementMatrix);
                XmlWriteStream.Close();

            }
        }

        /// <summary>
        /// EventHandler für den Button_LoadCenter-Button zum Laden der CenterMatrix
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Button_LoadCenter_Click(object sender, RoutedEventArgs e)
        {
            //Erneut erstellen, da es sich bei CenterTransFormation nur um eine Referenz handelt
            Transformation LoadedTransFormation = new Transformation();
            LoadedTransFormation.LoadTransMatrixXML();
            // The loaded matrix becomes the centre transformation; a cancelled dialog keeps the
            // previous one.
            if (LoadedTransFormation.Transmatrix != null)
            {
                CenterTransFormation = LoadedTransFormation;
                TextBlock_CenterTransmatrix.Text = CenterTransFormation.TransmatrixString;
                // Once this flag is set, centring is applied on the tracking side.
                TrackingCam._centeractive = true;
            }
            
        }

        /// <summary>
        /// EventHandler für den Button_CalculateCenterTrans-Button
        ///  zur Aktivirung der Translationsverschneidung nachdem Berechnung oder Laden der Transformationsmatrix
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Button_CalculateCenterTrans_Click(object sender, RoutedEventArgs e)
        {
            // A computed centre becomes the centre transformation, as a loaded one would.
            if (CenterCordsMatrix != null)
            {
                CenterTransFormation = new Transformation();
                CenterTransFormation.Transmatrix = new TransformationMatrix(null, null);
                CenterTransFormation.Transmatrix.TransMatrix = CenterCordsMatrix.CordMatrix;
                CenterTransFormation.Transmatrix.TransMatrixElemental = CenterCordsMatrix.ElementMatrix;
                CenterTransFormation.TransmatrixString = CenterTransFormation.Transmatrix.ReceiveTransMatrixStringAndError();
                TextBlock_CenterTransmatrix.Text = CenterTransFormation.TransmatrixString;
            }
            // Centring needs a centre transformation, computed above or loaded.
            if (CenterTransFormation != null)
            {
                TrackingCam._centeractive = true;
            }
        }
        #endregion

        #region Funktion zur Evaluierung

        /// <summary>
        /// EventHandler für den Button_LoadDataGrid4Evalu-Button zum Einlesen der Messdaten und Erstellung der
        /// DataGrid3EvaluGrid-Objekte
        ///  -> Deserialisierung der Daten in eine Liste
        ///  -> Einlesen der Kinect-Mappingpunktkoordinaten
        ///  -> Übertragung in die Evaluierungsliste
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Button_LoadDataGrid4Evalu_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog OpenFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            OpenFileDialog1.Filter = "XML Files |*.xml";
            OpenFileDialog1.Title = "Open a Xml File";
            OpenFileDialog1.InitialDirectory = @"C:\Users\labuser\documents\visual studio 2012\Projects\CameraRegistrationSystem 1.0\CameraRegistrationSystem 1.0\";
            OpenFileDialog1.ShowDialog();
            
            List<DataGridCords> ListDataGridCords_MapPoints = new List<DataGridCords>();
            if (OpenFileDialog1.FileName != "")
            {
                DataContractSerializer ListGridSerializer = new DataContractSerializer(typeof(List<DataGridCords>));
                using (System.IO.Stream XmlReadStream = OpenFileDialog1.OpenFile())
                {
                    ListDataGridCords_MapPoints = (List<DataGridCords>)ListGridSerializer.ReadObject(XmlReadStream);
                    XmlReadStream.Close();
                }
            }

            Canvas4Image1.Children.Clear();
            foreach (DataGridCords data in ListDataGridCords_MapPoints)
            {
                KinectCam.DrawCrossPoint(data.MapPointCords, false,this);
            }

            // A fresh list replaces the old one, so ItemsSource is set again below.
            ListDataGrid3Evalu = new List<DataEvaluGridCords>();
            for (int i = 0; i < ListDataGridCords_MapPoints.Count; i++)
            {
                DataEvaluGridCords evaluCords = new DataEvaluGridCords();
                ListDataGrid3Evalu.Add(evaluCords);
                ListDataGrid3Evalu[i].MapPointCords = ListDataGridCords_MapPoints[i].MapPointCords;
                ListDataGrid3Evalu[i].KinectKameraCords = ListDataGridCords_MapPoints[i].KinectKameraCords;
                ListDataGrid3Evalu[i].TrackingKameraCords = ListDataGridCords_MapPoints[i].TrackingKameraCords;
                // Rows without Kinect coordinates, such as those of a map point file, keep tX, tY
                // and tZ at 0.
                if (ListDataGridCords_MapPoints[i].KinectKameraCords != null)
                {
                    ListDataGrid3Evalu[i].tX = ListDataGridCords_MapPoints[i].KinectKameraCords.tX;
                    ListDataGrid3Evalu[i].tY = ListDataGridCords_MapPoints[i].KinectKameraCords.tY;
                    ListDataGrid3Evalu[i].tZ = ListDataGridCords_MapPoints[i].KinectKameraCords.tZ;
                }
            }
            DataGrid3EvaluGrid.ItemsSource = ListDataGrid3Evalu;
            DataGrid3EvaluGrid.Items.Refresh();

        }

        /// <summary>
        /// EventHandler für den Button_CalculateEvalu-Button zum Starten der Evaluirung
        ///  -> Umwandlung der Trackingkoordinaten mit Hilfe der Affintransformationsmatrix
        ///  -> Ausgabe dieser Werte
        ///  -> Abgleichung der als Referenz zum Vergleich verwendeten, bestimmten Kinectkoordinaten
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Button_CalculateEvalu_Click(object sender, RoutedEventArgs e)
        {
            if (BasicTransFormation != null && ListDataGrid3Evalu.Count != 0)
            {
                for (int i = 0; i < ListDataGrid3Evalu.Count; i++)
                {
                    // A row needs both coordinates to be compared.
                    if (ListDataGrid3Evalu[i].TrackingKameraCords == null || ListDataGrid3Evalu[i].KinectKameraCords == null)
                    {
                        continue;
                    }
                    // Each row's tracking pose is carried into the Kinect frame as in the tracking
                    // loop. The result is compared against the same row's KinectKameraCords.
                    Matrix TrackCordMatrix = new Matrix();
                    TrackCordMatrix.CordstoMatrix(ListDataGrid3Evalu[i].TrackingKameraCords);
                    Matrix KinectCordMatrix = BasicTransFormation.CallculateCordsMatrixWithTransMatrix(TrackCordMatrix);

                    // Cords holds the transformed coordinates.
                    ListDataGrid3Evalu[i].KinectCalculatedCords = KinectCordMatrix.Cords;
                    ListDataGrid3Evalu[i].eX = Math.Abs(ListDataGrid3Evalu[i].KinectCalculatedCords.tX - ListDataGrid3Evalu[i].KinectKameraCords.tX);
                    ListDataGrid3Evalu[i].eY = Math.Abs(ListDataGrid3Evalu[i].KinectCalculatedCords.tY - ListDataGrid3Evalu[i].KinectKameraCords.tY);
                    ListDataGrid3Evalu[i].eZ = Math.Abs(ListDataGrid3Evalu[i].KinectCalculatedCords.tZ - ListDataGrid3Evalu[i].KinectKameraCords.tZ);

                    // The error is the mean of the three absolute axis differences. For example,
                    // eX 2, eY 4 and eZ 0 give an ErrorDifference of 2.
                    ListDataGrid3Evalu[i].ErrorDifference = (ListDataGrid3Evalu[i].eX + ListDataGrid3Evalu[i].eY + ListDataGrid3Evalu[i].eZ)/3;


                }

                DataGrid3EvaluGrid.Items.Refresh();
            }

        }

        /// <summary>
        ///  EventHandler Zeichenen der Evaluierungspunkte auf der Kinect-Bildfläche
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void DataGrid3EvaluGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // First all evaluation points are drawn unselected, then the selected one is
            // highlighted.
            foreach (DataEvaluGridCords DataGrid in ListDataGrid3Evalu)
            {
                KinectCam.DrawCrossPoint(DataGrid.MapPointCords, false, this);
            }

            //Abfangen von IndexOut-Of-Bounce-Fehler
            if (DataGrid3EvaluGrid.SelectedIndex != -1 && DataGrid3EvaluGrid.SelectedIndex < ListDataGrid3Evalu.Count && ListDataGrid3Evalu[DataGrid3EvaluGrid.SelectedIndex].KinectKameraCords != null)
            {
                KinectCam.DrawCrossPoint(ListDataGrid3Evalu[DataGrid3EvaluGrid.SelectedIndex].MapPointCords, true, this);
            }
            
        }

        #endregion

        /// <summary>
        /// Einzeichnen des Rasters in der Bildwiedergabe
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Button_Raster_Click(object sender, RoutedEventArgs e)
        {
            KinectCam.DrawRaster(this);
        }

        /// <summary>
        /// Laden der Transformationsmatrix und Invertierung für die Rücktransformation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks></remarks>
        private void Button_TransSerialisierenLoadInvert_Click(object sender, RoutedEventArgs e)
        {
            //BackTrafo ermitteln
            Transformation LoadedTransFormation = new Transformation();
            LoadedTransFormation.LoadTransMatrixXML();
            // A cancelled dialog loads nothing and keeps the previous transformation.
            if (LoadedTransFormation.Transmatrix != null)
            {
                // Inverts the loaded matrix in place, using the same matrix as source and target.
                // From here on, BasicTransFormation holds the back transformation and no longer
                // the one that was loaded.
                vtkMatrix4x4.Invert(LoadedTransFormation.Transmatrix.TransMatrix, LoadedTransFormation.Transmatrix.TransMatrix);
                // The display string is rebuilt from the inverted matrix. Without this, the text
                // block would still show the matrix as it was loaded.
                LoadedTransFormation.TransmatrixString = LoadedTransFormation.Transmatrix.ReceiveTransMatrixStringAndError();
                BasicTransFormation = LoadedTransFormation;

                TextBlock_Transmatrix.Text = BasicTransFormation.TransmatrixString;
                TrackingCam._transactive = true;
            }

        }
    }

}
