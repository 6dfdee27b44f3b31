using ServiceStack;

namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// Prepares the order or promotion that the analysis proposes.
    /// </summary>
    public class PreparaPropostaIaRequest : IReturn<PreparaPropostaIaResponse>
    {
        public PreparaPropostaIaRequest(AnalisiIaModel analisi)
        {
            Analisi = analisi;
        }

        public AnalisiIaModel Analisi { get; set; }
    }
}
