/*
 * Tests Server end to end over loopback TCP. Each test instance starts a server with ASCII
 * encoding on a free port, and Dispose stops it. Exchange writes one CRLF-terminated line and
 * reads a fixed number of reply bytes. WaitFor polls a condition, because connections are accepted
 * and dropped on other threads. FreePort and WaitFor are also used by the other test classes.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace i4ClientCore.Tests
{
    public class ServerTests : IDisposable
    {
        private readonly int port = FreePort();
        private readonly Server server;

        public ServerTests()
        {
            server = new Server(port, Encoding.ASCII);
            server.Start();
        }

        public void Dispose()
        {
            server.Stop();
        }

        [Fact]
        public void CommandWithQuotedArgumentReachesHostAndPeerGetsOK()
        {
            CommandEventArgs received = null;
            // The handler runs on the socket's thread. The OK reading back proves it ran before
            // received is inspected.
            server.CommandReceived += (sender, e) => { received = e; ((ClientSocket)sender).SendOK(); };
            using (TcpClient client = new TcpClient("127.0.0.1", port))
                Assert.Equal("OK", Exchange(client, "?callpgm \"C:\\My Dir\\a.exe\" x", 2));

            // The test expects the leading '?' to come back as WaitForExecution and the name
            // upper-cased as CALLPGM.
            Assert.Equal(CommandType.Callpgm, received.CommandType);
            Assert.Equal("CALLPGM", received.Command.CommandName);
            Assert.Equal(new[] { "\"C:\\My Dir\\a.exe\"", "x" }, received.Command.Arguments);
            Assert.True(received.Command.WaitForExecution);
        }

        /// <summary>
        /// Each reply is ER, three digits, then the message, and the digits give the message
        /// length: "hi there" has 8 characters, so ER008. "3" is NotSupported because
        /// GetCommandType compares member names only, never numbers.
        /// </summary>
        [Theory]
        [InlineData("ECHO hi there", "ER008hi there")]
        [InlineData("", "ER013Empty command")]
        [InlineData("FOO", "ER028Command FOO is not supported")]
        [InlineData("3", "ER026Command 3 is not supported")]
        public void AnsweredCommandsBringBackErrorReply(string line, string reply)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", port))
                Assert.Equal(reply, Exchange(client, line, reply.Length));
        }

        [Fact]
        public void DisconnectedPeerLeavesClientSockets()
        {
            TcpClient client = new TcpClient("127.0.0.1", port);
            // Accepting happens on a callback thread, so the count is polled rather than read
            // once.
            Assert.True(WaitFor(() => server.ClientSockets.Count == 1));
            client.Close();
            // The server removes the socket only after it sees the peer's close, which is again
            // asynchronous.
            Assert.True(WaitFor(() => server.ClientSockets.Count == 0));
        }

        [Fact]
        public void StopClosesConnectedPeers()
        {
            using (TcpClient client = new TcpClient("127.0.0.1", port))
            {
                Assert.True(WaitFor(() => server.ClientSockets.Count == 1));
                server.Stop();
                // A Read of 0 bytes means the server closed the connection. The timeout turns a
                // socket left open into an IOException instead of a hang.
                client.GetStream().ReadTimeout = 5000;
                Assert.Equal(0, client.GetStream().Read(new byte[1], 0, 1));
            }
        }

        [Fact]
        public void PortInUseRaisesCriticalException()
        {
            ExceptionThrownEventArgs thrown = null;
            // The fixture's server already holds this port, so Bind fails. Start catches the
            // failure and raises ExceptionThrown before returning, so thrown can be checked at
            // once.
            Server second = new Server(port, Encoding.ASCII);
            second.ExceptionThrown += (sender, e) => thrown = e;
            second.Start();

            Assert.Equal(ExceptionType.Critical, thrown.ExceptionType);
        }

        internal static int FreePort()
        {
            // Port 0 takes a free port from the system. The listener is stopped before the number
            // is returned, so the caller can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        internal static bool WaitFor(Func<bool> condition)
        {
            // At most 100 checks 50 ms apart (about five seconds). The result of one last check is
            // returned.
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(50);
            return condition();
        }

        /// <summary>
        /// Sends one CRLF line and reads the given number of reply bytes.
        /// </summary>
        private static string Exchange(TcpClient client, string line, int replyLength)
        {
            NetworkStream stream = client.GetStream();
            stream.ReadTimeout = 5000;
            byte[] data = Encoding.ASCII.GetBytes(line + "\r\n");
            stream.Write(data, 0, data.Length);
            byte[] reply = new byte[replyLength];
            // Read may return fewer bytes than asked for, so the loop reads until replyLength
            // bytes have arrived.
            for (int read = 0; read < replyLength; )
                read += stream.Read(reply, read, replyLength - read);
            return Encoding.ASCII.GetString(reply);
        }
    }
}
