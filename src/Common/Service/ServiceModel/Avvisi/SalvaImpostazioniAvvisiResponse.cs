/*
 * The answer to storing the alert thresholds; it adds nothing to ResponseBase.
 */
namespace Common.Service.ServiceModel.Avvisi
{
    public class SalvaImpostazioniAvvisiResponse : ResponseBase
    {
    }
}
