// Stand-in for the Kinect for Windows SDK (assembly Microsoft.Kinect): no registry serves it and
// these machines have no sensor. It holds only the members that src/KinectControl.cs calls and
// shows one synthetic scene, a wall at 2000 mm with a box 600 mm nearer in the middle, seen by a
// 640x480 pinhole camera.
using System;
using System.Collections.ObjectModel;
using System.Threading;

namespace Microsoft.Kinect
{
    public enum KinectStatus { Disconnected, Connected }

    public enum DepthImageFormat { Resolution640x480Fps30 }

    public enum ColorImageFormat { RgbResolution640x480Fps30, InfraredResolution640x480Fps30 }

    public class KinectSensor
    {
        public static readonly ReadOnlyCollection<KinectSensor> KinectSensors =
            new ReadOnlyCollection<KinectSensor>(new[] { new KinectSensor() });

        private Timer frameTimer;
        private int framePending;

        /// <summary>
        /// Always Connected in this stub, unlike the SDK, where the status follows whether a sensor
        /// is attached and powered.
        /// </summary>
        public KinectStatus Status => KinectStatus.Connected;
        public ColorImageStream ColorStream { get; } = new ColorImageStream();
        public DepthImageStream DepthStream { get; } = new DepthImageStream();
        public SkeletonStream SkeletonStream { get; } = new SkeletonStream();
        public KinectAudioSource AudioSource { get; } = new KinectAudioSource();
        public CoordinateMapper CoordinateMapper { get; } = new CoordinateMapper();

        public event EventHandler<AllFramesReadyEventArgs> AllFramesReady;

        /// <summary> Raises AllFramesReady about 30 times a second on the caller's synchronization context </summary>
        public void Start()
        {
            var context = SynchronizationContext.Current;
            Stop();
            frameTimer = new Timer(state =>
            {
                // At most one frame waits on the context, so a slow handler does not pile them up.
                if (Interlocked.Exchange(ref framePending, 1) == 1)
                {
                    return;
                }
                SendOrPostCallback raise = ignored =>
                {
                    framePending = 0;
                    if (frameTimer != null)
                    {
                        AllFramesReady?.Invoke(this, new AllFramesReadyEventArgs(this));
                    }
                };
                if (context != null)
                {
                    context.Post(raise, null);
                }
                else
                {
                    raise(null);
                }
            }, null, 0, 33);
        }

        public void Stop()
        {
            frameTimer?.Dispose();
            frameTimer = null;
        }

        /// <summary> Depth in mm of the synthetic scene at a pixel </summary>
        internal static short SceneDepth(int x, int y)
        {
            return (short)(x >= 220 && x < 420 && y >= 140 && y < 340 ? 1400 : 2000);
        }
    }

    public class ColorImageStream
    {
        internal ColorImageFormat Format = ColorImageFormat.RgbResolution640x480Fps30;
        internal bool IsEnabled;

        public void Enable()
        {
            Enable(ColorImageFormat.RgbResolution640x480Fps30);
        }

        public void Enable(ColorImageFormat format)
        {
            Format = format;
            IsEnabled = true;
        }
    }

    public class DepthImageStream
    {
        internal bool IsEnabled;

        /// <summary>
        /// The format argument is ignored here, unlike the SDK, which sets the stream to that
        /// format; this stub's depth frames are always 640x480.
        /// </summary>
        public void Enable(DepthImageFormat format)
        {
            IsEnabled = true;
        }
    }

    public class SkeletonStream
    {
        /// <summary>
        /// Empty in this stub, so no skeleton tracking ever runs and depth pixels always carry
        /// player index 0, unlike the SDK, where this turns on skeleton tracking.
        /// </summary>
        public void Enable()
        {
        }
    }

    public class KinectAudioSource
    {
        /// <summary>
        /// Empty in this stub, unlike the SDK, where this stops audio capture from the sensor's
        /// microphones.
        /// </summary>
        public void Stop()
        {
        }
    }

    public class AllFramesReadyEventArgs : EventArgs
    {
        private readonly KinectSensor sensor;

        internal AllFramesReadyEventArgs(KinectSensor sensor)
        {
            this.sensor = sensor;
        }

