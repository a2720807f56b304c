using System;
using System.Text;
using System.Threading;

namespace i4ClientCore.Example
{
    /// <summary>
    /// Shortest host of the command server: prints every command and replies OK.
    /// Usage: Example.exe PORT. Enter or a QUIT command stops it.
    /// </summary>
    public static class Program
    {
        private static readonly ManualResetEvent quit = new ManualResetEvent(false);

        public static void Main(string[] args)
        {
            Server server = new Server(int.Parse(args[0]), Encoding.ASCII);
            server.CommandReceived += new CommandReceivedHandler(server_CommandReceived);
            server.ExceptionThrown += new ExceptionThrownHandler(server_ExceptionThrown);
            server.Start();
            Console.WriteLine("Listening on port " + args[0] + ". Press Enter to stop.");

            // Without a console (input at its end) only a QUIT command stops the server.
            Thread input = new Thread(delegate () { if (Console.ReadLine() != null) quit.Set(); });
            input.IsBackground = true;
            input.Start();

            quit.WaitOne();
            server.Stop();
        }

        private static void server_CommandReceived(object sender, CommandEventArgs e)
        {
            string[] arguments = e.Command.Arguments ?? new string[0];
            Console.WriteLine(e.CommandType + ": " + e.Command.CommandName + " " + String.Join(" ", arguments));
            // None, NotSupported and Echo have already been answered with an error reply.
            if (!(e is EchoCommandEventArgs))
                ((ClientSocket)sender).SendOK();
            if (e.CommandType == CommandType.Quit)
                quit.Set();
        }

        private static void server_ExceptionThrown(object sender, ExceptionThrownEventArgs e)
        {
            Console.WriteLine(e.ExceptionType + " exception: " + e.Exception.Message);
        }
    }
}
