using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System;

namespace i4ClientCore
{
    public class FtpClient
    {
        #region Helper Classes

        internal class FtpCommands
        {
            public const string User = "USER ";
            public const string Password = "PASS ";
            public const string ChangeWorkingDirectory = "CWD ";
            public const string Retrieve = "RETR ";
            public const string Store = "STOR ";
            public const string TypeI = "TYPE I";
            public const string Port = "PORT ";
            public const string Passive = "PASV";
            public const string Size = "SIZE ";
        }

        /// <summary>
        /// The constructor fills all of these. NewLine ends outgoing commands, RemoteNewLine splits
        /// and detects replies, and Timeout is in milliseconds.
        /// </summary>
        internal class InstanceSettings
        {
            public string Host;
            public int Port;
            public string UserName;
            public string Password;
            public Encoding TransferEncoding;
            public string NewLine;
            public string RemoteNewLine;
            public int BufferSize;
            public int Timeout;
        }

        /// <summary>
        /// LastLine and StatusCode are filled only when the reply code was one of the accepted
        /// ones. On a mismatch they are null and default, Failed is true, and Message still holds
        /// the whole reply for the error text.
        /// </summary>
        internal class SendAndCheckResult
        {
            public string LastLine;
            public string Message;
            public bool Failed;
            public FtpStatusCode StatusCode;
        }

        internal class ReceiveResponseResult
        {
            public string[] Lines;
            public string Message;
            public FtpStatusCode StatusCode;
        }

        public class FtpClientException : Exception
        {
            public FtpClientException(string message) : base(message) { }
        }

        #endregion

        #region Declarations

        private Socket _socket;
        /// <summary>
        /// Holds reply text received after the end of the previous reply. The next ReceiveResponse
        /// parses it before reading the socket again.
        /// </summary>
        private string _unread = string.Empty;
        /// <summary>
        /// Set only after the password is accepted, so a login that throws midway is retried in
        /// full on the next transfer.
        /// </summary>
        private bool _loggedIn;
        private InstanceSettings Settings;

        #endregion

        #region Constructor

        public FtpClient(string host, int port, string userName, string password, TimeSpan timeout)
        {
            var settings = new InstanceSettings();
            settings.BufferSize = 4 * 1024;
            settings.Host = host;
            settings.NewLine = "\r\n";
            settings.Password = password;
            settings.Port = port;
            settings.RemoteNewLine = "\r\n";
            // ASCII is used for encoding commands and decoding replies. File contents are copied
            // as raw bytes and never pass through this encoding.
            settings.TransferEncoding = Encoding.ASCII;
            settings.UserName = userName;
            // The timeout is truncated to whole milliseconds; for example, 30 seconds gives 30000.
            // It is applied to the control socket in LogIn and copied from there to each data
            // socket.
            settings.Timeout = (int)timeout.TotalMilliseconds;
            Settings = settings;
        }

        #endregion

        #region Properties

        public Encoding TransferEncoding
        {
            get { return Settings.TransferEncoding; }
            set { Settings.TransferEncoding = value; }
        }

        #endregion

        #region Methods

        public void DownloadFile(string remoteFilePath, string localFilePath)
        {
            LogIn();
            ChangeToBinaryMode();
            var passiveResponse = EnterPassiveMode();
            int port;
            // The data connection must be made to the address the server names in its 227 reply,
            // not to Settings.Host.
            var host = GetHostAndPortFromPasvResponse(passiveResponse, out port);
            var downloadSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            downloadSocket.SendTimeout = _socket.SendTimeout;
            downloadSocket.ReceiveTimeout = _socket.ReceiveTimeout;
            // The data socket is connected before RETR is sent, so the server finds the passive
            // connection already open when it starts the transfer.
            downloadSocket.Connect(host, port);
            var retrResult = SendAndCheck(string.Concat(FtpCommands.Retrieve, remoteFilePath), FtpStatusCode.OpeningData, FtpStatusCode.DataAlreadyOpen);
            ThrowIfFailed(retrResult, "Can't retreive file {0} : {1}", remoteFilePath);
            var buffer = new byte[Settings.BufferSize];
            bool received = false;
            // FileMode.Create truncates an existing local file of the same name.
            var localFile = new FileStream(localFilePath, FileMode.Create);
            do
            {
                // Blocks until data arrives or ReceiveTimeout passes. A return of zero means the
                // server closed the data connection, which marks the end of the file.
                int retCode = downloadSocket.Receive(buffer);
                if (retCode > 0)
                {
                    localFile.Write(buffer, 0, retCode);
                }
                else
                {
                    received = true;
                }
            } while (!received);
            localFile.Flush();
            localFile.Close();
            downloadSocket.Close();
            // The completion reply may already sit in _unread if it arrived in the same read as
            // the 150 reply.
            var downloadResult = ReceiveResponse();
            // Either 226 or 250 counts as a finished transfer.
            if (downloadResult.StatusCode != FtpStatusCode.ClosingData && downloadResult.StatusCode != FtpStatusCode.FileActionOK)
                Throw("Can't complete download : {0}", downloadResult.Message);
        }

