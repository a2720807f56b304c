using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Threading;

namespace i4ClientCore
{
    /// <summary>
    /// Per-connection receive state that is reused across reads. The string builder accumulates
    /// partial data until a CRLF line terminator arrives.
    /// </summary>
    public class ReceiveStringStateObject
    {
        public const int BufferSize = 1024;
        public byte[] buffer = new byte[BufferSize];
        public StringBuilder sb = new StringBuilder();
        public ClientSocket workSocket;
        public Server.ListenerState listenerState;
    }


    public class ClientSocket
    {

        private IPEndPoint ipEndPoint;
        private Socket handler;
        private Encoding clientEncoding;

        private CommandParser executor;
        private DateTime lastAction = DateTime.Now;
        private bool reportErrors = true;
        private readonly object closeLock = new object();

        /// <summary>
        /// Creates a socket wrapper with no underlying handler, so Handle returns -1 and sends and
        /// receives do nothing.
        /// </summary>
        public ClientSocket(IPEndPoint ipEndPoint, Encoding clientEncoding)
        {
            this.ipEndPoint = ipEndPoint;
            executor = new CommandParser(this);
            this.clientEncoding = clientEncoding;
        }

        public ClientSocket(Socket handler, Encoding clientEncoding)
        {
            this.handler = handler;
            // The remote end point is cast from the accepted socket, so the address and port
            // reflect the peer, not the local side.
            ipEndPoint = (IPEndPoint)handler.RemoteEndPoint;
            executor = new CommandParser(this);
            this.clientEncoding = clientEncoding;
        }

        


        public IPAddress IPAddress
        {
            get
            {
                if (ipEndPoint != null)
                    return ipEndPoint.Address;
                return null;
            }
        }
        public int Port
        {
            get
            {
                if (ipEndPoint != null)
                    return ipEndPoint.Port;
                return 0;
            }
        }
        public string Hostname
        {
            get
            {
                if (ipEndPoint != null)
                    return ipEndPoint.Address.ToString();
                return null;
            }
        }

        public int Handle
        {
            get
            {
                if (handler != null)
                    return handler.Handle.ToInt32();
                return -1;
            }
        }

        /// <summary>
        /// This property throws if the instance was built without a socket, because the handler is
        /// not null-checked here.
        /// </summary>
        public bool Connected
        {
            get
            {
                return handler.Connected;
            }
        }

        public DateTime LastAction
        {
            get
            {
                return lastAction;
            }
            set
            {
                lastAction = value;
            }
        }

        public bool ReportErrors
        {
            get
            {
                return reportErrors;
            }
            set
            {
                reportErrors = value;
            }
        }

        public void Close()
        {
            lock (closeLock)
            {
                if ((handler != null) && (handler.Connected))
                {
                    handler.Shutdown(SocketShutdown.Both);
                    handler.Close();
                }
            }
        }

        /// <summary>
        /// Waits the given number of milliseconds before shutting down, which gives pending
        /// asynchronous sends a chance to go out. A Close from another thread waits for it.
        /// </summary>
        public void Close(int timeout)
        {
            lock (closeLock)
            {
                if ((handler != null) && (handler.Connected))
                {
                    Thread.Sleep(timeout);
                    handler.Shutdown(SocketShutdown.Both);
                    handler.Close();
                }
            }
        }



        public void SendOK()
        {
            SendString("OK");
        }

        /// <summary>
        /// The error reply is sent as three writes: "ER", a three-digit length and then the text.
        /// For example, "bad" gives "ER", "003", "bad". The text is trimmed, and the length is
        /// taken from the text that is sent. When ReportErrors is false, the peer receives "OK"
        /// instead.
        /// </summary>
        public void SendError(string errorText)
        {
            if (reportErrors)
            {
                // The "000" format pads only up to three digits; a length of 1000 or more produces
                // four digits.
                string sLen = errorText.Trim().Length.ToString("000");
                SendString("ER");
                SendString(sLen);
                SendString(errorText.Trim());
            }
            else
            {
                SendOK();
            }
        }


