namespace i4ClientCore
{
    /// <summary>
    /// Tipovi komandi
    /// </summary>
    public enum CommandType
    {
        /// <summary>
        /// Prazna komanda
        /// </summary>
        None = 0,
        /// <summary>
        /// Komanda koja nije podrzana
        /// </summary>
        NotSupported = 1,
        /// <summary>
        /// Every value is explicit and they run from 0 to 32 without gaps. Casting an integer
        /// outside that range to CommandType does not throw; it yields an unnamed value.
        /// </summary>
        Echo = 2,
        /// <summary>
        /// Iskljucivanje servera
        /// </summary>
        Quit = 3,
        /// <summary>
        /// Poruka klijenta
        /// </summary>
        Message = 4,
        /// <summary>
        /// Pozivanje aplikacije
        /// </summary>
        Callpgm = 5,
        /// <summary>
        /// Pokretanje explore-a
        /// </summary>
        Explore = 6,
        /// <summary>
        /// Definisanje printera
        /// </summary>
        Setprnt = 7,
        /// <summary>
        /// Ovo dobijamo u vidu parametra komande setprnt, ona sluzi kao podesavanje za printanje
        /// </summary>
        Prntopt = 8,
        /// <summary>
        /// Pretraga po putanji
        /// </summary>
        Fillist = 9,
        /// <summary>
        /// Pretraga po core podacima
        /// </summary>
        Traonly = 10,
        /// <summary>
        /// Pretraga po tekstu unutar dokumenata
        /// </summary>
        Trxonly = 11,
        /// <summary>
        /// Pretraga po core podacima za cilni dil diska
        /// </summary>
        Trauser = 12,
        /// <summary>
        /// Pretraga po tekstu unutart dokumenta za ciljni deo diska
        /// </summary>
        Trxuser = 13,
        /// <summary>
        /// Izvrsavanje exe-a
        /// </summary>
        Runonly = 14,
        /// <summary>
        /// Pretraga iz lokalnog keša
        /// </summary>
        Traloca = 15,
        /// <summary>
        /// Pretraga po FDOC xml-u ciljnog keša
        /// </summary>
        Trxloca = 16,
        /// <summary>
        /// Preuzimanje podataka
        /// </summary>
        Gettemp = 17,
        /// <summary>
        /// Preuzimanje podataka iz (specificnionog) direktorijuma
        /// </summary>
        Getuser = 18,
        /// <summary>
        /// The members from here to Sendkey carry no description; only their names and numbers 19
        /// to 32 are given.
        /// </summary>
        Getanyf = 19,
        Docview = 20,
        Ifsview = 21,
        Docedit = 22,
        Ifsedit = 23,
        Docprnt = 24,
        Ifsprnt = 25,
        Picview = 26,
        Wrkqry2 = 27,
        Wrkqry9 = 28,
        Skycall = 29,
        Skymess = 30,
        Skyfrnd = 31,
        Sendkey = 32
    }
}
