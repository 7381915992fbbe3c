using System;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Kinect;       // the sdk
using System.Windows.Media;

namespace CameraRegistrationSystem_1._0
{
    class KinectControl
    {
        #region Fields
        /// <summary>
        /// Kinect_Start sets this to sensor 0 of KinectSensors even when that sensor is not
        /// connected; it stays null when none is plugged in, which makes the stop and stream-select
        /// methods do nothing.
        /// </summary>
        KinectSensor KinSensor; //reference to the common sensor      
        /// <summary>
        /// Skeleton-space position of each depth pixel of the newest frame, in the same row-major
        /// order as Depthpixel (index x + y * 640); a new array is made for every frame.
        /// </summary>
        SkeletonPoint[] Skelpoints;
        /// <summary>
        /// Newest depth frame as 640x480 pixels, read by PointToSkelTrans; it is null until the
        /// first depth frame arrives, which that method checks.
        /// </summary>
        DepthImagePixel[] Depthpixel;
        /// <summary>
        /// Window whose Image1, canvases and data grid this class writes to; Kinect_Start,
        /// DrawCrossPoint and DrawRaster each overwrite it with the window they are passed.
        /// </summary>
        MainWindow _mainwindow;

        //Class- variables
        //Some Parameter for the Visualisation
        private bool depthstreambool = true;
        /// <summary>
        /// Together with depthstreambool these flags pick the view painted into Image1; the three
        /// select methods keep exactly one of them true, and the depth view is the start value.
        /// </summary>
        private bool colorstreambool = false;
        private bool infraredstreambool = false;

        #endregion

