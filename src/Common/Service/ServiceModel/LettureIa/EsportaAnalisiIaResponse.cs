namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// The tables of the analyses.
    /// </summary>
    public class EsportaAnalisiIaResponse : ResponseBase
    {
        public TabellaIa[] Tabelle { get; set; }
    }
}
