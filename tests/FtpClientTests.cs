/*
 * Exercises FtpClient against real and scripted FTP servers on the loopback address. Each test
 * instance picks a free port and creates a random temp folder. It then starts pyftpdlib serving
 * that folder, and the constructor blocks until the port accepts TCP connections. Dispose kills
 * the process and deletes the folder with its files. One test round-trips random bytes. Another
 * drives a hand-written server thread through a fixed reply script. The third checks the failure
 * on a bad login.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace i4ClientCore.Tests
{
    /// <summary>
    /// Runs against Debian's pyftpdlib on 127.0.0.1, started for each test.
    /// </summary>
    public class FtpClientTests : IDisposable
    {
        private readonly int port = ServerTests.FreePort();
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly Process ftpServer;

        public FtpClientTests()
        {
            Directory.CreateDirectory(folder);
            // -w grants write access, -d makes the test folder the served root, and -u and -P set
            // the only login the server accepts.
            ftpServer = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m pyftpdlib -i 127.0.0.1 -p " + port + " -w -d " + folder + " -u user -P secret")
                { UseShellExecute = false, RedirectStandardError = true });
            // Reading the redirected standard error drains the pipe, so the server does not block
            // once its log output fills the buffer.
            ftpServer.BeginErrorReadLine();
            // WaitFor retries up to 100 times, 50 ms apart (about five seconds). Each probe opens
            // and closes a plain TCP connection, and a refused connect counts as not ready yet.
            Assert.True(ServerTests.WaitFor(() =>
            {
                try { new TcpClient("127.0.0.1", port).Close(); return true; }
                catch (SocketException) { return false; }
            }));
        }

        public void Dispose()
        {
            ftpServer.Kill();
            ftpServer.WaitForExit();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void UploadedFileDownloadsWithSameBytes()
        {
            byte[] data = new byte[10000];
            // Seed 1 gives the same 10000 bytes on every run, so a failure can be reproduced.
            new Random(1).NextBytes(data);
            string upload = Path.Combine(folder, "upload.bin");
            string download = Path.Combine(folder, "download.bin");
            File.WriteAllBytes(upload, data);

            // Upload and download use separate clients, and the uploader is closed before the
            // downloader logs in, so the download reads the file as stored on the server.
            FtpClient uploader = new FtpClient("127.0.0.1", port, "user", "secret", TimeSpan.FromSeconds(10));
            uploader.UploadFile("remote.bin", upload);
            uploader.Close();
            FtpClient downloader = new FtpClient("127.0.0.1", port, "user", "secret", TimeSpan.FromSeconds(10));
            downloader.DownloadFile("remote.bin", download);
            downloader.Close();

            Assert.Equal(data, File.ReadAllBytes(download));
        }

        /// <summary>
        /// A scripted server that sends the 150 and the 226 of RETR in one write.
        /// </summary>
        [Fact]
        public void DownloadTakesOpeningAndClosingRepliesFromOneRead()
        {
            // Port 0 lets the system choose free ports for both the control and the data listener.
            TcpListener control = new TcpListener(IPAddress.Loopback, 0);
            TcpListener data = new TcpListener(IPAddress.Loopback, 0);
            control.Start();
            data.Start();
            int dataPort = ((IPEndPoint)data.LocalEndpoint).Port;
            Thread server = new Thread(() =>
            {
                using (TcpClient peer = control.AcceptTcpClient())
                {
                    StreamReader commands = new StreamReader(peer.GetStream(), Encoding.ASCII);
                    Action<string> reply = text => peer.GetStream().Write(Encoding.ASCII.GetBytes(text), 0, text.Length);
                    reply("220 Ready\r\n");
                    // Each fixed answer is sent after one command line is read, whatever that line
                    // is. The replies fit USER, PASS, TYPE and PASV in that order. The 227 reply
                    // names the data port as a high and a low byte: for port 50000 that is 195,80
                    // (195*256+80).
                    foreach (string answer in new[] { "331 Password\r\n", "230 Logged in\r\n", "200 Binary\r\n",
                        "227 Passive (127,0,0,1," + dataPort / 256 + "," + dataPort % 256 + ")\r\n" })
                    {
                        commands.ReadLine();
                        reply(answer);
                    }
                    // The data connection is accepted first, and the next command line, the RETR,
                    // is read after it. The five bytes are then sent, and the using block closes
                    // the data socket before any control reply goes out.
                    using (TcpClient dataClient = data.AcceptTcpClient())
                    {
                        commands.ReadLine();
                        dataClient.GetStream().Write(Encoding.ASCII.GetBytes("small"), 0, 5);
                    }
                    // Both replies leave in one write, so the client must take the 150 and the 226
                    // from the same read and still finish the download.
                    reply("150 Opening\r\n226 Done\r\n");
                }
            });
            // A background thread cannot keep the test process alive if the client never gets as
            // far as the script expects.
            server.IsBackground = true;
            server.Start();
            string download = Path.Combine(folder, "small.txt");

            FtpClient client = new FtpClient("127.0.0.1", ((IPEndPoint)control.LocalEndpoint).Port, "user", "secret", TimeSpan.FromSeconds(10));
            // The finally block closes the client and stops both listeners even when the download
            // throws.
            try
            {
                client.DownloadFile("small.txt", download);
            }
            finally
            {
                client.Close();
                control.Stop();
                data.Stop();
            }

            Assert.Equal("small", File.ReadAllText(download));
        }

        [Fact]
        public void WrongPasswordThrows()
        {
            // The constructor is outside Assert.Throws, so the test passes only if the rejected
            // login surfaces from the DownloadFile call.
            FtpClient client = new FtpClient("127.0.0.1", port, "user", "wrong", TimeSpan.FromSeconds(10));
            Assert.Throws<FtpClient.FtpClientException>(() => client.DownloadFile("remote.bin", Path.Combine(folder, "x")));
            client.Close();
        }
    }
}
