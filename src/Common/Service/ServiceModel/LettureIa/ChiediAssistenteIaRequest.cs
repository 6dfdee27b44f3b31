using System;
using ServiceStack;

namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// A question to the AI assistant: its operation key, the text, the level chosen ("low",
    /// "standard", "ultra") and the earlier exchanges of the conversation.
    /// </summary>
    public class ChiediAssistenteIaRequest : IReturn<ChiediAssistenteIaResponse>
    {
        public Guid IdOperazione { get; set; }

        public string Domanda { get; set; }

        public string Livello { get; set; }

        public TurnoAssistenteIa[] Storico { get; set; }
    }
}
