/*
 * The answer to storing a scale, which returns the scale record as stored.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Balances
{
    public class AddOrUpdateBalanceResponse : ResponseBase
    {
        public BalanceModel BalanceModel { get; set; }
    }
}
