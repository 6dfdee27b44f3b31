namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// One exchange of the conversation, sent back to the server with the next question.
    /// </summary>
    public class TurnoAssistenteIa
    {
        public string Domanda { get; set; }

        public string Risposta { get; set; }
    }
}
