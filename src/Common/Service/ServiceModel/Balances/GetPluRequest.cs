using ServiceStack;

namespace Common.Service.ServiceModel.Balances
{
    /// <summary>
    /// Asks for the PLU list of the scale, with the prices of the price group.
    /// </summary>
    public class GetPluRequest : IReturn<GetPluResponse>
    {
        public GetPluRequest(long balanceID, long priceGroupID)
        {
            BalanceID = balanceID;
            PriceGroupID = priceGroupID;
        }

        public long BalanceID { get; set; }

        public long PriceGroupID { get; set; }
    }
}
