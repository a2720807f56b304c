namespace i4ClientCore
{
    /// <summary>
    /// Mod rada servera
    /// </summary>
    public enum ServerRunningMode
    {
        /// <summary>
        /// Pokrece se kao aplikacija, prilikom pokretanja nudi UI i sve je aktivno
        /// </summary>
        Application,
        /// <summary>
        /// Pokrece se kao servis i sa njim se ne moze stupiti u kontakt dok se ne ugasi
        /// </summary>
        Service
    }
}
