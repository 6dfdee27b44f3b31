/*
 * A request that sends the alert thresholds to the server to be stored; it is answered by
 * SalvaImpostazioniAvvisiResponse.
 */
using ServiceStack;

namespace Common.Service.ServiceModel.Avvisi
{
    /// <summary>
    /// Stores the server's alert thresholds.
    /// </summary>
    public class SalvaImpostazioniAvvisiRequest : IReturn<SalvaImpostazioniAvvisiResponse>
    {
        public SalvaImpostazioniAvvisiRequest(ImpostazioniAvvisiModel impostazioni)
        {
            Impostazioni = impostazioni;
        }

        /// <summary>
        /// The whole set of thresholds is sent in one call.
        /// </summary>
        public ImpostazioniAvvisiModel Impostazioni { get; set; }
    }
}
