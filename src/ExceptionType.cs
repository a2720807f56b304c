namespace i4ClientCore
{
    /// <summary>
    /// Tipovi gresaka
    /// </summary>
    public enum ExceptionType
    {
        /// <summary>
        /// Greska na serveru zbog koje treba da se ugasi
        /// </summary>
        Critical,
        /// <summary>
        /// Nevazena greska
        /// </summary>
        NonCritical
    }
}
