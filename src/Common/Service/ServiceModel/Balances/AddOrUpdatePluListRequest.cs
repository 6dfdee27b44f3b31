using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Balances
{
    /// <summary>
    /// Stores the whole PLU list of the scale for the price group.
    /// </summary>
    public class AddOrUpdatePluListRequest : IReturn<AddOrUpdatePluListResponse>
    {
        public AddOrUpdatePluListRequest(long balanceID, long priceGroupID, PluModel[] pluModels)
        {
            BalanceID = balanceID;
            PriceGroupID = priceGroupID;
            PluModels = pluModels;
        }

        public long BalanceID { get; set; }

        public long PriceGroupID { get; set; }

        public PluModel[] PluModels { get; set; }
    }
}
