using System;
using ServiceStack;

namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// The AI reading of a supplier document: the operation's key, where the reading applies
    /// ("bolla", "fattura"), the user, the quality level ("low", "standard", "ultra") and the pages.
    /// </summary>
    public class LeggiDocumentoIaRequest : IReturn<LeggiDocumentoIaResponse>
    {
        public Guid IdOperazione { get; set; }

        public string Contesto { get; set; }

        public string Utente { get; set; }

        public string Livello { get; set; }

        public PaginaIa[] Pagine { get; set; }
    }
}
