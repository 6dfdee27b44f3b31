namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// The questions put to the assistant.
    /// </summary>
    public class GetDomandeAssistenteIaResponse : ResponseBase
    {
        public DomandaAssistenteIaModel[] Domande { get; set; }
    }
}
