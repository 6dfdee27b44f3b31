using ServiceStack;

namespace Common.Service.ServiceModel.Avvisi
{
    /// <summary>
    /// The server's alert thresholds.
    /// </summary>
    public class GetImpostazioniAvvisiRequest : IReturn<ImpostazioniAvvisiResponse>
    {
    }
}