        //Standard Function
        public void Kinect_Stop(MainWindow MainWindow)
        {
            // Without a found sensor there is nothing to stop.
            if (KinSensor != null)
            {
                KinSensor.Stop();   //stop kinect
                KinSensor.AudioSource.Stop();   //stop kinect audio
            }
        }
        public void Kinect_Start(MainWindow MainWindow)
        {
            // Stored before the sensor starts because _sensor_AllFramesReady writes to
            // _mainwindow.Image1 from the first frame on.
            _mainwindow = MainWindow;
            //Detect Kinect
            if (KinectSensor.KinectSensors.Count > 0)           //wer einen Kinect- Sensor an- geschlossen hat
            {
                KinSensor = KinectSensor.KinectSensors[0];      //KinectSensors[0] - first Plugged Kinect
                // A sensor in any other status stays in KinSensor without streams or start, so no
                // frames arrive; the select methods would later stop, enable and start it
                // themselves.
                if (KinSensor.Status.Equals(KinectStatus.Connected))
                {
                    // Activate the Streams
                    KinSensor.ColorStream.Enable();     // Enable RGB
                    // This 640x480 depth format is also hard-coded in the mapping call of the
                    // frame handler and in the 640-wide index of PointToSkelTrans, so changing it
                    // here means changing those too.
                    KinSensor.DepthStream.Enable(DepthImageFormat.Resolution640x480Fps30);
                    KinSensor.SkeletonStream.Enable();  // Enable Skeleton
                    // Subscribed once per Kinect_Start call; a second call adds the handler again,
                    // and it would then run twice per frame.
                    KinSensor.AllFramesReady += _sensor_AllFramesReady; // Success Event
                    KinSensor.Start();
                }
            }
        }
        /// <summary>
        /// Runs once per synchronized frame set: first it refreshes the depth buffers used for
        /// click lookups, then it paints whichever view the flags select.
        /// </summary>
        private void _sensor_AllFramesReady(object sender, AllFramesReadyEventArgs e)
        {
            using (DepthImageFrame depthFrame = e.OpenDepthImageFrame())
            {
                // A missing depth frame returns from the whole handler, so that event paints
                // neither the depth nor the color view, and Depthpixel keeps the previous frame.
                if (depthFrame == null)
                {
                    return;
                }

                // Buffers are replaced every frame, so PointToSkelTrans always reads the latest
                // depth data from another thread. A new buffer is filled before it replaces the
                // old one.
                Skelpoints = new SkeletonPoint[depthFrame.Height * depthFrame.Width];
                // 640 x 480 = 307,200 pixels per buffer for the enabled format.
                DepthImagePixel[] depthpixel = new DepthImagePixel[depthFrame.Height * depthFrame.Width];

                depthFrame.CopyDepthImagePixelDataTo(depthpixel);
                Depthpixel = depthpixel;
                // Fills Skelpoints with one skeleton-space point per entry of Depthpixel, in the
                // same index order.
                KinSensor.CoordinateMapper.MapDepthFrameToSkeletonFrame(DepthImageFormat.Resolution640x480Fps30, Depthpixel, Skelpoints);

                //Select the Stream  that should be projected                
                byte[] convertedpixel = GenerateDiffDotPixelStrem(depthFrame);
                // For 640 pixels that is 2,560 bytes per row, matching the 640 * 480 * 4 =
                // 1,228,800-byte buffer from GenerateDiffDotPixelStrem.
                var stride = depthFrame.Width * 4; // 4 bytes per pixel for Bgr32

                // The difference image above is computed on every frame, also while the color or
                // infrared view is selected; only this flag decides whether it is shown.
                if (depthstreambool)
                {
                    // Each frame a new BitmapSource replaces the previous one; at 96 dpi one image
                    // pixel is one device-independent unit, so the 640x480 image lines up with the
                    // 640x480 raster drawn by DrawRaster.
                    _mainwindow.Image1.Source = BitmapSource.Create(
                            depthFrame.Width,
                            depthFrame.Height,
                            96, 96,
                            PixelFormats.Bgr32,
                            null,
                            convertedpixel,
                            stride);
                }
            }
            // The color stream carries both the RGB and the infrared image.
            if (colorstreambool || infraredstreambool)
            {
                // Opened only when a color-stream view is selected; its format is RGB or infrared,
                // depending on which select method last re-enabled the stream.
                using (ColorImageFrame colorFrame = e.OpenColorImageFrame())
                {
                    if (colorFrame == null)
                    {
                        // Here the return only skips the color view; the depth buffers were
                        // already refreshed above.
                        return;
                    }
                    // PixelDataLength is the frame's byte count: 640 x 480 x 4 = 1,228,800 for RGB
                    // and 640 x 480 x 2 = 614,400 for 16-bit infrared.
                    byte[] convertedpixel = new byte[colorFrame.PixelDataLength];
                    colorFrame.CopyPixelDataTo(convertedpixel);
                    // The stride follows the active format: 2,560 bytes per row for RGB, 1,280 for
                    // infrared.
                    var stride = colorFrame.Width * colorFrame.BytesPerPixel;

                    // colorstreambool picks Bgr32 for the RGB frame; otherwise the infrared flag
                    // is set, and Gray16 matches its two bytes per pixel.
                    _mainwindow.Image1.Source = BitmapSource.Create(
                            colorFrame.Width,
                            colorFrame.Height,
                            96,
                            96,
                            colorstreambool ? PixelFormats.Bgr32 : PixelFormats.Gray16,
                            null,
                            convertedpixel,
                            stride);
                }
            }
        }

        //Generates a diff Dot Image to expose Knee Joints. Method needs to be Tested before using it for Tracking
        private byte[] GenerateDiffDotPixelStrem(DepthImageFrame depthFrame)
        {
            //Transform the Stream in a format which Gray16 format can be received
            short[] rawdepthdata = new short[depthFrame.PixelDataLength];
            // Four bytes per pixel in Bgr32 order (blue, green, red, unused); the array starts at
            // zero, so red and the fourth byte of every pixel stay 0, and any pixel the loop
            // doesn't reach stays black.
            byte[] convertedpixel = new byte[depthFrame.Height * depthFrame.Width * 4];

            // Copying into short[] gives the packed values that hold depth and player index
            // together, unlike the DepthImagePixel copy in the handler.
            depthFrame.CopyPixelDataTo(rawdepthdata);                    //copy the depthframe in readable format
            // Starts at i = 1 because each pixel is compared with the one before it; the result
            // for the pair (i-1, i) goes into output pixel j / 4 = i - 1, so the last pixel of the
            // image is never written. Neighbours across a row end are compared too, e.g. i = 640
            // (start of row 1) against 639 (end of row 0).
            for (int i = 1, j = 0; i < rawdepthdata.Length && j < convertedpixel.Length; i++, j += 4)
            {
                int playerindex = rawdepthdata[i] & DepthImageFrame.PlayerIndexBitmask; //higher bits encode the depth, 3 lowest bits the player index
                // Shifting out the player bits leaves only the depth; e.g. a raw value of 8003
                // with a 3-bit index width gives player index 3 and depth 1000.
                int depth1 = rawdepthdata[i] >> DepthImageFrame.PlayerIndexBitmaskWidth;
                int depth2 = rawdepthdata[i - 1] >> DepthImageFrame.PlayerIndexBitmaskWidth;

                // Only depth steps between neighbours light up; flat surfaces, where both depths
                // match, stay black.
                byte intensity = CalculateintensityFromDifference(depth1, depth2);
                // Green carries the edge strength for every pixel, so edges show green where no
                // player is.
                convertedpixel[j + 1] = (intensity);                  // 1 byte for green
                // Pixels with a player index also get the value in blue, so a player's edges show
                // cyan (green plus blue) against the green elsewhere.
                if (playerindex > 0)
                {
                    convertedpixel[j] = (intensity);                  // 1 byte for blue
                }
            }
            return convertedpixel;
        }


