// Stand-in for the game's online scores server (the real one can't be had), on loopback.
using System;
using System.Globalization;
using System.Threading;

namespace ScoreboardStandIn
{
    public static class Program
    {
        public static int Main()
        {
            string secret = Environment.GetEnvironmentVariable("SCOREBOARD_SECRET");
            string portText = Environment.GetEnvironmentVariable("SCOREBOARD_PORT");
            int port = 5123;
            if (string.IsNullOrEmpty(secret))
            {
                Console.Error.WriteLine("SCOREBOARD_SECRET must be set to the game's score secret");
                return 2;
            }
            if (!string.IsNullOrEmpty(portText) && !int.TryParse(portText, NumberStyles.None, CultureInfo.InvariantCulture, out port))
            {
                Console.Error.WriteLine("SCOREBOARD_PORT is not a port number: " + portText);
                return 2;
            }
            using (ManualResetEventSlim done = new ManualResetEventSlim(false))
            using (ScoreServer server = new ScoreServer(port, secret))
            {
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; done.Set(); };
                server.Start();
                Console.WriteLine("scoreboard listening on http://127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture));
                // Redirected or a terminal alike, the end of standard input ends the server.
                new Thread(() => { while (Console.In.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
                done.Wait();
            }
            return 0;
        }
    }
}
