namespace i4ClientCore
{
    /// <summary>
    /// Data for a command that is answered with a message: an empty command, an unsupported one
    /// or an echo. ClientSocket sends EchoMessage back to the peer as an error reply.
    /// </summary>
    public class EchoCommandEventArgs : CommandEventArgs
    {
        #region Declarations

        private readonly string echoMessage;

        #endregion

        #region Constructor

        public EchoCommandEventArgs(CommandType commandType, CommandStruct command, string echoMessage)
            : base(commandType, command)
        {
            this.echoMessage = echoMessage;
        }

        #endregion

        #region Properties

        public string EchoMessage
        {
            get { return echoMessage; }
        }

        #endregion
    }
}