            //calculates a greyvalue according to the difference between depth1 and depth2
            private byte CalculateintensityFromDifference(int depth1, int depth2)
            {
                // A difference of one unit or more gives 255, the brightest value; equal depths
                // give 0.
                return ((byte)Math.Min(255, 255 * Math.Abs(depth1 - depth2)));
            }


            #region SelectStream
            //Select the Depthstream
            internal void DepthStreamActivated()
            {
                // Only flips the flags: the sensor is not restarted, and the color stream keeps
                // whichever format was last enabled but is no longer painted; before a sensor
                // exists the call does nothing.
                if (KinSensor != null)
                {
                    depthstreambool = true;
                    colorstreambool = false;
                    infraredstreambool = false;
                }
            }
            //Select the ColorStream
            internal void ColorStreamActivated()
            {
                // Before a sensor exists the call is ignored and the flags stay as they were.
                if (KinSensor != null)
                {
                    depthstreambool = false;
                    colorstreambool = true;
                    infraredstreambool = false;
                    // The sensor is stopped, the color stream switched to 640x480 RGB, depth and
                    // skeleton enabled again, and then it restarts; the frame handler stays
                    // subscribed across the restart.
                    KinSensor.Stop();
                    KinSensor.ColorStream.Enable(ColorImageFormat.RgbResolution640x480Fps30);
                    KinSensor.DepthStream.Enable(DepthImageFormat.Resolution640x480Fps30);
                    KinSensor.SkeletonStream.Enable();  // Enable Skeleton
                    KinSensor.Start();
                }
            }
            //Select the InfrarotStream
            internal void InfraredStreamActivated()
            {
                if (KinSensor != null)
                {
                    depthstreambool = false;
                    colorstreambool = false;
                    infraredstreambool = true;
                    KinSensor.Stop();
                    // Same restart as ColorStreamActivated, but with the color stream in 640x480
                    // infrared, which the handler shows as Gray16.
                    KinSensor.ColorStream.Enable(ColorImageFormat.InfraredResolution640x480Fps30);
                    KinSensor.DepthStream.Enable(DepthImageFormat.Resolution640x480Fps30);
                    KinSensor.SkeletonStream.Enable();  // Enable Skeleton
                    KinSensor.Start();
                }
            }

            #endregion