        /// <summary>
        /// The send is asynchronous and is silently skipped when there is no connected socket.
        /// Separate calls are not framed, so the peer sees them as one byte stream.
        /// </summary>
        public void SendString(string data) 
        {
            if ((handler != null) && (handler.Connected))
            {
                byte[] byteData = clientEncoding.GetBytes(data);

                handler.BeginSend(byteData, 0, byteData.Length, SocketFlags.None,
                    new AsyncCallback(SendStringCallback), handler);
            }
        }

        /// <summary>
        /// Completes the asynchronous send. Any exception is swallowed so that a socket closed
        /// mid-send cannot crash the callback thread.
        /// </summary>
        private static void SendStringCallback(IAsyncResult ar)
        {
            try
            {
                Socket handler = (Socket)ar.AsyncState;
                if ((handler != null) && (handler.Connected))
                {
                    handler.EndSend(ar);
                }
            }
            catch (Exception) { }
        }

        public void ReceiveString(ReceiveStringStateObject state)
        {
            if ((handler != null) && (handler.Connected))
            {
                if (state.workSocket == null)
                    state.workSocket = this;
                handler.BeginReceive(state.buffer, 0, ReceiveStringStateObject.BufferSize, SocketFlags.None,
                    new AsyncCallback(ReceiveStringCallback), state);
            }     
        }

        /// <summary>
        /// Appends each chunk and executes one command per CRLF, in order. Text after the last
        /// CRLF stays in the builder until the rest of its line arrives.
        /// </summary>
        public static void ReceiveStringCallback(IAsyncResult ar)
        {
            String content = String.Empty;
            ReceiveStringStateObject state = (ReceiveStringStateObject)ar.AsyncState;
            ClientSocket clientSocket = state.workSocket;

            if ((clientSocket != null) && (clientSocket.Connected))
            {

                int bytesRead = 0;
                try
                {
                    bytesRead = clientSocket.handler.EndReceive(ar);
                }
                catch (Exception)
                {
                    // A receive cut off by Close or by a reset reads as a disconnect, so that it
                    // cannot crash the callback thread.
                }

                // A zero-byte read means the peer closed the connection, so the socket is removed
                // from the server's list and closed, pending sends having 100 ms to go out, and no
                // further receive is posted.
                if (bytesRead > 0)
                {
                    // There might be more data, so store the data received so far.
                    state.sb.Append(state.workSocket.clientEncoding.GetString(
                        state.buffer, 0, bytesRead));

                    // Check for end-of-line
                    content = state.sb.ToString();
                    int endOfLine = content.IndexOf("\r\n");
                    while (endOfLine > -1)
                    {
                        clientSocket.executor.ExecuteCommand(content.Remove(endOfLine));

                        // The executed line must be removed before the next receive is posted, or
                        // the same command would be executed again.
                        state.sb.Remove(0, endOfLine + 2);
                        content = state.sb.ToString();
                        endOfLine = content.IndexOf("\r\n");
                    }
                    // Get the rest of the data.
                    clientSocket.ReceiveString(state);
                    
                }
                else
                {
                    // Nichts mehr kommt
                    state.listenerState.Server.ClientSockets.Remove(clientSocket);
                    clientSocket.Close(100);
                }
            }
        }

        #region CommandReceived event

        public event CommandReceivedHandler CommandReceived;   //Event publisher

        protected virtual void OnCommandReceived(CommandEventArgs e)
        {
            if (CommandReceived != null)
                CommandReceived(this, e);
        }

        /// <summary>
        /// For None, NotSupported and Echo, the echo message is returned to the peer as an error.
        /// The event is raised afterward, and LastAction is updated only after handlers run.
        /// </summary>
        public void RaiseCommandReceivedEvent(CommandEventArgs e)
        {
        	switch (e.CommandType)
	        {
                case CommandType.None:
                    SendError(((EchoCommandEventArgs)e).EchoMessage);
                    break;
                case CommandType.NotSupported:
                    SendError(((EchoCommandEventArgs)e).EchoMessage);
                    break;

                case CommandType.Echo:
                    SendError(((EchoCommandEventArgs)e).EchoMessage);
                    break;

            }

            OnCommandReceived(e);
            LastAction = DateTime.Now;
        }

        #endregion
        
    }
}
