// Stand-in for WMI's printers (Win32_Printer): they are read from a plain text file whose path is
// in the environment variable PRINTERS_FILE, one printer name a line, the default one marked with
// a leading '*'.
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    internal static class Printers
    {
        private const string DefaultMark = "*";

        private static string FileName
        {
            get { return Environment.GetEnvironmentVariable("PRINTERS_FILE"); }
        }

        /// <summary>
        /// One Win32_Printer object a line of the file, with its Name and Default properties.
        /// </summary>
        public static List<ManagementObject> Read()
        {
            List<ManagementObject> printers = new List<ManagementObject>();
            foreach (string line in File.ReadAllLines(FileName))
            {
                if (line.Length == 0)
                    continue;
                bool isDefault = line.StartsWith(DefaultMark);
                printers.Add(new ManagementObject(isDefault ? line.Substring(1) : line, isDefault));
            }
            return printers;
        }

        /// <summary>
        /// Moves the default mark to the named printer; a printer that is not in the file is not
        /// found, as in WMI.
        /// </summary>
        public static void SetDefault(string name)
        {
            List<string> lines = new List<string>();
            bool found = false;
            foreach (ManagementObject printer in Read())
            {
                string printerName = (string)printer["Name"];
                found |= printerName == name;
                lines.Add((printerName == name ? DefaultMark : string.Empty) + printerName);
            }
            if (!found)
                throw new Exception("Not found");
            File.WriteAllLines(FileName, lines.ToArray());
        }
    }
}
