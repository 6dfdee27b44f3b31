using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Balances
{
    /// <summary>
    /// Stores the record: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateBalanceRequest : IReturn<AddOrUpdateBalanceResponse>
    {
        public AddOrUpdateBalanceRequest(BalanceModel balanceModel)
        {
            BalanceModel = balanceModel;
        }

        public BalanceModel BalanceModel { get; set; }
    }
}
