/*
 * Runs PointDetection.ProcessBuffer on its own thread and feeds it samples through
 * SendNewCoordinates while polling its status methods from the test thread. A steady run of
 * samples must end in an "EDC" end point at the samples' position, and a jump past the distance
 * cutoff must drop the count of found samples without producing an end point.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace CameraRegistrationSystem_1._0.Tests
{
    public class PointDetectionTests
    {
        /// <summary>
        /// A background thread, so a ProcessBuffer loop that never returns does not keep the test
        /// process alive; 0.15 is the cutoff the jump test measures squared distance against.
        /// </summary>
        private static PointDetection Started(int minlength, bool onetime)
        {
            var detection = new PointDetection(minlength, 0.15, 10, onetime);
            new Thread(detection.ProcessBuffer) { IsBackground = true }.Start();
            return detection;
        }

        // Sends a new sample at x every millisecond until done holds or five seconds pass.
        private static void SendUntil(PointDetection detection, double x, Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            // The five-second cap keeps a failing test from hanging; the assertions after each
            // call then report the failure.
            while (!done() && clock.ElapsedMilliseconds < 5000)
            {
                detection.SendNewCoordinates(new Coordinates("MCP", 3, x, 0.2, 1.4, 0, 0, 0, 0, 0));
                Thread.Sleep(1);
            }
        }

        [Fact]
        public void SteadySamplesEndInAPointAtTheSamples()
        {
            var detection = Started(5, true);

            SendUntil(detection, 0.1, detection.ReceiveEndPointStatus);

            Assert.True(detection.ReceiveEndPointStatus());
            var end = detection.ReceiveEndPointCoordinates();
            Assert.Equal("EDC", end.bez);
            Assert.Equal(0.1, end.tX, 9);
            Assert.Equal(0.2, end.tY, 9);
            Assert.Equal(1.4, end.tZ, 9);
        }

        [Fact]
        public void JumpPastTheCutoffStartsTheCountAgain()
        {
            // A minimum length of 1000 keeps the run from ever completing within the test, so the
            // count can be watched rising and then falling.
            var detection = Started(1000, false);
            SendUntil(detection, 0.1, () => detection.ReceiveNumberfound() >= 5);
            Assert.True(detection.ReceiveNumberfound() >= 5);

            // A jump of 0.5 gives a squared distance of 0.25, past the cutoff of 0.15.
            SendUntil(detection, 0.6, () => detection.ReceiveNumberfound() < 5);

            Assert.True(detection.ReceiveNumberfound() < 5);
            Assert.False(detection.ReceiveEndPointStatus());
        }
    }
}
