namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// The table of one analysis, as the server exports it: its title, the column headers and the rows.
    /// </summary>
    public class TabellaIa
    {
        public string Titolo { get; set; }

        public string[] Colonne { get; set; }

        public string[][] Righe { get; set; }
    }
}
