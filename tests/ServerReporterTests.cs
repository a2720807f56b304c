using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace i4ClientCore.Tests
{
    public class ServerReporterTests
    {
        private ServerReporter.ReportingDoneEventArgs Report(int port, int retries)
        {
            ServerReporter.ReportingDoneEventArgs done = null;
            // The event may fire on another thread, so the event hands its arguments over and the
            // test thread waits on it.
            ManualResetEvent reported = new ManualResetEvent(false);
            ServerReporter reporter = new ServerReporter("127.0.0.1", port, "hello", retries, Encoding.ASCII);
            reporter.ReportingDone += (sender, e) => { done = e; reported.Set(); };
            reporter.Start();
            // No ReportingDone within 10000 ms fails the test instead of hanging it.
            Assert.True(reported.WaitOne(10000));
            return done;
        }

        [Fact]
        public void AnsweringHostReportsItsAnswer()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string received = null;
            Thread host = new Thread(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    // Exactly the five bytes of hello are read, looping because one Read may
                    // return fewer, before ACK is written back.
                    byte[] buffer = new byte[5];
                    for (int read = 0; read < buffer.Length; )
                        read += client.GetStream().Read(buffer, read, buffer.Length - read);
                    received = Encoding.ASCII.GetString(buffer);
                    client.GetStream().Write(Encoding.ASCII.GetBytes("ACK"), 0, 3);
                }
            });
            host.Start();

            // Three retries are allowed, but the single answered connection is enough for success.
            ServerReporter.ReportingDoneEventArgs done = Report(((IPEndPoint)listener.LocalEndpoint).Port, 3);
            host.Join();
            listener.Stop();

            Assert.True(done.Result);
            Assert.Equal("ACK", done.Response);
            Assert.Equal("hello", received);
        }

        [Fact]
        public void HostClosingWithoutAnswerReportsFailureAfterRetries()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int connections = 0;
            Thread host = new Thread(() =>
            {
                // The first connection is closed, the second one reset, both unanswered; a third
                // would wait unanswered.
                while (connections < 2)
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        // The five bytes are read before the connection is dropped, so the
                        // reporter's send completes first.
                        client.GetStream().Read(new byte[5], 0, 5);
                        // A linger option that is on with a zero timeout makes closing the socket
                        // send a reset instead of a normal shutdown.
                        if (++connections > 1)
                            client.Client.LingerState = new LingerOption(true, 0);
                    }
            });
            // If the reporter opened fewer than two connections, the accept loop would stay
            // blocked; a background thread then does not keep the process alive.
            host.IsBackground = true;
            host.Start();

            // With two retries the reporter must give up after exactly the two connections the
            // host counted.
            ServerReporter.ReportingDoneEventArgs done = Report(((IPEndPoint)listener.LocalEndpoint).Port, 2);
            listener.Stop();

            Assert.False(done.Result);
            Assert.Equal(2, connections);
        }

        [Fact]
        public void ClosedPortReportsFailure()
        {
            // FreePort returns a port its listener has just released, so the connect is refused.
            Assert.False(Report(ServerTests.FreePort(), 2).Result);
        }
    }
}