            //This Functions draws a cross - point to have a visual (optical) orientation where the "mouseclick" is coming form           
            //Activitite = true = blue crosspoint, activite = false = red crosspoint
            public void DrawCrossPoint(Point mouseclickpoint, bool Activitie, MainWindow mainwindow)
            {
                // Stores the window itself, so this works even before Kinect_Start has run.
                _mainwindow = mainwindow;
                System.Windows.Shapes.Line PointHor = new System.Windows.Shapes.Line();
                System.Windows.Shapes.Line PointVer = new System.Windows.Shapes.Line();

                if (Activitie)
                {
                    PointHor.Stroke = System.Windows.Media.Brushes.Blue;
                    PointVer.Stroke = System.Windows.Media.Brushes.Blue;
                }
                else
                {
                    PointHor.Stroke = System.Windows.Media.Brushes.Red;
                    PointVer.Stroke = System.Windows.Media.Brushes.Red;
                }
                // Each arm reaches 5 units either way; e.g. a click at (100, 50) gives a line from
                // (95, 50) to (105, 50) and one from (100, 45) to (100, 55).
                PointHor.X1 = mouseclickpoint.X - 5;
                PointHor.Y1 = mouseclickpoint.Y;
                PointHor.X2 = mouseclickpoint.X + 5;
                PointHor.Y2 = mouseclickpoint.Y;

                PointVer.X1 = mouseclickpoint.X;
                PointVer.Y1 = mouseclickpoint.Y - 5;
                PointVer.X2 = mouseclickpoint.X;
                PointVer.Y2 = mouseclickpoint.Y + 5;

                // Canvas places the lines by their X and Y values and does not apply these
                // alignment settings.
                PointHor.HorizontalAlignment = HorizontalAlignment.Left;
                PointHor.VerticalAlignment = VerticalAlignment.Center;
                PointVer.HorizontalAlignment = HorizontalAlignment.Left;
                PointVer.VerticalAlignment = VerticalAlignment.Center;

                PointHor.StrokeThickness = 2;
                PointVer.StrokeThickness = 2;

                // Crosses are only ever added here, never removed, so every click leaves its cross
                // on Canvas4Image1.
                _mainwindow.Canvas4Image1.Children.Add(PointHor);
                _mainwindow.Canvas4Image1.Children.Add(PointVer);
            }

