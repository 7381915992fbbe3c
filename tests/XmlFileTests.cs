/*
 * Round-trips project data through DataContractSerializer in memory, as saving and loading a file
 * does. A Matrix's ElementMatrix must rebuild exactly the same VTK matrix, and a list of
 * DataGridCords rows must keep its count, map points and coordinates, with a coordinate that was
 * never set still null.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Xunit;

namespace CameraRegistrationSystem_1._0.Tests
{
    public class XmlFileTests
    {
        private static object WriteAndRead<T>(T value)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                // Rewound because writing leaves the position at the end of the stream, where
                // ReadObject would find nothing to read.
                stream.Position = 0;
                return serializer.ReadObject(stream);
            }
        }

        [Fact]
        public void SavedMatrixLoadsAsTheSameVtkMatrix()
        {
            // "Mittelpunkt speichern" writes the centre's elements, "Mittelpunkt laden" reads them.
            var centre = new Matrix();
            // The quaternion (0.5, 0.5, 0.5, 0.5) has unit length and is a 120-degree turn about
            // (1, 1, 1), so the rotation part is not the identity.
            centre.CordstoMatrix(new Coordinates("CTP", 2, 1.5, -2.25, 3000, 0.5, 0.5, 0.5, 0.5, 0));

            var loaded = ((MatrixInElements)WriteAndRead(centre.ElementMatrix)).ElementsToVTKMatrix4x4();

            for (var row = 0; row < 4; row++)
            {
                for (var column = 0; column < 4; column++)
                {
                    // Exact comparison, so every double must come back from the XML text
                    // unchanged.
                    Assert.Equal(centre.CordMatrix.GetElement(row, column), loaded.GetElement(row, column));
                }
            }
        }

        [Fact]
        public void SavedPointTableLoadsWithItsPointsAndCoordinates()
        {
            var table = new List<DataGridCords>
            {
                new DataGridCords
                {
                    MapPointCords = new System.Windows.Point(320, 240.5),
                    KinectKameraCords = new Coordinates("EDC", 3, 0.1, 0.2, 1.4, 0, 0, 0, 0, 0.001),
                    TrackingKameraCords = new Coordinates("Tool", 1, 100, 200, 1400, 1, 0, 0, 0, 0.2)
                },
                new DataGridCords { MapPointCords = new System.Windows.Point(10, 20) }
            };

            var loaded = (List<DataGridCords>)WriteAndRead(table);

            Assert.Equal(2, loaded.Count);
            Assert.Equal(table[0].MapPointCoordinates, loaded[0].MapPointCoordinates);
            Assert.Equal(table[0].KinectKameraCoordinates, loaded[0].KinectKameraCoordinates);
            Assert.Equal(table[0].TrackingKameraCoordinates, loaded[0].TrackingKameraCoordinates);
            // The second row sets only its map point, so its Kinect coordinates must load as null
            // rather than as a default object.
            Assert.Equal(new System.Windows.Point(10, 20), loaded[1].MapPointCords);
            Assert.Null(loaded[1].KinectKameraCords);
        }
    }
}
