using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace i4ClientCore
{
    /// <summary>
    /// Parses the command lines that a ClientSocket receives and hands each one back to the
    /// socket, which raises CommandReceived.
    /// </summary>
    public class CommandParser
    {
        #region Declarations

        /// <summary>
        /// A double-quoted part, taken without its quotes, or a run of characters up to a blank.
        /// </summary>
        private static readonly Regex tokenRegex = new Regex("\"([^\"]*)\"|[^ ]+");

        private readonly ClientSocket clientSocket;

        #endregion

        #region Constructor

        public CommandParser(ClientSocket clientSocket)
        {
            this.clientSocket = clientSocket;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Splits the line on blanks, maps the command name to a CommandType and raises the
        /// socket's CommandReceived. An empty or unknown command and ECHO carry the message that
        /// is sent back to the peer.
        /// </summary>
        public void ExecuteCommand(string line)
        {
            List<string> tokens = new List<string>();
            foreach (Match match in tokenRegex.Matches(line))
                tokens.Add(match.Groups[1].Success ? match.Groups[1].Value : match.Value);

            CommandStruct command = new CommandStruct(tokens.ToArray());
            CommandType commandType = GetCommandType(command.CommandName);
            switch (commandType)
            {
                case CommandType.None:
                    clientSocket.RaiseCommandReceivedEvent(new EchoCommandEventArgs(commandType, command, "Empty command"));
                    break;
                case CommandType.NotSupported:
                    clientSocket.RaiseCommandReceivedEvent(new EchoCommandEventArgs(commandType, command, "Command " + command.CommandName + " is not supported"));
                    break;
                case CommandType.Echo:
                    clientSocket.RaiseCommandReceivedEvent(new EchoCommandEventArgs(commandType, command,
                        command.Arguments == null ? string.Empty : String.Join(" ", command.Arguments)));
                    break;
                default:
                    clientSocket.RaiseCommandReceivedEvent(new CommandEventArgs(commandType, command));
                    break;
            }
        }

        /// <summary>
        /// An empty name gives None, the name of a CommandType member (ignoring case) gives that
        /// member, and anything else gives NotSupported.
        /// </summary>
        private static CommandType GetCommandType(string commandName)
        {
            if (String.IsNullOrEmpty(commandName))
                return CommandType.None;
            foreach (CommandType commandType in Enum.GetValues(typeof(CommandType)))
            {
                if (commandType != CommandType.None && commandType != CommandType.NotSupported &&
                    String.Equals(commandType.ToString(), commandName, StringComparison.OrdinalIgnoreCase))
                    return commandType;
            }
            return CommandType.NotSupported;
        }

        #endregion
    }
}
