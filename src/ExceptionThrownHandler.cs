namespace i4ClientCore
{
    /// <summary>
    /// Medtoda koja obradjuje gresku
    /// <param name="e">Parametri</param>
    /// </summary>
    public delegate void ExceptionThrownHandler(object sender, ExceptionThrownEventArgs e);
}