            //This Function draws a Raster to have a better differentiation between the images.
            public void DrawRaster(MainWindow mainwindow)
            {
                // Stores the window in the same way as DrawCrossPoint.
                _mainwindow = mainwindow;
                // Works as a toggle: an empty canvas gets the grid and anything else is cleared,
                // so calls alternate between drawing and removing it; any other child on
                // Canvas4Image1_2 also makes the next call clear the canvas.
                if (_mainwindow.Canvas4Image1_2.Children.Count == 0)
                {
                    // Eleven horizontal lines at y = 40, 80, ..., 440 (every 40 units), each
                    // spanning x from 0 to 640, the width of the image.
                    System.Windows.Shapes.Line PointHor40 = new System.Windows.Shapes.Line();
                    System.Windows.Shapes.Line PointHor80 = new System.Windows.Shapes.Line();
                    System.Windows.Shapes.Line PointHor120 = new System.Windows.Shapes.Line();
                    System.Windows.Shapes.Line PointHor160 = new System.Windows.Shapes.Line();
                    System.Windows.Shapes.Line PointHor200 = new System.Windows.Shapes.Line();
                    System.Windows.Shapes.Line PointHor240 = new System.Windows.Shapes.Line();
                    System.Windows.Shapes.Line PointHor280 = new System.Windows.Shapes.Line();
                    System.Windows.Shapes.Line PointHor320 = new System.Windows.Shapes.Line();
                    System.Windows.Shapes.Line PointHor360 = new System.Windows.Shapes.Line();
                    System.Windows.Shapes.Line PointHor400 = new System.Windows.Shapes.Line();
                    System.Windows.Shapes.Line PointHor440 = new System.Windows.Shapes.Line();

                    PointHor40.Stroke = System.Windows.Media.Brushes.Silver;
                    PointHor40.Y1 = 40;
                    PointHor40.Y2 = 40;
                    PointHor40.X1 = 0;
                    PointHor40.X2 = 640;
                    PointHor40.StrokeThickness = 0.5;

                    PointHor80.Stroke = System.Windows.Media.Brushes.Silver;
                    PointHor80.Y1 = 80;
                    PointHor80.Y2 = 80;
                    PointHor80.X1 = 0;
                    PointHor80.X2 = 640;
                    PointHor80.StrokeThickness = 0.5;

                    PointHor120.Stroke = System.Windows.Media.Brushes.Silver;
                    PointHor120.Y1 = 120;
                    PointHor120.Y2 = 120;
                    PointHor120.X1 = 0;
                    PointHor120.X2 = 640;
                    PointHor120.StrokeThickness = 0.5;

                    PointHor160.Stroke = System.Windows.Media.Brushes.Silver;
                    PointHor160.Y1 = 160;
                    PointHor160.Y2 = 160;
                    PointHor160.X1 = 0;
                    PointHor160.X2 = 640;
                    PointHor160.StrokeThickness = 0.5;

                    PointHor200.Stroke = System.Windows.Media.Brushes.Silver;
                    PointHor200.Y1 = 200;
                    PointHor200.Y2 = 200;
                    PointHor200.X1 = 0;
                    PointHor200.X2 = 640;
                    PointHor200.StrokeThickness = 0.5;

                    PointHor240.Stroke = System.Windows.Media.Brushes.Silver;
                    PointHor240.Y1 = 240;
                    PointHor240.Y2 = 240;
                    PointHor240.X1 = 0;
                    PointHor240.X2 = 640;
                    PointHor240.StrokeThickness = 0.5;

                    PointHor280.Stroke = System.Windows.Media.Brushes.Silver;
                    PointHor280.Y1 = 280;
                    PointHor280.Y2 = 280;
                    PointHor280.X1 = 0;
                    PointHor280.X2 = 640;
                    PointHor280.StrokeThickness = 0.5;

                    PointHor320.Stroke = System.Windows.Media.Brushes.Silver;
                    PointHor320.Y1 = 320;
                    PointHor320.Y2 = 320;
                    PointHor320.X1 = 0;
                    PointHor320.X2 = 640;
                    PointHor320.StrokeThickness = 0.5;

                    PointHor360.Stroke = System.Windows.Media.Brushes.Silver;
                    PointHor360.Y1 = 360;
                    PointHor360.Y2 = 360;
                    PointHor360.X1 = 0;
                    PointHor360.X2 = 640;
                    PointHor360.StrokeThickness = 0.5;

                    PointHor400.Stroke = System.Windows.Media.Brushes.Silver;
                    PointHor400.Y1 = 400;
                    PointHor400.Y2 = 400;
                    PointHor400.X1 = 0;
                    PointHor400.X2 = 640;
                    PointHor400.StrokeThickness = 0.5;

                    PointHor440.Stroke = System.Windows.Media.Brushes.Silver;
                    PointHor440.Y1 = 440;
                    PointHor440.Y2 = 440;
                    PointHor440.X1 = 0;
                    PointHor440.X2 = 640;
                    PointHor440.StrokeThickness = 0.5;


                    PointHor40.VerticalAlignment = VerticalAlignment.Center;
                    PointHor40.HorizontalAlignment = HorizontalAlignment.Left;
                    PointHor80.VerticalAlignment = VerticalAlignment.Center;
                    PointHor80.HorizontalAlignment = HorizontalAlignment.Left;
                    PointHor120.VerticalAlignment = VerticalAlignment.Center;
                    PointHor120.HorizontalAlignment = HorizontalAlignment.Left;
                    PointHor160.VerticalAlignment = VerticalAlignment.Center;
                    PointHor160.HorizontalAlignment = HorizontalAlignment.Left;
                    PointHor200.VerticalAlignment = VerticalAlignment.Center;
                    PointHor200.HorizontalAlignment = HorizontalAlignment.Left;
                    PointHor240.VerticalAlignment = VerticalAlignment.Center;
                    PointHor240.HorizontalAlignment = HorizontalAlignment.Left;
                    PointHor280.VerticalAlignment = VerticalAlignment.Center;
                    PointHor280.HorizontalAlignment = HorizontalAlignment.Left;
                    PointHor320.VerticalAlignment = VerticalAlignment.Center;
                    PointHor320.HorizontalAlignment = HorizontalAlignment.Left;
                    PointHor360.VerticalAlignment = VerticalAlignment.Center;
                    PointHor360.HorizontalAlignment = HorizontalAlignment.Left;
                    PointHor400.VerticalAlignment = VerticalAlignment.Center;
                    PointHor400.HorizontalAlignment = HorizontalAlignment.Left;
                    PointHor440.VerticalAlignment = VerticalAlignment.Center;
                    PointHor440.HorizontalAlignment = HorizontalAlignment.Left;


                    // The grid goes on Canvas4Image1_2, not on the canvas DrawCrossPoint uses, so
                    // clearing the grid leaves the crosses in place.
                    _mainwindow.Canvas4Image1_2.Children.Add(PointHor40);
                    _mainwindow.Canvas4Image1_2.Children.Add(PointHor80);
                    _mainwindow.Canvas4Image1_2.Children.Add(PointHor120);
                    _mainwindow.Canvas4Image1_2.Children.Add(PointHor160);
                    _mainwindow.Canvas4Image1_2.Children.Add(PointHor200);
                    _mainwindow.Canvas4Image1_2.Children.Add(PointHor240);
                    _mainwindow.Canvas4Image1_2.Children.Add(PointHor280);
                    _mainwindow.Canvas4Image1_2.Children.Add(PointHor320);
                    _mainwindow.Canvas4Image1_2.Children.Add(PointHor360);
                    _mainwindow.Canvas4Image1_2.Children.Add(PointHor400);
                    _mainwindow.Canvas4Image1_2.Children.Add(PointHor440);


                    // Eleven vertical lines at x = 20, 80, ..., 620, spaced 60 apart and offset by
                    // 20, each spanning y from 0 to 480.
                    System.Windows.Shapes.Line PointVer20 = new System.Windows.Shapes.Line();
                    System.Windows.Shapes.Line PointVer80 = new System.Windows.Shapes.Line();
                    System.Windows.Shapes.Line PointVer140 = new System.Windows.Shapes.Line();
                    System.Windows.Shapes.Line PointVer200 = new System.Windows.Shapes.Line();
                    System.Windows.Shapes.Line PointVer260 = new System.Windows.Shapes.Line();
                    System.Windows.Shapes.Line PointVer320 = new System.Windows.Shapes.Line();
                    System.Windows.Shapes.Line PointVer380 = new System.Windows.Shapes.Line();
                    System.Windows.Shapes.Line PointVer440 = new System.Windows.Shapes.Line();
                    System.Windows.Shapes.Line PointVer500 = new System.Windows.Shapes.Line();
                    System.Windows.Shapes.Line PointVer560 = new System.Windows.Shapes.Line();
                    System.Windows.Shapes.Line PointVer620 = new System.Windows.Shapes.Line();

                    PointVer20.Stroke = System.Windows.Media.Brushes.Silver;
                    PointVer20.Y1 = 0;
                    PointVer20.Y2 = 480;
                    PointVer20.X1 = 20;
                    PointVer20.X2 = 20;
                    PointVer20.StrokeThickness = 0.5;

                    PointVer80.Stroke = System.Windows.Media.Brushes.Silver;
                    PointVer80.Y1 = 0;
                    PointVer80.Y2 = 480;
                    PointVer80.X1 = 80;
                    PointVer80.X2 = 80;
                    PointVer80.StrokeThickness = 0.5;

                    PointVer140.Stroke = System.Windows.Media.Brushes.Silver;
                    PointVer140.Y1 = 0;
                    PointVer140.Y2 = 480;
                    PointVer140.X1 = 140;
                    PointVer140.X2 = 140;
                    PointVer140.StrokeThickness = 0.5;

                    PointVer200.Stroke = System.Windows.Media.Brushes.Silver;
                    PointVer200.Y1 = 0;
                    PointVer200.Y2 = 480;
                    PointVer200.X1 = 200;
                    PointVer200.X2 = 200;
                    PointVer200.StrokeThickness = 0.5;

                    PointVer260.Stroke = System.Windows.Media.Brushes.Silver;
                    PointVer260.Y1 = 0;
                    PointVer260.Y2 = 480;
                    PointVer260.X1 = 260;
                    PointVer260.X2 = 260;
                    PointVer260.StrokeThickness = 0.5;

                    PointVer320.Stroke = System.Windows.Media.Brushes.Silver;
                    PointVer320.Y1 = 0;
                    PointVer320.Y2 = 480;
                    PointVer320.X1 = 320;
                    PointVer320.X2 = 320;
                    PointVer320.StrokeThickness = 0.5;

                    PointVer380.Stroke = System.Windows.Media.Brushes.Silver;
                    PointVer380.Y1 = 0;
                    PointVer380.Y2 = 480;
                    PointVer380.X1 = 380;
                    PointVer380.X2 = 380;
                    PointVer380.StrokeThickness = 0.5;

                    PointVer440.Stroke = System.Windows.Media.Brushes.Silver;
                    PointVer440.Y1 = 0;
                    PointVer440.Y2 = 480;
                    PointVer440.X1 = 440;
                    PointVer440.X2 = 440;
                    PointVer440.StrokeThickness = 0.5;

                    PointVer500.Stroke = System.Windows.Media.Brushes.Silver;
                    PointVer500.Y1 = 0;
                    PointVer500.Y2 = 480;
                    PointVer500.X1 = 500;
                    PointVer500.X2 = 500;
                    PointVer500.StrokeThickness = 0.5;

                    PointVer560.Stroke = System.Windows.Media.Brushes.Silver;
                    PointVer560.Y1 = 0;
                    PointVer560.Y2 = 480;
                    PointVer560.X1 = 560;
                    PointVer560.X2 = 560;
                    PointVer560.StrokeThickness = 0.5;

                    PointVer620.Stroke = System.Windows.Media.Brushes.Silver;
                    PointVer620.Y1 = 0;
                    PointVer620.Y2 = 480;
                    PointVer620.X1 = 620;
                    PointVer620.X2 = 620;
                    PointVer620.StrokeThickness = 0.5;


                    PointVer20.VerticalAlignment = VerticalAlignment.Center;
                    PointVer20.HorizontalAlignment = HorizontalAlignment.Left;
                    PointVer80.VerticalAlignment = VerticalAlignment.Center;
                    PointVer80.HorizontalAlignment = HorizontalAlignment.Left;
                    PointVer140.VerticalAlignment = VerticalAlignment.Center;
                    PointVer140.HorizontalAlignment = HorizontalAlignment.Left;
                    PointVer200.VerticalAlignment = VerticalAlignment.Center;
                    PointVer200.HorizontalAlignment = HorizontalAlignment.Left;
                    PointVer260.VerticalAlignment = VerticalAlignment.Center;
                    PointVer260.HorizontalAlignment = HorizontalAlignment.Left;
                    PointVer320.VerticalAlignment = VerticalAlignment.Center;
                    PointVer320.HorizontalAlignment = HorizontalAlignment.Left;
                    PointVer380.VerticalAlignment = VerticalAlignment.Center;
                    PointVer380.HorizontalAlignment = HorizontalAlignment.Left;
                    PointVer440.VerticalAlignment = VerticalAlignment.Center;
                    PointVer440.HorizontalAlignment = HorizontalAlignment.Left;
                    PointVer500.VerticalAlignment = VerticalAlignment.Center;
                    PointVer500.HorizontalAlignment = HorizontalAlignment.Left;
                    PointVer560.VerticalAlignment = VerticalAlignment.Center;
                    PointVer560.HorizontalAlignment = HorizontalAlignment.Left;
                    PointVer620.VerticalAlignment = VerticalAlignment.Center;
                    PointVer620.HorizontalAlignment = HorizontalAlignment.Left;


                    _mainwindow.Canvas4Image1_2.Children.Add(PointVer20);
                    _mainwindow.Canvas4Image1_2.Children.Add(PointVer80);
                    _mainwindow.Canvas4Image1_2.Children.Add(PointVer140);
                    _mainwindow.Canvas4Image1_2.Children.Add(PointVer200);
                    _mainwindow.Canvas4Image1_2.Children.Add(PointVer260);
                    _mainwindow.Canvas4Image1_2.Children.Add(PointVer320);
                    _mainwindow.Canvas4Image1_2.Children.Add(PointVer380);
                    _mainwindow.Canvas4Image1_2.Children.Add(PointVer440);
                    _mainwindow.Canvas4Image1_2.Children.Add(PointVer500);
                    _mainwindow.Canvas4Image1_2.Children.Add(PointVer560);
                    _mainwindow.Canvas4Image1_2.Children.Add(PointVer620);
                }
                else _mainwindow.Canvas4Image1_2.Children.Clear();
            }


