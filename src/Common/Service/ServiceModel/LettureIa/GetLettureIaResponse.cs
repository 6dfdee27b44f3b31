namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// The AI readings.
    /// </summary>
    public class GetLettureIaResponse : ResponseBase
    {
        public LetturaIaModel[] Letture { get; set; }
    }
}