        public void UploadFile(string remoteFilePath, string localFilePath)
        {
            LogIn();
            ChangeToBinaryMode();
            var passiveResponse = EnterPassiveMode();
            int port;
            var host = GetHostAndPortFromPasvResponse(passiveResponse, out port);
            var uploadSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            uploadSocket.SendTimeout = _socket.SendTimeout;
            uploadSocket.ReceiveTimeout = _socket.ReceiveTimeout;
            // As in DownloadFile, the passive data connection is opened before STOR is sent.
            uploadSocket.Connect(host, port);
            var storResult = SendAndCheck(string.Concat(FtpCommands.Store, remoteFilePath), FtpStatusCode.OpeningData, FtpStatusCode.DataAlreadyOpen);
            ThrowIfFailed(storResult, "Can't send file {0} : {1}", remoteFilePath);
            var buffer = new byte[Settings.BufferSize];
            bool sent = false;
            var localFile = new FileStream(localFilePath, FileMode.Open);
            do
            {
                int retCode = localFile.Read(buffer, 0, buffer.Length);
                if (retCode > 0)
                {
                    // Sends exactly the bytes read. The last chunk is usually shorter than the
                    // buffer, so retCode limits the count.
                    uploadSocket.Send(buffer, 0, retCode, SocketFlags.None);
                }
                else
                {
                    sent = true;
                }
            } while (!sent);
            localFile.Flush();
            localFile.Close();
            // Closing the data socket tells the server the file has ended. The final reply is only
            // read after this, because the server sends it once the data connection closes.
            uploadSocket.Close();
            var uploadResult = ReceiveResponse();
            if (uploadResult.StatusCode != FtpStatusCode.ClosingData && uploadResult.StatusCode != FtpStatusCode.FileActionOK)
                Throw("Can't complete upload : {0}", uploadResult.Message);
        }

        public void Close()
        {
            // Closes only the control connection. Before any transfer, _socket is null and nothing
            // happens.
            if (_socket != null)
            {
                _socket.Close();
            }
        }

        /// <summary>
        /// Runs the login sequence: connect, expect 220, send USER and expect 331, send PASS and
        /// expect 230. Any other code throws with the server's message.
        /// </summary>
        private void LogIn()
        {
            if (_loggedIn)
                return;
            // A control connection left by a failed login is closed before a new one is made.
            Close();
            // Clears leftover text from an earlier connection, so it is not parsed as this
            // connection's welcome reply.
            _unread = string.Empty;
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            _socket.ReceiveTimeout = Settings.Timeout;
            _socket.SendTimeout = Settings.Timeout;
            _socket.Connect(Settings.Host, Settings.Port);
            var firstResponse = ReceiveResponse();
            if (firstResponse.StatusCode != FtpStatusCode.SendUserCommand)
                Throw("Can't get welcome message : {0}", firstResponse.Message);
            var userResult = SendAndCheck(FtpCommands.User + Settings.UserName, FtpStatusCode.SendPasswordCommand);
            ThrowIfFailed(userResult, "Error in user name : {0}");
            var passwordResult = SendAndCheck(FtpCommands.Password + Settings.Password, FtpStatusCode.LoggedInProceed);
            ThrowIfFailed(passwordResult, "Error in password : {0}");
            _loggedIn = true;
        }

        private SendAndCheckResult SendAndCheck(string command, FtpStatusCode desiredStatusCode)
        {
            // Wraps the single accepted code so that all overloads share one matching routine.
            return SendAndCheck(command, new[] { desiredStatusCode });
        }

        private SendAndCheckResult SendAndCheck(string command, FtpStatusCode firstDesiredStatusCode, FtpStatusCode secondDesiredStatusCode)
        {
            return SendAndCheck(command, new[] { firstDesiredStatusCode, secondDesiredStatusCode });
        }

        /// <summary>
        /// Sends the command and reads one complete reply. The reply succeeds if its code equals
        /// any of the accepted codes; order does not matter.
        /// </summary>
        private SendAndCheckResult SendAndCheck(string command, IEnumerable<FtpStatusCode> desiredStatusCodes)
        {
            var result = SendCommand(command);
            // The last line is the status line, because ReceiveResponse ends a reply at the first
            // line of three digits and a space.
            var lastLine = result.Lines[result.Lines.Length - 1];
            var endWithRightStatusCode = false;
            foreach (var statusCode in desiredStatusCodes)
            {
                if (result.StatusCode == statusCode)
                {
                    endWithRightStatusCode = true;
                    break;
                }
            }
            return new SendAndCheckResult
            {
                LastLine = endWithRightStatusCode ? lastLine : null,
                Message = result.Message,
                Failed = !endWithRightStatusCode,
                StatusCode = endWithRightStatusCode ? result.StatusCode : default(FtpStatusCode)
            };
        }

