/*
 * ServiceStack's IReturn marker types the reply to this request as DeleteBalancesResponse for
 * typed clients.
 */
using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Balances
{
    /// <summary>
    /// Deletes the records given.
    /// </summary>
    public class DeleteBalancesRequest : IReturn<DeleteBalancesResponse>
    {
        public DeleteBalancesRequest(BalanceModel[] balances)
        {
            Balances = balances;
        }

        /// <summary>
        /// Whole balance models are sent here, not just their IDs.
        /// </summary>
        public BalanceModel[] Balances { get; set; }
    }
}