        public DepthImageFrame OpenDepthImageFrame()
        {
            return sensor.DepthStream.IsEnabled ? new DepthImageFrame() : null;
        }

        public ColorImageFrame OpenColorImageFrame()
        {
            return sensor.ColorStream.IsEnabled ? new ColorImageFrame(sensor.ColorStream.Format) : null;
        }
    }

    public class DepthImageFrame : IDisposable
    {
        public const int PlayerIndexBitmask = 7;
        public const int PlayerIndexBitmaskWidth = 3;

        public int Width => 640;
        public int Height => 480;
        public int PixelDataLength => Width * Height;

        /// <summary> Depth in mm shifted past the player index bits, player index 0 </summary>
        public void CopyPixelDataTo(short[] pixelData)
        {
            for (var i = 0; i < PixelDataLength; i++)
            {
                pixelData[i] = (short)(KinectSensor.SceneDepth(i % Width, i / Width) << PlayerIndexBitmaskWidth);
            }
        }

        public void CopyDepthImagePixelDataTo(DepthImagePixel[] depthPixels)
        {
            for (var i = 0; i < PixelDataLength; i++)
            {
                depthPixels[i] = new DepthImagePixel { Depth = KinectSensor.SceneDepth(i % Width, i / Width) };
            }
        }

        public void Dispose()
        {
        }
    }

    public class ColorImageFrame : IDisposable
    {
        private readonly ColorImageFormat format;

        internal ColorImageFrame(ColorImageFormat format)
        {
            this.format = format;
        }

        public int Width => 640;
        public int Height => 480;
        /// <summary> Bgr32 for the RGB format, Gray16 for infrared </summary>
        public int BytesPerPixel => format == ColorImageFormat.InfraredResolution640x480Fps30 ? 2 : 4;
        public int PixelDataLength => Width * Height * BytesPerPixel;

        /// <summary> Nearer parts of the scene are brighter </summary>
        public void CopyPixelDataTo(byte[] pixelData)
        {
            for (var i = 0; i < Width * Height; i++)
            {
                var brightness = (byte)(255 - (KinectSensor.SceneDepth(i % Width, i / Width) - 1000) / 8);
                if (BytesPerPixel == 2)
                {
                    pixelData[2 * i] = 0;
                    pixelData[2 * i + 1] = brightness;
                }
                else
                {
                    pixelData[4 * i] = (byte)(brightness / 2);
                    pixelData[4 * i + 1] = brightness;
                    pixelData[4 * i + 2] = brightness;
                    pixelData[4 * i + 3] = 0;
                }
            }
        }

        public void Dispose()
        {
        }
    }

    public struct DepthImagePixel
    {
        public short Depth { get; set; }
        public bool IsKnownDepth => Depth > 0;
    }

    public struct DepthImagePoint
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Depth { get; set; }
    }

    public struct SkeletonPoint
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
    }

    /// <summary> Pinhole model of the 640x480 depth camera: X to the right, Y up, metres </summary>
    public class CoordinateMapper
    {
        /// <summary>
        /// A fixed focal length in pixels about the centre (320, 240), unlike the SDK, which maps
        /// with the sensor's own calibration; for example, pixel (891, 240) at 1000 mm maps to X =
        /// (891 - 320) * 1 / 571 = 1 m.
        /// </summary>
        private const float FocalLength = 571f;

        public SkeletonPoint MapDepthPointToSkeletonPoint(DepthImageFormat format, DepthImagePoint depthPoint)
        {
            var z = depthPoint.Depth / 1000f;
            return new SkeletonPoint
            {
                X = (depthPoint.X - 320) * z / FocalLength,
                Y = (240 - depthPoint.Y) * z / FocalLength,
                Z = z
            };
        }

        public void MapDepthFrameToSkeletonFrame(DepthImageFormat format, DepthImagePixel[] depthPixels, SkeletonPoint[] skeletonPoints)
        {
            for (var i = 0; i < depthPixels.Length; i++)
            {
                skeletonPoints[i] = MapDepthPointToSkeletonPoint(format,
                    new DepthImagePoint { X = i % 640, Y = i / 640, Depth = depthPixels[i].Depth });
            }
        }
    }
}
