using System;

namespace i4ClientCore
{
    /// <summary>
    /// Data for the CommandReceived event: the type the command was mapped to and the parsed
    /// command with its name, arguments and wait flag.
    /// </summary>
    public class CommandEventArgs : EventArgs
    {
        #region Declarations

        private readonly CommandType commandType;
        private readonly CommandStruct command;

        #endregion

        #region Constructor

        public CommandEventArgs(CommandType commandType, CommandStruct command)
        {
            this.commandType = commandType;
            this.command = command;
        }

        #endregion

        #region Properties

        public CommandType CommandType
        {
            get { return commandType; }
        }

        public CommandStruct Command
        {
            get { return command; }
        }

        #endregion
    }
}
