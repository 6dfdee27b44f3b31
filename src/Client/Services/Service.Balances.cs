using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Balances;

namespace Client.Services
{
    public partial class Service
    {
        #region Balances

        /// <summary>
        /// Every scale (the callers list them in a column).
        /// </summary>
        public BalanceModel[] GetBalances()
        {
            return GetBalances(new BalancesFilter());
        }

        /// <summary>
        /// The records that match the filter, or an empty array when the call fails.
        /// </summary>
        public BalanceModel[] GetBalances(BalancesFilter filter)
        {
            return post(new GetBalancesRequest(filter))?.Balances ?? new BalanceModel[0];
        }

        /// <summary>
        /// How many records match the filter; 0 when the call fails.
        /// </summary>
        public int GetBalancesCount(BalancesFilter filter)
        {
            return post(new GetBalancesCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeleteBalances(BalanceModel[] balances)
        {
            return post(new DeleteBalancesRequest(balances)) != null;
        }

        /// <summary>
        /// Stores the record and returns it as stored, or null when the save failed.
        /// </summary>
        public BalanceModel AddOrUpdateBalance(BalanceModel model)
        {
            return post(new AddOrUpdateBalanceRequest(model))?.BalanceModel;
        }

        /// <summary>
        /// The scale's PLU list with the prices of the price group, or null when the call fails.
        /// </summary>
        public PluModel[] GetPlu(long balanceId, long priceGroupId)
        {
            return post(new GetPluRequest(balanceId, priceGroupId))?.PluModels;
        }

        /// <summary>
        /// True when the server stored the scale's PLU list.
        /// </summary>
        public bool AddOrUpdatePluList(long balanceId, long priceGroupId, PluModel[] pluModels)
        {
            return post(new AddOrUpdatePluListRequest(balanceId, priceGroupId, pluModels)) != null;
        }

        #endregion Balances
    }
}
