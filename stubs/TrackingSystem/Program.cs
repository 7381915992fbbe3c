// Stand-in for the external tracking system that the program connects to on port 12345: these
// machines have none. It listens on 127.0.0.1 and streams the poses given on standard input, one
// line each ("name;vis;x;y;z;q0;qX;qY;qZ;err", "." as the decimal mark), to the one client.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TrackingSystem
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 12345;

            // The program reads its first pose 300 ms after connecting, so listening starts only
            // once a first pose is known.
            var latest = Console.ReadLine();
            if (latest == null)
            {
                Console.Error.WriteLine("No pose on standard input.");
                return 1;
            }
            var poses = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    poses.Add(line);
                }
            }) { IsBackground = true }.Start();

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.Error.WriteLine("Tracking system stand-in listening on 127.0.0.1:" + port);
            using (var client = listener.AcceptSocket())
            {
                listener.Stop();
                try
                {
                    // Every 50 ms the next pose read, or the latest again, until the client goes.
                    while (!(client.Poll(0, SelectMode.SelectRead) && client.Available == 0))
                    {
                        client.Send(Encoding.ASCII.GetBytes(latest.Trim() + "\n"));
                        Thread.Sleep(50);
                        if (poses.TryTake(out var next))
                        {
                            latest = next;
                        }
                    }
                }
                catch (SocketException)
                {
                }
            }
            return 0;
        }
    }
}
