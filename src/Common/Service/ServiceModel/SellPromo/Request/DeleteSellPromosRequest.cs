/*
 * The request's IReturn names DeleteSellPromosResponse as its reply, and the promotions travel as
 * whole SellPromoModel objects rather than as bare IDs.
 */
using Common.Model;
using Common.Service.ServiceModel.SellPromo.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.SellPromo.Request
{
    /// <summary>
    /// Deletes the promotions given.
    /// </summary>
    public class DeleteSellPromosRequest : IReturn<DeleteSellPromosResponse>
    {
        public DeleteSellPromosRequest(SellPromoModel[] sellPromos)
        {
            SellPromos = sellPromos;
        }

        public SellPromoModel[] SellPromos { get; set; }
    }
}