            //Function Called When Mouse is pressed ()
            public void PointToSkelTrans(object point, object index)
            {
                // point must box a System.Windows.Point and index an int, otherwise these casts
                // throw InvalidCastException; the position must lie inside the 640x480 depth image
                // in pixels.
                Point pos = (Point)point;
                // H_Index is the 1-based data-grid row that SendtoGUI fills; e.g. 1 writes
                // ListDataGrid1Cords[0].
                int H_Index = (int)index;
                Coordinates MCCords = null;
                Coordinates EndCords = null;
                bool EndFlag = false;
                // Reused for every read; only its X, Y and Depth fields are set.
                DepthImagePoint dePoint = new DepthImagePoint();    //define a position
                SkeletonPoint sPoint = new SkeletonPoint();         //define a skelpos

                //Trackingklasse
                PointDetection OnePointTracking = new PointDetection(15, 0.15, 50, true); //params: max acc, threshhold,buffer and bool to decide if ddata is waited for
                // ProcessBuffer runs on its own thread while the loop below feeds it; the thread
                // starts before the first coordinate is sent.
                Thread TrackingThread = new Thread(OnePointTracking.ProcessBuffer); // Thread for Motioncaputre                  
                TrackingThread.Start();

                // Re-reads the same clicked pixel about once a frame as new frames replace
                // Depthpixel. It gives up once there has been no frame, or no known depth at that
                // pixel, for 30 reads in a row (about a second); the row then keeps no Kinect
                // coordinates.
                int unknownreads = 0;
                while (!EndFlag && unknownreads < 30)
                {
                    // Taken once per read, so both lookups below use the same frame even if the
                    // handler swaps Depthpixel in between.
                    DepthImagePixel[] depthpixel = Depthpixel;
                    // The index is x + y * 640 after rounding each coordinate; e.g. (100.6, 50.2)
                    // gives 101 + 50 * 640 = 32,101.
                    if (depthpixel != null && depthpixel[Convert.ToInt16(pos.X) + Convert.ToInt16(pos.Y) * 640].IsKnownDepth == true)
                    {
                        unknownreads = 0;
                        // Depth is in millimetres as the sensor reports it; X and Y are the same
                        // rounded pixel used for the lookup.
                        dePoint.Depth = depthpixel[Convert.ToInt16(pos.X) + Convert.ToInt16(pos.Y) * 640].Depth;
                        dePoint.X = Convert.ToInt16(pos.X);
                        dePoint.Y = Convert.ToInt16(pos.Y);

                        //Kameracoordinate in Skeletoncoordinate umwandeln
                        sPoint = KinSensor.CoordinateMapper.MapDepthPointToSkeletonPoint(DepthImageFormat.Resolution640x480Fps30, dePoint);
                        MCCords = new Coordinates("MCP", 3, sPoint.X, sPoint.Y, sPoint.Z, 0, 0, 0, 0, 0); //3-dimensional
                        OnePointTracking.SendNewCoordinates(MCCords);                  //sende Daten in das Mocap Objekt
                        EndCords = OnePointTracking.ReceiveEndPointCoordinates();      //Empfange Endkoordinaten vom Mocap- Objekt
                        // The loop keeps sending the same pixel's newest depth until the worker
                        // reports an end; EndCords holds whatever the last call returned.
                        EndFlag = OnePointTracking.ReceiveEndPointStatus();            //Endflag zum Schließen der While- Schleife          
                    }
                    else
                    {
                        unknownreads++;
                    }
                    Thread.Sleep(33); // about one depth frame
                } // aus dem while rauskommen;
                // Only a finished measurement reaches the grid; after 30 misses in a row without
                // an end, nothing is written.
                if (EndFlag)
                {
                    SendtoGUI(MCCords, EndCords, H_Index);
                }
                // Abort raises ThreadAbortException in the worker to end ProcessBuffer, whether or
                // not it has finished.
                TrackingThread.Abort();
                System.Threading.Thread.Sleep(1000); // one second pause

            }

            //Function for the Datagrid- Update
            public void SendtoGUI(Coordinates MCCordsSend, Coordinates MCDetEndCords, int Indexnumber)
            {
                // All window access sits inside this delegate because it runs on the window's UI
                // thread, while the caller is the waiting loop of PointToSkelTrans.
                System.Windows.Forms.MethodInvoker SendMessage = delegate
                {
                    // Output() is called on the end coordinates, so they must not be null here.
                    this._mainwindow.TextBlock_FilterKinect.Text = MCDetEndCords.Output(); //Message
                    // Indexnumber is 1-based; 0 or a number past the list count throws inside the
                    // delegate.
                    this._mainwindow.ListDataGrid1Cords[Indexnumber - 1].KinectKameraCords = MCDetEndCords; //hier die Abspeicherung der KameraKords in der Liste
                    // Items.Refresh re-reads the rows, so the changed KinectKameraCords shows
                    // without the list being replaced.
                    this._mainwindow.DataGrid1PointCoordinates.Items.Refresh(); // DataGrid Refresh
                };
                // Invoke waits until the UI thread has run the delegate, so the caller goes on
                // only after the grid is updated.
                this._mainwindow.Dispatcher.Invoke(SendMessage); //invoking on the mainwindow
            }
    }
}
