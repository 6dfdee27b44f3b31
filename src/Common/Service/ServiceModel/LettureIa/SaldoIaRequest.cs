using ServiceStack;

namespace Common.Service.ServiceModel.LettureIa
{
    /// <summary>
    /// The AI credit.
    /// </summary>
    public class SaldoIaRequest : IReturn<SaldoIaResponse>
    {
    }
}
