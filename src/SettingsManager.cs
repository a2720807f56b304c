using System.Windows.Forms;

namespace i4ClientCore
{
    /// <summary>
    /// Application-wide settings.
    /// </summary>
    public static class SettingsManager
    {
        /// <summary>
        /// Settings of the running program.
        /// </summary>
        public static class AppSettings
        {
            /// <summary>
            /// Folder of the executable that started the program; users.xml is kept there.
            /// </summary>
            public static string RunPath
            {
                get { return Application.StartupPath; }
            }
        }
    }
}
