using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Asks for the first PLU not taken yet on the scale.
    /// </summary>
    public class GetNextBalancePluRequest : IReturn<GetNextBalancePluResponse>
    {
        public GetNextBalancePluRequest(long balanceId)
        {
            BalanceId = balanceId;
        }

        public long BalanceId { get; set; }
    }
}
