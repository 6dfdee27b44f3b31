namespace Common.Service.ServiceModel.Avvisi
{
    /// <summary>
    /// The server's alert thresholds; Disponibili is false when the server keeps none.
    /// </summary>
    public class ImpostazioniAvvisiResponse : ResponseBase
    {
        public ImpostazioniAvvisiModel Impostazioni { get; set; }

        public bool Disponibili { get; set; }
    }
}
