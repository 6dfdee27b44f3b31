namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// What the answers showed besides their text.
    /// </summary>
    public class GetDettagliDomandeAssistenteIaResponse : ResponseBase
    {
        public DettaglioDomandaAssistenteIa[] Dettagli { get; set; }
    }
}
