using ServiceStack;

namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// Runs the analyses again and returns their tables.
    /// </summary>
    public class EsportaAnalisiIaRequest : IReturn<EsportaAnalisiIaResponse>
    {
        public EsportaAnalisiIaRequest(AnalisiIaModel[] analisi)
        {
            Analisi = analisi;
        }

        public AnalisiIaModel[] Analisi { get; set; }
    }
}
