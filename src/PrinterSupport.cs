/*
 * Saves, restores and deletes .psf files that hold the default printer's settings, and reads or
 * changes which printer is the Windows default. Settings are stored and restored by launching
 * rundll32 with PRINTUI.DLL's PrintUIEntry, passing /Ss or /Sr, the printer name from
 * GetDefaultPrinter and the file path. If no printer is marked as default, those calls do nothing.
 * Overloads without a path work in the current directory, while those with a path first add a
 * missing trailing backslash. Failures inside the try blocks are rethrown as a plain Exception
 * whose message names the .psf file and carries the inner message.
 */
using System;using System.Management;using System.IO;using System.Diagnostics;
namespace i4ClientCore{
/// <summary>
/// The class is abstract and has only static members, so it is used through its name and cannot be
/// instantiated.
/// </summary>
public abstract class PrinterSupport
  {
    #region Public Methods
    /// <summary>
    /// Saves printer setting file to current directory.
    /// </summary>
    /// <param name="settingName">User-defined file name where printer settings are saved to.</param>
    public static void SavePrinterSetting(string settingName)
    {
        try
        {
            // GetDefaultPrinter runs inside the try, so a WMI error is also reported as a save
            // failure.
            string printerDevice = GetDefaultPrinter();
            if (printerDevice != null)
            {
                Process saveSettings = new Process();
                saveSettings.StartInfo.FileName = "rundll32.exe";
                saveSettings.StartInfo.Arguments = "PRINTUI.DLL,PrintUIEntry /Ss /n \"" + printerDevice + "\" /a \"" + settingName + ".psf\"";
                // The process is started and disposed without waiting, so the method can return
                // before the file exists and never learns whether rundll32 succeeded.
                saveSettings.Start();
                saveSettings.Dispose();
            }
        }
        catch (Exception ex)
        {
            throw new Exception("Error saving printer settings to file " + settingName + ".psf\n\n" + ex.Message);
        }
    }
    /// <summary>
    /// Saves printer setting file to path.
    /// <param name="settingName">User-defined file name where printer settings are saved to.</param>
    /// </summary>
    public static void SavePrinterSetting(string settingName, string path)
    {
        //fix the path
        if (path[path.Length - 1] != '\\')
            path += "\\";
        // The trailing-backslash check runs before the try, so a null or empty path throws its own
        // exception instead of the wrapped one. For example, "C:\Settings" becomes "C:\Settings\"
        // and the file becomes "C:\Settings\office.psf".
        try
        {
            string printerDevice = GetDefaultPrinter();
            if (printerDevice != null)
            {
                Process saveSettings = new Process();
                saveSettings.StartInfo.FileName = "rundll32.exe";
                saveSettings.StartInfo.Arguments = "PRINTUI.DLL,PrintUIEntry /Ss /n \"" + printerDevice + "\" /a \"" + path + settingName + ".psf\"";
                saveSettings.Start();
                saveSettings.Dispose();
            }
        }
        catch (Exception ex)
        {
            throw new Exception("Error saving printer settings to file " + settingName + ".psf\n\n" + ex.Message);
        }
    }
    /// <summary>
    /// Loads printer settings and makes them effective.
    /// </summary>
    /// <param name="settingName">User-defined file name with printer setting.</param>
    public static void RestorePrinterSettings(string settingName)
    {
        try
        {
            string printerDevice = GetDefaultPrinter();
            if (printerDevice != null)
            {
                //is PSF-file exists?
                if (File.Exists(@".\" + settingName + ".psf"))
                {
                    Process restoreSettings = new Process();
                    restoreSettings.StartInfo.FileName = "rundll32.exe";
                    // The existence check uses a relative path, but rundll32 receives an absolute
                    // path built from Environment.CurrentDirectory, for example
                    // "C:\App\office.psf" for settingName "office".
                    restoreSettings.StartInfo.Arguments = "PRINTUI.DLL,PrintUIEntry /Sr /n \"" + printerDevice + "\" /a \"" + Environment.CurrentDirectory + "\\" + settingName + ".psf\"";
                    restoreSettings.Start();
                    // This overload waits up to 20000 ms (20 seconds) for rundll32 to finish,
                    // whereas the path overload below does not wait.
                    restoreSettings.WaitForExit(20000);
                    try
                    {
                        // ExitCode throws while the process is still running, so after a timed-out
                        // wait the empty catch stops that from failing the restore. The value read
                        // here is not used.
                        int exitCode = restoreSettings.ExitCode;
                    }
                    catch
                    {
                    }
                    restoreSettings.Dispose();
                }
                else
                {
                    // This is thrown inside the try, so the caller sees a plain Exception ending
                    // in "File not found." rather than a FileNotFoundException.
                    throw new FileNotFoundException("File not found.");
                }
            }
        }
        catch (Exception ex)
        {
            // This wrapper joins the messages with ": " instead of the blank line the other
            // methods use.
            throw new Exception("Error restoring printer settings from file " + settingName + ".psf: " + ex.Message);
        }
    }
    /// <summary>
    /// Loads printer settings and makes them effective.
    /// </summary>
    /// <param name="settingName">User-defined file name with printer setting.</param>
    /// <param name="path">Path to printer settings.</param>
    public static void RestorePrinterSettings(string settingName, string path)
    {
        //fix the path
        if (path[path.Length - 1] != '\\')
            path += "\\";
        try
        {
            string printerDevice = GetDefaultPrinter();
            if (printerDevice != null)
            {
                //is PSF-file exists?
                if (File.Exists(path + settingName + ".psf"))
                {
                    Process restoreSettings = new Process();
                    restoreSettings.StartInfo.FileName = "rundll32.exe";
                    restoreSettings.StartInfo.Arguments = "PRINTUI.DLL,PrintUIEntry /Sr /n \"" + printerDevice + "\" /a \"" + path + settingName + ".psf\"";
                    restoreSettings.Start();
                    // No wait is made here, so the restored settings may not yet be in effect when
                    // the method returns.
                    restoreSettings.Dispose();
                }
                else
                {
                    throw new FileNotFoundException("File not found.");
                }
            }
        }
        catch (Exception ex)
        {
            throw new Exception("Error restoring printer settings from file " + settingName + ".psf\n\n" + ex.Message);
        }
    }
    /// <summary>
    /// Deletes printer settings file.
    /// </summary>
    /// <param name="settingName">User-defined file name with printer setting.</param>
    public static void DeletePrinterSetting(string settingName)
    {
        try
        {
            //is PSF-file exists?
            if (File.Exists(@".\" + settingName + ".psf"))
            {
                // Deleting a file needs no printer lookup, so it works even when no printer is the
                // default.
                File.Delete(@".\" + settingName + ".psf");
            }
            else
            {
                throw new FileNotFoundException("File not found.");
            }
        }
        catch (Exception ex)
        {
            throw new Exception("Error deleting file " + settingName + ".psf\n\n" + ex.Message);
        }
    }
    /// <summary>
    /// Deletes printer settings file
    /// </summary>
    /// <param name="settingName">User-defined file name with printer setting.</param>
    /// <param name="path">Path to settings file.</param>
    public static void DeletePrinterSetting(string settingName, string path)
    {
        //fix the path
        if (path[path.Length - 1] != '\\')
            path += "\\";
        try
        {
            //is PSF-file exists?
            if (File.Exists(path + settingName + ".psf"))
            {
                File.Delete(path + settingName + ".psf");
            }
            else
            {
                throw new FileNotFoundException("File not found.");
            }
        }
        catch (Exception ex)
        {
            throw new Exception("Error deleting file " + settingName + ".psf\n\n" + ex.Message);
        }
    }

    /// <summary>
    /// Gets the name of default printer (or null).
    /// </summary>
    public static string GetDefaultPrinter()
    {
        // Lists every installed printer through WMI and returns the trimmed Name of the first one
        // whose Default property is true, or null if none is. WMI exceptions are not caught here,
        // so callers other than the save and restore methods see them unwrapped.
        const string query = "SELECT * FROM Win32_Printer";

        ConnectionOptions scopeOptions = new ConnectionOptions();
        scopeOptions.Impersonation = ImpersonationLevel.Impersonate;

        ManagementScope searchScope = new ManagementScope(@"root/CIMV2", scopeOptions);
        searchScope.Connect();

        ObjectQuery searchQuery = new ObjectQuery(query);
        ManagementObjectSearcher searcher = new ManagementObjectSearcher(searchQuery);
        ManagementObjectCollection queryCollection = searcher.Get();

        foreach (ManagementObject result in queryCollection)
        {
            if ((bool)result["Default"])
            {
                return result["Name"].ToString().Trim();
            }
        }
        return null;
    }

    /// <summary>
    /// Sets application-wide printer default
    /// <param name="printerDevice">Printer Name</param>
    /// </summary>
    public static void SetDefaultPrinter(string printerDevice)
    {
        int exitCode = 0;//0 - code is successfully executed

        // The printer name is placed inside a WMI object path, so its backslashes and single
        // quotes are escaped. For example, \\srv\P1 becomes win32_printer.DeviceId='\\\\srv\\P1'.
        // A null name becomes an empty id.
        string wmiPath = "win32_printer.DeviceId='" + (printerDevice ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'") + "'";

        try
        {
            ConnectionOptions scopeOptions = new ConnectionOptions();
            scopeOptions.Impersonation = ImpersonationLevel.Impersonate;

            ManagementScope searchScope = new ManagementScope(@"root/CIMV2", scopeOptions);
            searchScope.Connect();

            using (ManagementObject objPrinter = new ManagementObject(wmiPath))
            {
                ManagementBaseObject outParams = objPrinter.InvokeMethod("SetDefaultPrinter", null, null);
                // The ReturnValue is unboxed as uint and then cast to int, and zero means success.
                exitCode = (int)(uint)outParams.Properties["ReturnValue"].Value;
            }
        }
        catch (Exception ex)
        {
            throw new Exception("Failed to set printer \"" + printerDevice + "\" default: " + ex.Message);
        }
        // This check is made after the try, so a nonzero status is reported with its code and is
        // not wrapped a second time by the catch.
        if (exitCode != 0)
            throw new Exception("Failed to set printer \"" + printerDevice + "\" default. Error code: " + exitCode.ToString());
    }
    #endregion
}
}
