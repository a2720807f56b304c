namespace i4ClientCore
{
    /// <summary>
    /// Medtoda koja obradjuje dolazece komande.
    /// <param name="sender">Medtoda koja je pozvala Command Received</param>
    /// <param name="e">Parametri</param>
    /// </summary>
    public delegate void CommandReceivedHandler(object sender, CommandEventArgs e);
}