        private ReceiveResponseResult SendCommand(string command)
        {
            _socket.Send(GetCommandBytes(command));
            return ReceiveResponse();
        }

        /// <summary>
        /// Reads until the buffer contains a line of three digits, a space and CRLF, which ends
        /// single-line and multi-line replies. The status is taken from the first three characters
        /// of that line. Text read after it, such as a 226 that came with a 150, is kept for the
        /// next reply. If the connection closes early, parsing may fail.
        /// </summary>
        private ReceiveResponseResult ReceiveResponse()
        {
            byte[] buffer = new byte[Settings.BufferSize];
            // Starts from the leftover text, so a reply already received completely returns
            // without touching the socket.
            string message = _unread;
            int retCode;
            // The multiline option lets ^ match at every line, so a final "226 ..." line ends the
            // loop even after continuation lines.
            var endOfResponseRegex = "^\\d{3} .*" + Settings.RemoteNewLine;
            bool endOfResponse = Regex.IsMatch(message, endOfResponseRegex, RegexOptions.Multiline);
            while (!endOfResponse)
            {
                retCode = _socket.Receive(buffer);
                if (retCode > 0)
                {
                    message += Settings.TransferEncoding.GetString(buffer, 0, retCode);
                    endOfResponse = Regex.IsMatch(message, endOfResponseRegex, RegexOptions.Multiline);
                }
                else
                {
                    // A zero-byte read stops the loop, and what was gathered is parsed as it is.
                    endOfResponse = true;
                }
            }
            var endOfFirstResponse = Regex.Match(message, endOfResponseRegex, RegexOptions.Multiline);
            // Example: message "150 Opening\r\n226 Done\r\n" matches at index 0 with length 13.
            // The reply becomes "150 Opening\r\n" and "226 Done\r\n" moves to _unread. With no
            // match, the whole message is taken.
            var length = endOfFirstResponse.Success ? endOfFirstResponse.Index + endOfFirstResponse.Length : message.Length;
            _unread = message.Substring(length);
            message = message.Substring(0, length);
            var result = new ReceiveResponseResult();
            result.Message = message;
            // Empty entries are dropped, so the trailing CRLF does not leave a blank last line.
            var lines = message.Split(new[] { Settings.RemoteNewLine }, StringSplitOptions.RemoveEmptyEntries);
            var lastLine = lines[lines.Length - 1];
            result.Lines = lines;
            // The first three characters become the status. For example, "227 Entering Passive
            // Mode (...)" yields EnteringPassive, whose value is 227.
            result.StatusCode = (FtpStatusCode)int.Parse(lastLine.Substring(0, 3));
            return result;
        }

        private void ChangeToBinaryMode()
        {
            var result = SendAndCheck(FtpCommands.TypeI, FtpStatusCode.CommandOK);
            ThrowIfFailed(result, "Can't change mode to BINARY : {0}");
        }

        private string EnterPassiveMode()
        {
            var result = SendAndCheck(FtpCommands.Passive, FtpStatusCode.EnteringPassive);
            ThrowIfFailed(result, "Can't enter in passive mode : {0}");
            // The 227 status line is returned, since it carries the host and port in parentheses.
            return result.LastLine;
        }

        private string GetHostAndPortFromPasvResponse(string pasvResponse, out int port)
        {
            // Takes the text between the first "(" and the next ")" and splits it at commas into
            // six numbers. The first four are joined with dots as the IPv4 host.
            var startHostAndPort = pasvResponse.IndexOf("(");
            var stopHostAndPort = pasvResponse.IndexOf(")", startHostAndPort);
            var hostAndPort = pasvResponse.Substring(startHostAndPort + 1, stopHostAndPort - startHostAndPort - 1);
            var parts = hostAndPort.Split(new[] { ',' });
            var host = string.Join(".", parts, 0, 4);
            // The port is sent as a high byte and a low byte. For example, 19 and 137 give 256 *
            // 19 + 137 = 5001.
            port = 256 * int.Parse(parts[4]) + int.Parse(parts[5]);
            return host;
        }

        private byte[] GetCommandBytes(string command)
        {
            // Example: "PASV" becomes the bytes of "PASV\r\n" in the transfer encoding.
            return Settings.TransferEncoding.GetBytes(command + Settings.NewLine);
        }

        /// <summary>
        /// Always throws. The return type is void, so callers cannot use it as an expression.
        /// </summary>
        private void Throw(string format, params object[] args)
        {
            throw new FtpClientException(string.Format(format, args));
        }

        private void ThrowIfFailed(SendAndCheckResult result, string format)
        {
            if (result.Failed)
                throw new FtpClientException(string.Format(format, result.Message));
        }

        private void ThrowIfFailed(SendAndCheckResult result, string format, string arg)
        {
            if (result.Failed)
                throw new FtpClientException(string.Format(format, arg, result.Message));
        }

        #endregion
    }
}
