/*
 * Turns an already split token array into a command record: the first token, upper-cased, becomes
 * the name, a leading question mark on it is removed and recorded as WaitForExecution, and the
 * remaining tokens become the arguments. A null array, an empty array or an empty first token all
 * give the same empty record: null name and arguments, count zero and flag false.
 */
using System;using System.Globalization;
namespace i4ClientCore{
// Define a structure for the parsed command.
public struct CommandStruct
{
            public string CommandName;
            public string[] Arguments;
            public int ArgumentsCount;
            public bool WaitForExecution;
            
   public CommandStruct(string[] parsedCommand)
  {
      if(parsedCommand != null)
     {
         if(parsedCommand.Length >= 1)
         {
              if(!String.IsNullOrEmpty(parsedCommand[0]))
              {
                   // Upper-casing uses the invariant culture, so "print" becomes "PRINT" whatever
                   // the machine's locale is.
                   CommandName = parsedCommand[0].ToUpper(CultureInfo.InvariantCulture);
                   if(CommandName[0] == '?')
                   {
                        CommandName = CommandName.Remove(0,1);
                        WaitForExecution = true;
                   }
                   else
                   {
                        WaitForExecution = false;
                   }
                   ArgumentsCount = parsedCommand.Length - 1;
                   if(ArgumentsCount > 0)
                   {
                        Arguments = new string[ArgumentsCount];
                        for(int i=1; i<=ArgumentsCount; i++)
                        {
                             // A token that contains a space is wrapped in double quotes. For
                             // example, ["?COPY", "a b", "c"] gives the name COPY, wait set to
                             // true, and the arguments "\"a b\"" and "c".
                             if(parsedCommand[i].Contains(" "))
                             Arguments[i-1] = "\"" + parsedCommand[i] + "\"";
                             else
                             Arguments[i-1] = parsedCommand[i];
                        }
                   }
                   else
                   {
                        // With no arguments the wait flag is cleared again, so "?STOP" on its own
                        // gives the name STOP with WaitForExecution false.
                        Arguments = null;
                        ArgumentsCount = 0;
                        WaitForExecution = false;
                   }
              }
              else
             {
             //Null command
             CommandName = null;
             Arguments = null;
             ArgumentsCount = 0;
             WaitForExecution = false;
             }
         }
         else
         {
             CommandName = null;
             Arguments = null;
             ArgumentsCount = 0;
             WaitForExecution = false;
         }
     }
     else
    {
         CommandName = null;
         Arguments = null;
         ArgumentsCount = 0;
         WaitForExecution = false;
    }
  }
}
}
