using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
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
            ftpServer = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m pyftpdlib -i 127.0.0.1 -p " + port + " -w -d " + folder + " -u user -P secret")
                { UseShellExecute = false, RedirectStandardError = true });
            ftpServer.BeginErrorReadLine();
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
            new Random(1).NextBytes(data);
            string upload = Path.Combine(folder, "upload.bin");
            string download = Path.Combine(folder, "download.bin");
            File.WriteAllBytes(upload, data);

            FtpClient uploader = new FtpClient("127.0.0.1", port, "user", "secret", TimeSpan.FromSeconds(10));
            uploader.UploadFile("remote.bin", upload);
            uploader.Close();
            FtpClient downloader = new FtpClient("127.0.0.1", port, "user", "secret", TimeSpan.FromSeconds(10));
            downloader.DownloadFile("remote.bin", download);
            downloader.Close();

            Assert.Equal(data, File.ReadAllBytes(download));
        }

        [Fact]
        public void WrongPasswordThrows()
        {
            FtpClient client = new FtpClient("127.0.0.1", port, "user", "wrong", TimeSpan.FromSeconds(10));
            Assert.Throws<FtpClient.FtpClientException>(() => client.DownloadFile("remote.bin", Path.Combine(folder, "x")));
            client.Close();
        }
    }
}
