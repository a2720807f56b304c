using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace i4ClientCore
{
    /// <summary>
    /// Listens on a TCP port for the remote host. Every accepted connection becomes a ClientSocket
    /// whose commands are raised as this server's CommandReceived, the ClientSocket being the
    /// sender, so that a handler can reply with SendOK or SendError.
    /// </summary>
    public class Server
    {
        #region Helper Classes

        /// <summary>
        /// State of one listening socket, handed to the accept callback and kept by every receive.
        /// </summary>
        public class ListenerState
        {
            public Server Server;
            public Socket Listener;
        }

        #endregion

        #region Declarations

        private readonly int port;
        private readonly Encoding clientEncoding;
        private readonly List<ClientSocket> clientSockets = new List<ClientSocket>();
        private Socket listener;
        private volatile bool listening;

        #endregion

        #region Constructor

        public Server(int port, Encoding clientEncoding)
        {
            this.port = port;
            this.clientEncoding = clientEncoding;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The connected peers. A ClientSocket removes itself when its peer disconnects.
        /// </summary>
        public List<ClientSocket> ClientSockets
        {
            get { return clientSockets; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Listens on all addresses and accepts asynchronously. A port that cannot be listened on
        /// raises ExceptionThrown with ExceptionType.Critical.
        /// </summary>
        public void Start()
        {
            try
            {
                listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                listener.Bind(new IPEndPoint(IPAddress.Any, port));
                listener.Listen(100);
                listening = true;
                ListenerState state = new ListenerState();
                state.Server = this;
                state.Listener = listener;
                listener.BeginAccept(new AsyncCallback(AcceptCallback), state);
            }
            catch (Exception ex)
            {
                if (listener != null)
                    listener.Close();
                OnExceptionThrown(new ExceptionThrownEventArgs(ex, ExceptionType.Critical));
            }
        }

        /// <summary>
        /// Stops listening and closes every client socket.
        /// </summary>
        public void Stop()
        {
            listening = false;
            if (listener != null)
                listener.Close();
            foreach (ClientSocket clientSocket in clientSockets.ToArray())
                clientSocket.Close();
            clientSockets.Clear();
        }

        /// <summary>
        /// Turns the accepted socket into a ClientSocket, posts its first receive and accepts the
        /// next peer. A failure with one peer raises ExceptionThrown with ExceptionType.NonCritical.
        /// </summary>
        private void AcceptCallback(IAsyncResult ar)
        {
            ListenerState state = (ListenerState)ar.AsyncState;
            // After Stop the closed listener completes the pending accept; nothing is left to do.
            if (!listening)
                return;
            try
            {
                ClientSocket clientSocket = new ClientSocket(state.Listener.EndAccept(ar), clientEncoding);
                clientSocket.CommandReceived += new CommandReceivedHandler(clientSocket_CommandReceived);
                clientSockets.Add(clientSocket);

                ReceiveStringStateObject receiveState = new ReceiveStringStateObject();
                receiveState.listenerState = state;
                clientSocket.ReceiveString(receiveState);
            }
            catch (Exception ex)
            {
                OnExceptionThrown(new ExceptionThrownEventArgs(ex, ExceptionType.NonCritical));
            }
            if (listening)
                state.Listener.BeginAccept(new AsyncCallback(AcceptCallback), state);
        }

        private void clientSocket_CommandReceived(object sender, CommandEventArgs e)
        {
            OnCommandReceived(sender, e);
        }

        #endregion

        #region CommandReceived event

        public event CommandReceivedHandler CommandReceived;

        protected virtual void OnCommandReceived(object sender, CommandEventArgs e)
        {
            if (CommandReceived != null)
                CommandReceived(sender, e);
        }

        #endregion

        #region ExceptionThrown event

        public event ExceptionThrownHandler ExceptionThrown;

        protected virtual void OnExceptionThrown(ExceptionThrownEventArgs e)
        {
            if (ExceptionThrown != null)
                ExceptionThrown(this, e);
        }

        #endregion
    }
}
