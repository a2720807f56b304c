using System;using System.Net.Sockets;using System.Text;
namespace i4ClientCore{
/// <summary>
/// Provides functionality to report events to 3rd party software using TCP/IP sockets.
/// </summary>
/// <remarks>
///  <code>
///  ServerReporter reporter;
///     reporter = new ServerReporter("203.0.113.10", 10113, "Test", 3, Encoding.UTF8);
///     reporter.ReportingDone += new ServerReporter.ReportingDoneDelegate(reporter_ReportingDone);
///     reporter.Start();
/// </code>
/// </remarks>
public class ServerReporter
    {
        /// <summary>
        /// Occurs when reporting done. This could be positive or negative evaluation.
        /// </summary>
        /// <example>
        /// <code>
        /// {
        /// ServerReporter reporter = new ServerReporter(host, port, text, retries, Encoding.UTF7);
        /// reporter.ReportingDone += new ServerReporter.ReportingDoneDelegate(reporter_ReportingDone);
        /// reporter.Start();
        /// }
        /// void reporter_ReportingDone(object sender, ServerReporter.ReportingDoneEventArgs e)
        /// {
        ///     Console.WriteLine(e.Response);
        /// }
        /// </code>
        /// </example>
        public event ReportingDoneDelegate ReportingDone;


        /// <summary>
        /// Reporting done delegate
        /// </summary>
        public delegate void ReportingDoneDelegate(object sender, ReportingDoneEventArgs e);



        /// <summary>
        /// Receive buffer. Only the bytes of one read, up to 2048, are reported.
        /// </summary>
        private byte[] _data = new byte[2048];
        private string _host;
        private int _port;
        private string _text;
        private Encoding _encoding;
        /// <summary>
        /// Counts failed attempts across connects and receives. Start does not reset it, so a
        /// second Start has fewer retries left.
        /// </summary>
        private int _retriesDone = 0;
        private int _retries = 0;
        private bool _stopped = false;



        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="host">Host to send text to</param>
        /// <param name="port">Host port</param>
        /// <param name="text">Text to be sent</param>
        /// <param name="retries">Quantity of tries to connect if some errors occur.</param>
        /// <param name="encoding">Encoding to be used to encode data.</param>
        public ServerReporter(string host, int port, string text, int retries, Encoding encoding)
        {
            _host = host;
            _port = port;
            _text = text;
            _retries = retries;
            _encoding = encoding;
        }


        /// <summary>
        /// Starts reporting. This function is async and returns immediately.
        /// </summary>
        public void Start()
        {
            _stopped = false;
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Callbacks run on thread-pool threads, so ReportingDone is raised off the caller's
            // thread.
            socket.BeginConnect(_host, _port, new AsyncCallback(ConnectCallback), socket);
        }

        /// <summary>
        /// Stops reporting
        /// </summary>
        public void Stop()
        {
            // Only sets a flag. An attempt already in progress still runs and may still raise
            // ReportingDone or reconnect after a failed connect.
            _stopped = true;
        }

        private void ConnectCallback(IAsyncResult iar)
        {
            Socket s = (Socket)iar.AsyncState;
            try
            {
                // The text is sent synchronously and is sent again on every reconnect. One receive
                // is then posted for the reply.
                s.EndConnect(iar);
                // Convert the string data to byte data using the configured encoding.
                byte[] byteData = _encoding.GetBytes(_text);

                // Begin sending the data to the remote device.
                s.Send(byteData);
                s.BeginReceive(_data, 0, _data.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), s);
            }
            catch
            {
                s.Close();
                _retriesDone++;
                // The limit is checked after a failed connect and after a failed receive. For
                // example, retries 3 allows three failed attempts before ReportingDone(false).
                // Retries 0 or 1 ends on the first failure.
                if (_retriesDone >= _retries)
                {
                    Stop();
                    if (ReportingDone != null)
                        ReportingDone(this, new ReportingDoneEventArgs(false, string.Empty));
                }
                else
                {
                    s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    s.BeginConnect(_host, _port, new AsyncCallback(ConnectCallback), s);
                }
            }
        }

        private void ReceiveCallback(IAsyncResult iar)
        {
            int bytes = 0;
            Socket s = (Socket)iar.AsyncState;
            try
            {
                bytes = s.EndReceive(iar);
            }
            catch (Exception)
            {
                // A receive error is taken as an empty reply below.
            }
            // Zero bytes means the server closed without replying, which counts as a failed
            // attempt. It reconnects and resends while not stopped and retries are left.
            if (bytes > 0)
            {
                Stop();
                s.Close();
                // Raise event
                if (ReportingDone != null)
                {
                    // Only the bytes from this single read are decoded.
                    string response = _encoding.GetString(_data, 0, bytes);
                    ReportingDone(this, new ReportingDoneEventArgs(true, response));
                }
            }
            else
            {
                s.Close();
                if (!_stopped)
                {
                    _retriesDone++;
                    if (_retriesDone >= _retries)
                    {
                        Stop();
                        if (ReportingDone != null)
                            ReportingDone(this, new ReportingDoneEventArgs(false, string.Empty));
                    }
                    else
                    {
                        s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        s.BeginConnect(_host, _port, new AsyncCallback(ConnectCallback), s);
                    }
                }
            }
        }

        /// <summary>
        /// Specifies the data for the <see cref='ServerReporter.ReportingDone'/> event
        /// </summary>
        public class ReportingDoneEventArgs : EventArgs
        {
            /// <summary>
            /// Result is false only when Response is empty, since that is the only way the failure
            /// path builds it.
            /// </summary>
            private bool _result = false;
            private string _response = string.Empty;

            ///<summary>
            ///Indicates true if there is any response from the server. Otherwise - false.
            ///</summary>
            public bool Result { get { return _result; } }
            ///<summary>
            ///Response from the server
            ///</summary>
            public string Response { get { return _response; } }
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="result">Indicates true if there is any response from the server. Otherwise - false.</param>
            /// <param name="response">Response from the server</param>
            public ReportingDoneEventArgs(bool result, string response)
            {
                _result = result;
                _response = response;
            }
        }
    }
}
